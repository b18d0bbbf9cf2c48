/*
 * Masks digits as a phone number while typing: the first two go in parentheses, and from the
 * eighth digit on a hyphen splits off the rest. ConvertBack strips all non-digits.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using MvvmCross.Converters;

namespace SyraDor.MVVM.Core.Converters
{
    public class PhoneConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if(string.IsNullOrWhiteSpace(value)) return "";

            var strNoLetter = Regex.Replace(value, "\\D", "");
            // Fewer than three digits stay unmasked, and three to seven give "(12) 345" with no
            // hyphen.
            if (strNoLetter.Length < 3)
            {
                return strNoLetter;
            }
            else if (strNoLetter.Length <= 7)
            {
                string first = strNoLetter.Substring(0, 2);
                string second = strNoLetter.Substring(2, strNoLetter.Length - 2);
                return $"({first}) {second}";
            }
            else
            {
                // Eight or more digits: "12345678901" gives "(12) 34567-8901", and ten digits give
                // "(12) 34567-890", because the middle group is always five long.
                string first = strNoLetter.Substring(0, 2);
                string second = strNoLetter.Substring(2, 5);
                string third = strNoLetter.Substring(7, strNoLetter.Length - 7);
                return $"({first}) {second}-{third}";
            }
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            return Regex.Replace(value, "\\D", "");
        }
    }
}
