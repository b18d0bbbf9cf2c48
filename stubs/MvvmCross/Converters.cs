// Stand-in for MvvmCross's value converters (the bindings' Convert and ConvertBack).
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public abstract class MvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
    {
        /// <summary>
        /// A bad cast or a typed Convert that is not overridden throws out of here. MvvmCross's
        /// typed converter catches that and returns MvxBindingConstant.UnsetValue.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert((TFrom)value, targetType, parameter, culture);

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => ConvertBack((TTo)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
