using System;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents a task done in a tracking day, from its start to its end time.
    /// </summary>
    [Serializable]
    public class TrackingTask : WorksheetItem
    {
        #region Property Names
        public const string ProjectPropertyName = "Project";
        public const string CustomerPropertyName = "Customer";
        public const string DescriptionPropertyName = "Description";
        public const string StartTimePropertyName = "StartTime";
        public const string EndTimePropertyName = "EndTime";
        public const string DurationPropertyName = "Duration";
        #endregion

        #region Private Fields
        private TrackingDay owner;
        private string project;
        private string customer;
        private string description;
        private TimeSpan startTime;
        private TimeSpan endTime;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the task's project.
        /// </summary>
        public string Project
        {
            get { return project; }
            set { project = value; OnTaskChanged(ProjectPropertyName); }
        }

        /// <summary>
        /// Gets or sets the name of the task's customer.
        /// </summary>
        public string Customer
        {
            get { return customer; }
            set { customer = value; OnTaskChanged(CustomerPropertyName); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; OnTaskChanged(DescriptionPropertyName); }
        }

        [XmlIgnore]
        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; OnTaskChanged(StartTimePropertyName); }
        }

        [XmlElement(ElementName = "StartTime")]
        public long StartTimeTicks
        {
            get { return StartTime.Ticks; }
            set { StartTime = new TimeSpan(value); }
        }

        [XmlIgnore]
        public TimeSpan EndTime
        {
            get { return endTime; }
            set { endTime = value; OnTaskChanged(EndTimePropertyName); }
        }

        [XmlElement(ElementName = "EndTime")]
        public long EndTimeTicks
        {
            get { return EndTime.Ticks; }
            set { EndTime = new TimeSpan(value); }
        }

        /// <summary>
        /// Gets the time spent on the task: none until the end time is after the start time.
        /// </summary>
        [XmlIgnore]
        public TimeSpan Duration
        {
            get { return endTime > startTime ? endTime - startTime : TimeSpan.Zero; }
        }

        #endregion

        public void SetOwner(TrackingDay owner)
        {
            this.owner = owner;
        }

        private void OnTaskChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
            OnPropertyChanged(DurationPropertyName);
            OnWorksheetItemChanged();
            if (owner != null)
                owner.UpdateSummary();
        }
    }
}
