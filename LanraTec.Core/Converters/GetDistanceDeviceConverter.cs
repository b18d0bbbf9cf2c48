/*
 * Turns a Bluetooth device's signal strength into a percentage string for display, by negating the
 * RSSI and subtracting it from 100.
 */
using MvvmCross.Converters;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Globalization;

namespace LanraTec.Core.Converters
{
    public class GetDistanceDeviceConverter : MvxValueConverter<IDevice, string>
    {
        protected override string Convert(IDevice value, Type targetType, object parameter, CultureInfo culture)
        {
            var power = value.Rssi * -1;
            // For example, an RSSI of -60 gives a power of 60 and the string "40 %"; a signal
            // weaker than -100 gives "0 %".
            if (power <= 100)
            {
                return $"{100 - power} %";
            }
            else
            {
                return "0 %";
            }
        }
    }
}
