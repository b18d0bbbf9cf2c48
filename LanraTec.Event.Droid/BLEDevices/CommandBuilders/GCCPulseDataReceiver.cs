/*
 * Holds the flag codes that tag data from the pulse device, together with a reader whose ReadData
 * returns a new four-element integer array of zeros.
 */
namespace LanraTec.Event.Droid.BLEDevices.CommandBuilders
{
    public class GCCPulseDataReceiver
    {
        public int[] ReadData(byte[] DataReceived)
        {
            return new int[4];
        }

        public enum GCCPulseDataFlag
        {
            PulseMemory = 0x81,
            PulseStepData = 0x82,
            IntensityDayIndex = 0x85,
            IntensityDayData = 0x86,
            PulseRequestError = 0x90,
            PulseARest = 0x91
        }
    }
}
