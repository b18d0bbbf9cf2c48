/*
 * Binds a double to a text field so that zero shows as an empty box, and an empty or blank box
 * reads back as zero.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace LanraTec.Core.Converters
{
    public class IntDefaultToEmptyConverter : MvxValueConverter<double, string>
    {
        protected override string Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != 0 ? value.ToString() : string.Empty;
        }
        protected override double ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-blank text goes through double.Parse with the thread's current culture, not the
            // culture argument, and text that is not a number throws.
            return !string.IsNullOrWhiteSpace(value) ? double.Parse(value) : 0;
        }
    }
}
