/*
 * Inserts slashes into typed digits to form a day/month/year shape, without checking that the
 * digits make a real date. ConvertBack strips every non-digit, so only digits reach the source.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SyraDor.MVVM.Core.Converters
{
    public class DateConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            var strNoLetter = Regex.Replace(value, "\\D", "");
            // Up to two digits are returned as typed, and three or four give a shape like "12/3"
            // or "12/34".
            if (strNoLetter.Length <= 2)
            {
                return strNoLetter;
            }
            else if (strNoLetter.Length > 2 && strNoLetter.Length <= 4)
            {
                string first = strNoLetter.Substring(0, 2);
                string second = strNoLetter.Substring(2, strNoLetter.Length - 2);
                return $"{first}/{second}";
            }
            else if (strNoLetter.Length > 4 && strNoLetter.Length <= 8)
            {
                // Five to eight digits split 2-2-rest, so "12345678" becomes "12/34/5678". More
                // than eight digits fall through to the final else and come back as bare digits.
                var first = strNoLetter.Substring(0, 2);
                var second = strNoLetter.Substring(2, 2);
                var third = strNoLetter.Substring(4, strNoLetter.Length - 4);
                return $"{first}/{second}/{third}";
            }
            else
                return strNoLetter;
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            return Regex.Replace(value, "\\D", "");
        }
    }
}
