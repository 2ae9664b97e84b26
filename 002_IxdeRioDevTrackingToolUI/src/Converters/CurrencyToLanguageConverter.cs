/*
 * Maps a culture name to a currency label for bindings and maps it back again: "it-IT" gives
 * "EURO" and "EURO" gives "it-IT".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxdeRio.DevTrackingTool.UI.Converters
{
    /// <summary>
    /// Converter that converts a culture name in currency.
    /// </summary>
    public class CurrencyToLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any culture other than it-IT fall back to DOLLAR. The value's ToString text
            // is what gets compared, so a CultureInfo object matches by its name.
            if (value == null) return "DOLLAR";
            switch (value.ToString())
            {
                case "en-US":
                    return "DOLLAR";
                case "it-IT":
                    return "EURO";
                default:
                    return "DOLLAR";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mirrors Convert: null and any unknown label give en-US.
            if (value == null) return "en-US";

            switch (value.ToString())
            {
                case "DOLLAR":
                    return "en-US";
                case "EURO":
                    return "it-IT";
                default:
                    return "en-US";
            }
        }
    }
}
