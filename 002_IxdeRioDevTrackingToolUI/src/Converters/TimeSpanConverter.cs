using System;
using System.Windows.Data;

namespace IxdeRio.DevTrackingTool.UI.Converters
{
    /// <summary>
    /// Represents a converter to convert a TimeSpan 
    /// to a string.
    /// </summary>
    public class TimeSpanConverter : IValueConverter
    {
        /// <summary>
        /// Default string representation of time.
        /// </summary>
        private string defaultTimeString = null;
        /// <summary>
        /// Default time.
        /// </summary>
        private TimeSpan defaultTime;
        /// <summary>
        /// Initializes a new instance of the <b>TimeSpanConverter</b> class.
        /// </summary>
        public TimeSpanConverter()
        {
            defaultTimeString = "00:00";
            defaultTime = new TimeSpan(0, 0, 0);
        }
        /// <summary>
        /// Converts a <b>TimeSpan</b> to a string representation...
        /// </summary>
        /// <param name="value">Represents the time span.</param>
        /// <param name="targetType">Represents the target type</param>
        /// <param name="parameter">Represents the parameter instance.</param>
        /// <param name="culture">Represents the culture information.</param>
        /// <returns>The string representation of the time span.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed TimeSpan is formatted. Other types, strings included, show "00:00".
            if (value == null || value.GetType() != typeof(TimeSpan))
            {
                return defaultTimeString;
            }
            else
            {
                TimeSpan time = (TimeSpan)value;
                // Only the Hours and Minutes components are shown, so days and seconds are
                // dropped: 1 day 2:05:30 shows "02:05".
                string hours = time.Hours.ToString().PadLeft(2, '0');
                string minutes = time.Minutes.ToString().PadLeft(2, '0');
                return string.Format("{0}:{1}", hours, minutes);
            }
        }

        /// <summary>
        /// Null converts back to zero.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return defaultTime;
            }
            else
            {
                TimeSpan time;
                // Parsing uses TimeSpan rules, so "1:30" is 1 hour 30 minutes, but "2" alone is 2
                // days. Unparsable text becomes zero rather than failing validation.
                if (TimeSpan.TryParse(value.ToString(), out time))
                {
                    return time;
                }
                else
                {
                    return defaultTime;
                }
            }
        }
    }

}
