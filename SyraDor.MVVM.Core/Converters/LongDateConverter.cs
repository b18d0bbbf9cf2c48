/*
 * Shows a DateTime as day/month/year with 24-hour time, or a fallback for default(DateTime). The
 * fallback is "-" unless the binding parameter is a string, which replaces it.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace SyraDor.MVVM.Core.Converters
{
    public class LongDateConverter
    : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            var defaultReturn = "-";
            if (parameter is string && !string.IsNullOrEmpty(defaultReturn))
            {
                defaultReturn = parameter.ToString();
            }

            return (value != default(DateTime)) ? value.ToString("dd/MM/yyyy HH:mm:ss") : defaultReturn;
        }
    }
}
