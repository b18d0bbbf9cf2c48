/*
 * Turns the device's reply to a clock reset into a response. The frame carries no other data, so
 * success only needs a non-empty frame whose first byte maps to PulseARest.
 */
using System;

namespace LanraTec.Core.Bluethooth.GCCPulse.Models
{
    public class GCCPulseBLEResetTimeResponse : GCCPulseBLEResponse
    {
        public GCCPulseBLEResetTimeResponse(string message, Exception exception = null) : base(message, exception) { }

        /// <summary>
        /// 0x91: relogio do dispositivo ajustado
        /// </summary>
        /// <param name="dataToParse"></param>
        public GCCPulseBLEResetTimeResponse(byte[] dataToParse) : base(dataToParse)
        {
            // The Length > 0 check keeps an empty array from throwing on dataToParse[0].
            if (dataToParse.Length > 0 && GCCPulseDataReceiver.GetResponsecode(dataToParse[0]) == GCCPulseDataReceiver.GCCPulseDataFlag.PulseARest)
            {
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.PulseARest;
                Sucess = true;
            }
            else
            {
                Sucess = false;
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.UnexpectedResult;
            }
        }
    }
}
