using IxdeRio.DevTrackingTool.UI.Models;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{
    /// <summary>
    /// ViewModel that displays the worksheet data
    /// that can be visualized in a statistic chart.
    /// </summary>
    public class StatsViewModel : WorksheetChildViewModelBase
    {
        #region Property Names
        /// <summary>
        /// Gets the property name of <b>ChartTitle</b>
        /// </summary>
        public const string ChartTitlePropertyName = "ChartTitle";
        #endregion

        #region Private Fields

        private string chartTitle;
        #endregion

        /// <summary>
        /// Gets and sets the Chart Title.
        /// </summary>
        public string ChartTitle
        {
            get { return chartTitle; }
            set
            {
                // No equality check, so every assignment raises PropertyChanged.
                chartTitle = value;
                OnPropertyChanged(ChartTitlePropertyName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <b>StatsViewModel</b> class.
        /// </summary>
        public StatsViewModel(WorksheetViewModel ownerWorksheetViewModel)
            : base(ownerWorksheetViewModel)
        {
            // Default chart title, set through the property so the change notification is raised.
            ChartTitle = "Worked Hours";
        }

    }

}
