/*
 * Identifies pulse devices by their Bluetooth hardware address. Both methods accept a plain object
 * and act only on an Android BluetoothDevice. Any other object gives false or null.
 */
using System;
using Android.Bluetooth;
using LanraTec.Core.Bluethooth.GCCPulse.Interfaces;

namespace LanraTec.Event.Droid.Implementations.Bluethooth.GCCPulse
{
    public class GCCPulseCommon : IGCCPulseDeviceCommonsInterface
    {
        public bool FilterDevicebyIdentifier(string Identifier, object device)
        {
            if (device is BluetoothDevice pulseDevice)
            {
                // String.Equals compares ordinally and is case-sensitive, so the stored identifier
                // must match the address text exactly. A null identifier gives false.
                return pulseDevice.Address.Equals(Identifier);
            }
            return false;
        }

        public string GetDeviceIdentifier(object device)
        {
            if (device is BluetoothDevice pulseDevice)
            {
                return pulseDevice.Address;
            }
            return null;
        }
    }
}
