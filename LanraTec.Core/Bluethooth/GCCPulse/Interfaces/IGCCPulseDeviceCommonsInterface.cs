namespace LanraTec.Core.Bluethooth.GCCPulse.Interfaces
{
    /// <summary>
    /// Devices are passed as object, so each implementation must cast to the device type it
    /// expects; a mismatched type is not caught at compile time.
    /// </summary>
    public interface IGCCPulseDeviceCommonsInterface
    {
        /// <summary>
        /// Method to determine if a given device (passed as parameter) matches the identifier (passed as parameter).
        /// </summary>
        /// <param name="Identifier">The identifier of the device to be compared to.</param>
        /// <param name="device">The device wich UUID will be compared to the identifier.</param>
        /// <returns></returns>
        bool FilterDevicebyIdentifier(string Identifier, object device);
        /// <summary>
        /// Method to get the device identifier.
        /// </summary>
        /// <param name="device">The device to get the identifier nfrom</param>
        /// <returns></returns>
        string GetDeviceIdentifier(object device);
 
    }
}
