/*
 * Parses Twitter timestamps: weekday, month, day, time, offset, then year, with the invariant
 * culture; any other layout throws FormatException.
 */
using System;
using System.Globalization;

namespace IxdeRio.Core.Extensions
{
    public static class StringExtensions
    {
        public static DateTime ParseTwitterDateTime(this string date)
        {
            return DateTime.ParseExact(date, "ddd MMM dd HH:mm:ss zzzz yyyy", CultureInfo.InvariantCulture);
        }
    }
}
