/*
 * Converts between the BackstageTab enum and an integer index for a binding. Worksheet maps to 0,
 * and every other tab, null or non-enum input maps to -1. Converting back turns 0 into Worksheet
 * and anything else, including null, into Backstage.
 */
using System;
using IxdeRio.DevTrackingTool.UI.Entities;
using IxdeRio.DevTrackingTool.UI.Models;

namespace IxdeRio.DevTrackingTool.UI.Converters
{
    public class BackstageTabConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return -1;

            if (value is BackstageTab)
            {
                switch ((BackstageTab)value)
                {
                    case BackstageTab.Backstage:
                        return -1;
                    case BackstageTab.Worksheet:
                        return 0;
                    default:
                        return -1;
                }
            }
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return BackstageTab.Backstage;

            // The value is cast directly to int, so the binding target must supply an integer.
            switch ((int)value)
            {
                case 0:
                    return BackstageTab.Worksheet;
                case -1:
                default:
                    return BackstageTab.Backstage;
            }
        }
    }
}
