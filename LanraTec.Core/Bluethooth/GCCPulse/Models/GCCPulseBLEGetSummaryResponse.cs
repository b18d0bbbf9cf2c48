/*
 * Parses the pedometer's summary frame. With at least four bytes and a first byte that maps to
 * PulseMemory, it reads the battery, the stored step days and the stored intensity days, one byte
 * each (0–255). Otherwise it reports UnexpectedResult with Sucess set to false.
 */
using System;

namespace LanraTec.Core.Bluethooth.GCCPulse.Models
{
    public class GCCPulseBLEGetSummaryResponse : GCCPulseBLEResponse
    {
        public int BatteryStatus;
        public int NumberofDays;
        public int NumberOfIntensityDays;

        public GCCPulseBLEGetSummaryResponse(string message, Exception exception = null) : base(message, exception) { }

        /// <summary>
        /// 0x81 + bateria + dias de passos + dias de intensidade
        /// </summary>
        /// <param name="dataToParse"></param>
        public GCCPulseBLEGetSummaryResponse(byte[] dataToParse) : base(dataToParse)
        {
            // The length is checked before indexing, so a short frame goes to the failure branch
            // instead of throwing.
            if (dataToParse.Length >= 4 && GCCPulseDataReceiver.GetResponsecode(dataToParse[0]) == GCCPulseDataReceiver.GCCPulseDataFlag.PulseMemory)
            {
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.PulseMemory;
                Sucess = true;
                BatteryStatus = dataToParse[1];
                NumberofDays = dataToParse[2];
                NumberOfIntensityDays = dataToParse[3];
            }
            else
            {
                Sucess = false;
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.UnexpectedResult;
            }
        }
    }
}
