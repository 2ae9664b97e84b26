/*
 * Turns an ExpenseType into display text for bindings, and turns display text back into an
 * ExpenseType. Convert accepts either the enum value or its name as text. NotSpecified shows as an
 * empty string so that ConvertBack, which reads empty text as NotSpecified, round-trips it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using IxdeRio.DevTrackingTool.UI.Models;

namespace IxdeRio.DevTrackingTool.UI.Converters
{
    /// <summary>
    /// Converter that converts a ExpenseType instance in string
    /// and vice versa.
    /// </summary>
    public class ExpenseTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string or object targets are handled; any other target type throws.
            if (targetType == typeof(string) || targetType == typeof(object))
            {
                if (value == null) return "NotSpecified";

                // Enum.Parse reads the value's text, so text that is neither a member name nor a
                // number throws here. A number with no named member reaches the default branch.
                switch ((ExpenseType)Enum.Parse(typeof(ExpenseType), System.Convert.ToString(value)))
                {
                    case ExpenseType.NotSpecified:
                        return string.Empty;
                    case ExpenseType.HighwayTickets:
                        return "Highway Tickets";
                    case ExpenseType.Accomodation:
                        return "Accomodation";
                    case ExpenseType.Meal:
                        return "Meal";
                    case ExpenseType.Fuel:
                        return "Fuel";
                    default:
                        return "Not Specified";
                }
            }
            throw new Exception("Conversion to the specified type is not currently implemented.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is checked before the target type, so it yields NotSpecified for any target.
            // Any unrecognised text, including the "NotSpecified" that Convert returns for null,
            // also ends as NotSpecified.
            if (value == null) return ExpenseType.NotSpecified;

            if (targetType == typeof(ExpenseType))
            {
                string inputValue = System.Convert.ToString(value);
                if (String.IsNullOrEmpty(inputValue)) return ExpenseType.NotSpecified;

                switch (inputValue)
                {
                    case "":
                        return ExpenseType.NotSpecified;
                    case "Highway Tickets":
                        return ExpenseType.HighwayTickets;
                    case "Accomodation":
                        return ExpenseType.Accomodation;
                    case "Meal":
                        return ExpenseType.Meal;
                    case "Fuel":
                        return ExpenseType.Fuel;
                    default:
                        return ExpenseType.NotSpecified;
                }
            }
            else
                throw new Exception("Conversion to the specified type is not currently implemented.");

        }
    }
}
