/*
 * Holds one day of a worksheet: its tasks, a summary computed from them, and an optional expense
 * report. The day subscribes to its task list, so an added task receives this day as its owner and
 * the summary is recomputed. Each task also calls UpdateSummary when it changes. The owner
 * worksheet supplies the daily working hours. SetOwner passes owners down to the tasks, the report
 * and its expenses, because serialization creates them without owners.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents a tracked day: its tasks, their summary and the day's expense report.
    /// </summary>
    [Serializable]
    public class TrackingDay : WorksheetItem
    {
        #region Property Names
        public const string ExpenseReportPropertyName = "ExpenseReport";
        #endregion

        #region Private Fields
        private TrackingWorksheet owner;
        private ObservableCollection<TrackingTask> tasks = new ObservableCollection<TrackingTask>();
        private TrackingDaySummary summary = new TrackingDaySummary();
        private ExpenseReport expenseReport;
        #endregion

        public TrackingDay()
        {
            // Subscribes to the initial empty list; a list set later through Tasks moves the
            // subscription to that list.
            TrackCollection(null, tasks);
        }

        #region Properties

        public DateTime Date { get; set; }

        [XmlArray(ElementName = "Tasks")]
        [XmlArrayItem(ElementName = "Task", Type = typeof(TrackingTask))]
        public ObservableCollection<TrackingTask> Tasks
        {
            get { return tasks; }
            set
            {
                // Unsubscribes the old list and subscribes the new one. It does not give the tasks
                // in the new list an owner; SetOwner does that.
                TrackCollection(tasks, value);
                tasks = value;
            }
        }

        public TrackingDaySummary Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        /// <summary>
        /// Gets or sets the day's expense report; null until one is created.
        /// </summary>
        public ExpenseReport ExpenseReport
        {
            get { return expenseReport; }
            set
            {
                expenseReport = value;
                // The report receives the worksheet as its owner, not this day. While the day has
                // no owner, that value is null.
                if (value != null)
                    value.SetOwner(owner);
                OnPropertyChanged(ExpenseReportPropertyName);
                OnWorksheetItemChanged();
            }
        }

        #endregion

        /// <summary>
        /// Sets the owner worksheet, and hands this day's tasks, report and expenses their owners.
        /// </summary>
        public void SetOwner(TrackingWorksheet owner)
        {
            this.owner = owner;
            foreach (TrackingTask task in Tasks)
                task.SetOwner(this);
            if (expenseReport != null)
            {
                foreach (Expense expense in expenseReport.Expenses)
                    expense.SetOwner(expenseReport);
                expenseReport.SetOwner(owner);
            }
        }

        /// <summary>
        /// Recalculates the summary: total time, overtime beyond the daily working hours and the total of each task.
        /// </summary>
        public void UpdateSummary()
        {
            // Example: tasks from 09:00 to 13:00 and from 14:00 to 19:00, with 8 working hours,
            // give a total of 9 h and 1 h of overtime. A 6 h day would give −2 h, which is clamped
            // to zero below.
            double dailyWorkingHours = owner == null ? WorksheetSettings.DefaultDailyWorkingHours : owner.WorksheetSettings.DailyWorkingHours;
            TimeSpan total = new TimeSpan(Tasks.Sum(t => t.Duration.Ticks));
            TimeSpan overtime = total - TimeSpan.FromHours(dailyWorkingHours);

            Summary.AllTasksTotalTime = total;
            Summary.Overtime = overtime > TimeSpan.Zero ? overtime : TimeSpan.Zero;
            // Tasks with the same description are summed into one entry, and null descriptions are
            // grouped under the empty string.
            Summary.TasksSummary = new ObservableCollection<TaskExecutionSummary>(
                from t in Tasks
                group t by t.Description ?? string.Empty into g
                select new TaskExecutionSummary { Task = g.Key, TotalTime = new TimeSpan(g.Sum(t => t.Duration.Ticks)) });
        }

        protected override void OnTrackedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // New tasks get their owner before the summary is recomputed, so that later edits
                // to them update this day.
                foreach (TrackingTask task in e.NewItems)
                    task.SetOwner(this);
            }
            UpdateSummary();
            base.OnTrackedCollectionChanged(sender, e);
        }
    }
}
