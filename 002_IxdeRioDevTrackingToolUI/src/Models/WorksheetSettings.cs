using System;

namespace IxdeRio.DevTrackingTool.UI.Models
{
    /// <summary>
    /// Represents the settings of a worksheet.
    /// </summary>
    [Serializable]
    public class WorksheetSettings : WorksheetItem
    {
        #region Property Names
        public const string CurrencyCultureNamePropertyName = "CurrencyCultureName";
        public const string DailyWorkingHoursPropertyName = "DailyWorkingHours";
        #endregion

        /// <summary>
        /// The daily working hours that overtime counts from, unless changed.
        /// </summary>
        public const double DefaultDailyWorkingHours = 8;

        private TrackingWorksheet owner;
        private string currencyCultureName = "en-US";
        private double dailyWorkingHours = DefaultDailyWorkingHours;

        /// <summary>
        /// Gets or sets the culture name of the expenses' currency (en-US: dollar, it-IT: euro).
        /// </summary>
        public string CurrencyCultureName
        {
            get { return currencyCultureName; }
            set
            {
                currencyCultureName = value;
                OnPropertyChanged(CurrencyCultureNamePropertyName);
                OnWorksheetItemChanged();
            }
        }

        /// <summary>
        /// Gets or sets the daily working hours beyond which a day's time is overtime.
        /// </summary>
        public double DailyWorkingHours
        {
            get { return dailyWorkingHours; }
            set
            {
                dailyWorkingHours = value;
                OnPropertyChanged(DailyWorkingHoursPropertyName);
                OnWorksheetItemChanged();
                if (owner != null)
                    owner.UpdateOwners();
            }
        }

        public void SetOwner(TrackingWorksheet owner)
        {
            this.owner = owner;
        }
    }
}
