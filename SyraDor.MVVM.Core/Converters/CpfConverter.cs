/*
 * Masks a digit string as it grows: non-digits are removed, a dot follows each full group of three
 * and a hyphen follows the ninth digit. ConvertBack strips the non-digits out again.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SyraDor.MVVM.Core.Converters
{
    public class CpfConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            var strNoLetter = Regex.Replace(value, "\\D", "");
            // Under three digits nothing is inserted. Exactly three yields a trailing dot, "123.",
            // because the second group is empty.
            if (strNoLetter.Length < 3)
            {
                return strNoLetter;
            }
            else if (strNoLetter.Length <= 6)
            {
                string first = strNoLetter.Substring(0, 3);
                string second = strNoLetter.Substring(3, strNoLetter.Length - 3);
                return $"{first}.{second}";
            }
            else if (strNoLetter.Length <= 9)
            {
                // Seven to nine digits get two dots, so "1234567" becomes "123.456.7".
                var first = strNoLetter.Substring(0, 3);
                var second = strNoLetter.Substring(3, 3);
                var third = strNoLetter.Substring(6, strNoLetter.Length - 6);
                return $"{first}.{second}.{third}";
            }
            else
            {
                // Ten or more digits get the hyphen, so "12345678901" gives "123.456.789-01". Any
                // digits beyond eleven stay in the last group.
                var first = strNoLetter.Substring(0, 3);
                var second = strNoLetter.Substring(3, 3);
                var third = strNoLetter.Substring(6, 3);
                var fourth = strNoLetter.Substring(9, strNoLetter.Length - 9);
                return $"{first}.{second}.{third}-{fourth}";
            }
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            return Regex.Replace(value, "\\D", "");
        }
    }
}
