/*
 * Formats a string for display by keeping only its digits and inserting a hyphen after the fifth.
 * ConvertBack strips every non-digit, so the bound source holds bare digits.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SyraDor.MVVM.Core.Converters
{
    public class CepConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            var strNoLetter = Regex.Replace(value, "\\D", "");
            // Under five digits nothing is inserted. "12345678" becomes "12345-678", while exactly
            // five digits gives "12345-", and all extra digits land after the hyphen.
            if (strNoLetter.Length < 5)
            {
                return strNoLetter;
            }
            else
            {
                string first = strNoLetter.Substring(0, 5);
                string second = strNoLetter.Substring(5, strNoLetter.Length - 5);
                return $"{first}-{second}";
            }
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(value)) return "";

            return Regex.Replace(value, "\\D", "");
        }
    }
}
