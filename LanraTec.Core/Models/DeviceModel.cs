/*
 * Records a device's identifier and whether it is paired.
 */
namespace LanraTec.Core.Models
{
    public class DeviceModel
    {
        public string Identifier { get; set; }
        public bool IsPaired { get; set; }

        public DeviceModel()
        {

        }

        /// <summary>
        /// The parameterless constructor leaves IsPaired false, while this one marks the device as
        /// paired unless told otherwise.
        /// </summary>
        public DeviceModel(string identifier, bool isPaired = true)
        {
            Identifier = identifier;
            IsPaired = isPaired;
        }
    }
}
