/*
 * Gives the console host its platform services: the phone actions of IDevicePlatform are only
 * printed to the console as bracketed labels, and pedometers are told apart by the Address of the
 * SimulatedPedometer object passed in as the device.
 */
using System;
using LanraTec.Core.Bluethooth.GCCPulse.Interfaces;
using Plugin.BLE;
using SyraDor.MVVM.Core.Platforms;

namespace LanraTec.ConsoleHost
{
    /// <summary>The host's IDevicePlatform: prints what the phone would open.</summary>
    public class ConsoleDevicePlatform : IDevicePlatform
    {
        public string GetVersion() => typeof(ConsoleDevicePlatform).Assembly.GetName().Version.ToString();
        public void OpenWhatsApp(string phoneNumber, string message = null) => Console.WriteLine($"[abrir WhatsApp] {phoneNumber} {message}");
        public void OpenFile(string path) => Console.WriteLine($"[abrir arquivo] {path}");
        public void ShowEULA(string title, string message, string EulaVersion) => Console.WriteLine($"[{title}] {message} ({EulaVersion})");
        public void OpenURL(string url) => Console.WriteLine($"[abrir link] {url}");
    }

    /// <summary>The host's IGCCPulseDeviceCommonsInterface: a pedometer is identified by its address.</summary>
    public class ConsolePedometerCommons : IGCCPulseDeviceCommonsInterface
    {
        /// <summary>
        /// A device that is not a SimulatedPedometer gives a null identifier, and null equals null,
        /// so such a device matches only when Identifier is also null.
        /// </summary>
        public bool FilterDevicebyIdentifier(string Identifier, object device) => GetDeviceIdentifier(device) == Identifier;
        public string GetDeviceIdentifier(object device) => (device as SimulatedPedometer)?.Address;
    }
}
