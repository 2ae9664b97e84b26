using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents a summary of a tracking day.
    /// </summary>
    [Serializable]
    public class TrackingDaySummary : WorksheetItem
    {
        #region Property Names
        public const string AllTasksTotalTimePropertyName = "AllTasksTotalTime";
        public const string AllTasksTotalTimeDecimalPropertyName = "AllTasksTotalTimeDecimal";
        public const string OvertimePropertyName = "Overtime";
        public const string OvertimeDecimalPropertyName = "OvertimeDecimal";
        public const string TasksSummaryPropertyName = "TasksSummary";
        #endregion

        #region Private Fields

        /// <summary>
        /// TimeSpans are persisted as long tick counts through the *Ticks properties. The TimeSpan
        /// and decimal properties are XmlIgnore.
        /// </summary>
        private TimeSpan allTasksTotalTime;
        private double allTasksTotalTimeDecimal;

        private TimeSpan overtime;
        private double overtimeDecimal;

        private ObservableCollection<TaskExecutionSummary> tasksSummary;
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the amount of times spent during all tasks execution.
        /// </summary>
        [XmlIgnore]
        public TimeSpan AllTasksTotalTime
        {
            set
            {
                allTasksTotalTime = value;
                OnPropertyChanged(AllTasksTotalTimePropertyName);
                // OnWorksheetItemChanged runs twice per set: once here and once in the
                // AllTasksTotalTimeDecimal setter.
                OnWorksheetItemChanged();
                // Keeps the decimal hours in step with the TimeSpan: 7h45m gives 7.75, and 1h20m
                // gives 1.3333, stored as 1.33.
                AllTasksTotalTimeDecimal = allTasksTotalTime.TotalHours;
            }
            get { return allTasksTotalTime; }
        }
        /// <summary>
        /// Gets or sets the value of <b>AllTasksTotalTime</b> property
        /// as a count of ticks.
        /// </summary>
        [XmlElement(ElementName="AllTasksTotalTime")]
        public long AllTasksTotalTimeTicks
        {
            get { return AllTasksTotalTime.Ticks; }
            set
            {
                // Deserialization sets the ticks, which routes through the AllTasksTotalTime
                // setter, so the decimal value is rebuilt on load.
                AllTasksTotalTime = new TimeSpan(value);
            }
        }
        /// <summary>
        /// Gets and sets the value of <b>AllTasksTotalTime</b> in decimal. 
        /// </summary>
        [XmlIgnore]
        public double AllTasksTotalTimeDecimal
        {
            get { return allTasksTotalTimeDecimal; }
            set
            {
                // Rounds to two places away from zero: 0.125 becomes 0.13 and -0.125 becomes
                // -0.13.
                allTasksTotalTimeDecimal = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                OnPropertyChanged(AllTasksTotalTimeDecimalPropertyName);
                // Setting the decimal directly does not update the TimeSpan; the sync only runs
                // from the TimeSpan to the decimal.
                OnWorksheetItemChanged();
            }
        }
        /// <summary>
        /// Gets or sets the <b>Overtime</b> during all tasks execution.
        /// </summary>
        [XmlIgnore]
        public TimeSpan Overtime
        {
            get { return overtime; }
            set
            {
                overtime = value;
                OnPropertyChanged(OvertimePropertyName);
                OnWorksheetItemChanged();
                // Same sync as AllTasksTotalTime. For example, 0h50m gives 0.8333, stored as 0.83.
                OvertimeDecimal = overtime.TotalHours;
            }
        }
        /// <summary>
        /// Gets or sets the value of <b>Overtime</b> property
        /// as a count of ticks.
        /// </summary>
        [XmlElement(ElementName="Overtime")]
        public long OvertimeTicks
        {
            get { return Overtime.Ticks; }
            set { Overtime = new TimeSpan(value); }
        }
        /// <summary>
        /// Gets or sets the value of <b>Overtime</b> in decimal.
        /// </summary>
        [XmlIgnore]
        public double OvertimeDecimal
        {
            set
            {
                overtimeDecimal = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                OnPropertyChanged(OvertimeDecimalPropertyName);
                OnWorksheetItemChanged();
            }
            get { return overtimeDecimal; }
        }
        /// <summary>
        /// Gets or sets the tasks summary.
        /// </summary>
        [XmlArray(ElementName = "TasksSummary", IsNullable = true)]
        [XmlArrayItem(ElementName = "TaskExecutionSummary", IsNullable = false, Type = typeof(TaskExecutionSummary))]
        public ObservableCollection<TaskExecutionSummary> TasksSummary
        {
            get { return tasksSummary; }
            set
            {
                // Only PropertyChanged is raised here. Replacing the summary list does not call
                // OnWorksheetItemChanged.
                tasksSummary = value;
                OnPropertyChanged(TasksSummaryPropertyName);
            }
        }
        #endregion
    }
}
