/*
 * Returns true for null and for strings that are empty or whitespace only; any other non-null
 * value gives false.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace SyraDor.MVVM.Core.Converters
{
    public class IsNullConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str)
                return string.IsNullOrWhiteSpace(str);
            return (value == null);
        }
    }
}
