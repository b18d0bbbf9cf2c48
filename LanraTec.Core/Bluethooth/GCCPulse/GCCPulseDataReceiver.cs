/*
 * Turns raw device replies into response models. ReadData builds the requested response type
 * through its byte[] constructor, which parses the payload, and GetResponsecode casts a reply code
 * byte to GCCPulseDataFlag.
 */
using LanraTec.Core.Bluethooth.GCCPulse.Models;

namespace LanraTec.Core.Bluethooth.GCCPulse
{
    public static class GCCPulseDataReceiver
    {
        /// <summary>
        /// Any byte is accepted, and codes that are not listed become unnamed enum values.
        /// </summary>
        public static GCCPulseDataFlag GetResponsecode(byte code)
        {
            return (GCCPulseDataFlag)code;
        }

        public static T ReadData<T>(byte[] DataReceived) where T : GCCPulseBLEResponse
        {
            return (T)System.Activator.CreateInstance(typeof(T), DataReceived);
        }
        public enum GCCPulseDataFlag : byte
        {
            PulseMemory = 0x81,
            PulseStepData = 0x82,
            IntensityDayIndex = 0x85,
            IntensityDayData = 0x86,
            PulseRequestError = 0x90,
            PulseARest = 0x91,
            UnexpectedResult = 0x00,
        }
    }
}
