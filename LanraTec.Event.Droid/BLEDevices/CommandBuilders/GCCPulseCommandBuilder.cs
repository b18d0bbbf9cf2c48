/*
 * Builds a four-byte command for the pulse device; the third byte is the given index cut to its
 * low eight bits, so 300 becomes 44.
 */
namespace LanraTec.Event.Droid.BLEDevices.CommandBuilders
{
    public static class GCCPulseCommandBuilder
    {

        public static byte[] GetStepsByindex(int i)
        {
            return new byte[] { 0x34, 0x01, (byte)i, 0x00 };
        }
    }
}
