/*
 * Is the root of a saved worksheet: its customers, projects, settings and tracking days are
 * serialized to XML, while the serializer ignores the title, path and dirty flag. Changes to the
 * customer and project lists mark the worksheet dirty through WorksheetItem. The settings receive
 * the worksheet as owner, so a change of daily working hours recomputes every day through
 * UpdateOwners. GetOrAddDay finds or creates the day for a date. UpdateOwners links days, tasks
 * and reports back to their owners, which a loaded worksheet needs before its summaries are right.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents a worksheet, saved and opened as a .dws file.
    /// </summary>
    [Serializable]
    public class TrackingWorksheet : WorksheetItem
    {
        #region Property Names
        public const string TitlePropertyName = "Title";
        public const string PhysicalPathPropertyName = "PhysicalPath";
        public const string IsDirtyPropertyName = "IsDirty";
        public const string CustomersPropertyName = "Customers";
        public const string ProjectsPropertyName = "Projects";
        public const string WorksheetSettingsPropertyName = "WorksheetSettings";
        #endregion

        #region Private Fields
        private string title;
        private string physicalPath;
        private bool isDirty;
        private ObservableCollection<Customer> customers;
        private ObservableCollection<Project> projects;
        private WorksheetSettings worksheetSettings = new WorksheetSettings();
        /// <summary>
        /// Unlike the customer and project lists, this list is not subscribed. Adding or removing a
        /// day therefore does not by itself mark the worksheet dirty.
        /// </summary>
        private ObservableCollection<TrackingDay> trackingDays = new ObservableCollection<TrackingDay>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <b>TrackingWorksheet</b> class, with empty lists.
        /// </summary>
        public TrackingWorksheet()
        {
            customers = new ObservableCollection<Customer>();
            projects = new ObservableCollection<Project>();
            TrackCollection(null, customers);
            TrackCollection(null, projects);
            // Without this, a DailyWorkingHours change on the default settings would not recompute
            // the days.
            worksheetSettings.SetOwner(this);
        }

        #region Properties

        [XmlIgnore]
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(TitlePropertyName); }
        }

        [XmlIgnore]
        public string PhysicalPath
        {
            get { return physicalPath; }
            set { physicalPath = value; OnPropertyChanged(PhysicalPathPropertyName); }
        }

        /// <summary>
        /// This setter does not call OnWorksheetItemChanged, which itself sets IsDirty. Title and
        /// PhysicalPath don't call it either, so changing them does not mark the worksheet dirty.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; OnPropertyChanged(IsDirtyPropertyName); }
        }

        /// <summary>
        /// Gets or sets the customers; null until a list is created.
        /// </summary>
        [XmlArray(ElementName = "Customers")]
        [XmlArrayItem(ElementName = "Customer", Type = typeof(Customer))]
        public ObservableCollection<Customer> Customers
        {
            get { return customers; }
            set
            {
                // Moves the subscription before the field is replaced, so the old list no longer
                // marks this worksheet dirty.
                TrackCollection(customers, value);
                customers = value;
                OnPropertyChanged(CustomersPropertyName);
                OnWorksheetItemChanged();
            }
        }

        /// <summary>
        /// Gets or sets the projects; null until a list is created.
        /// </summary>
        [XmlArray(ElementName = "Projects")]
        [XmlArrayItem(ElementName = "Project", Type = typeof(Project))]
        public ObservableCollection<Project> Projects
        {
            get { return projects; }
            set
            {
                TrackCollection(projects, value);
                projects = value;
                OnPropertyChanged(ProjectsPropertyName);
                OnWorksheetItemChanged();
            }
        }

        public WorksheetSettings WorksheetSettings
        {
            get { return worksheetSettings; }
            set
            {
                worksheetSettings = value;
                // Gives new settings this worksheet as owner, so that their DailyWorkingHours
                // changes recompute the days.
                if (value != null)
                    value.SetOwner(this);
                OnPropertyChanged(WorksheetSettingsPropertyName);
            }
        }

        [XmlArray(ElementName = "TrackingDays")]
        [XmlArrayItem(ElementName = "TrackingDay", Type = typeof(TrackingDay))]
        public ObservableCollection<TrackingDay> TrackingDays
        {
            get { return trackingDays; }
            // Setting the list does not give the days an owner; UpdateOwners does that.
            set { trackingDays = value; }
        }

        #endregion

        /// <summary>
        /// Gets the tracking day of a date, adding an empty one when the worksheet has none.
        /// </summary>
        public TrackingDay GetOrAddDay(DateTime date)
        {
            // Compares date parts only. A date at 14:30 finds or creates the day stored at
            // midnight.
            TrackingDay day = TrackingDays.FirstOrDefault(d => d.Date == date.Date);
            if (day == null)
            {
                day = new TrackingDay { Date = date.Date };
                // The owner is set before the day is added, so the new day's summary uses this
                // worksheet's daily hours.
                day.SetOwner(this);
                TrackingDays.Add(day);
            }
            return day;
        }

        /// <summary>
        /// Hands every day, task, expense report and expense its owner, and recalculates the days' summaries.
        /// </summary>
        public void UpdateOwners()
        {
            foreach (TrackingDay day in TrackingDays)
            {
                // SetOwner must come first, because UpdateSummary reads the daily working hours
                // from the owner.
                day.SetOwner(this);
                day.UpdateSummary();
            }
        }
    }
}
