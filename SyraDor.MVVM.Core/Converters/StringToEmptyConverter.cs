/*
 * Passes a string through for display, replacing null, empty or whitespace-only text with "-", or
 * with the binding parameter when it is a string.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace SyraDor.MVVM.Core.Converters
{
    public class StringToEmptyConverter : MvxValueConverter<string, String>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultReturn = "-";
            if (parameter is string && !string.IsNullOrEmpty(defaultReturn))
            {
                defaultReturn = parameter.ToString();
            }

            return (!string.IsNullOrWhiteSpace(value)) ? value : defaultReturn;
        }
    }
}
