using System;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.Wpf.Common.Mvvm.ViewModel;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    /// <summary>
    /// Represents the open worksheet: its selected day, its tabs and their view models.
    /// </summary>
    public class WorksheetViewModel : ViewModelBase
    {
        #region Property Names
        public const string WorksheetPropertyName = "Worksheet";
        public const string SelectedDayPropertyName = "SelectedDay";
        public const string SelectedTrackingDayPropertyName = "SelectedTrackingDay";
        public const string SelectedWorksheetTabPropertyName = "SelectedWorksheetTab";
        #endregion

        #region Private Fields
        private TrackingWorksheet worksheet;
        private DateTime selectedDay;
        private TrackingDay selectedTrackingDay;
        private int selectedWorksheetTab;
        private bool isWorksheetChangeNotificationActive = true;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <b>WorksheetViewModel</b> class with a new, empty worksheet.
        /// </summary>
        public WorksheetViewModel()
        {
            ProjectsListViewModel = new ProjectsListViewModel(this);
            CustomersListViewModel = new CustomersListViewModel(this);
            ExpensesReportViewModel = new ExpensesReportViewModel(this);
            StatsViewModel = new StatsViewModel(this);
            Worksheet = new TrackingWorksheet();
        }

        #region Properties

        public ProjectsListViewModel ProjectsListViewModel { get; private set; }

        public CustomersListViewModel CustomersListViewModel { get; private set; }

        public ExpensesReportViewModel ExpensesReportViewModel { get; private set; }

        public StatsViewModel StatsViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the worksheet; while change notification is active, its items' changes mark it dirty.
        /// </summary>
        public TrackingWorksheet Worksheet
        {
            get { return worksheet; }
            set
            {
                worksheet = value;
                if (isWorksheetChangeNotificationActive)
                    WorksheetItem.ChangedWorksheet = value;
                OnPropertyChanged(WorksheetPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the selected date; it selects that day of the worksheet.
        /// </summary>
        public DateTime SelectedDay
        {
            get { return selectedDay; }
            set
            {
                selectedDay = value.Date;
                OnPropertyChanged(SelectedDayPropertyName);
                SelectedTrackingDay = Worksheet.GetOrAddDay(selectedDay);
            }
        }

        public TrackingDay SelectedTrackingDay
        {
            get { return selectedTrackingDay; }
            set
            {
                selectedTrackingDay = value;
                OnPropertyChanged(SelectedTrackingDayPropertyName);
            }
        }

        public int SelectedWorksheetTab
        {
            get { return selectedWorksheetTab; }
            set
            {
                selectedWorksheetTab = value;
                OnPropertyChanged(SelectedWorksheetTabPropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Stops marking the worksheet dirty on changes (while it is being loaded).
        /// </summary>
        public void DeactivateWorksheetChangeNotification()
        {
            isWorksheetChangeNotificationActive = false;
            WorksheetItem.ChangedWorksheet = null;
        }

        public void ActivateWorksheetChangeNotification()
        {
            isWorksheetChangeNotificationActive = true;
            WorksheetItem.ChangedWorksheet = worksheet;
        }
    }
}
