/*
 * Parses one page of daily steps from the pedometer. A frame of at least eight bytes whose first
 * byte maps to PulseStepData gives the day index, the date and the step count. Any other frame
 * sets Sucess to false and CommandResponse to UnexpectedResult.
 */
using System;

namespace LanraTec.Core.Bluethooth.GCCPulse.Models
{
    public class GCCPulseBLEGetStepsPageResponse : GCCPulseBLEResponse
    {
        public int DayIndex;
        public DateTime Date;
        public int Steps;

        public GCCPulseBLEGetStepsPageResponse(string message, Exception exception = null) : base(message, exception) { }

        /// <summary>
        /// 0x82 + indice do dia + dia, mes, ano (dois digitos) + passos (3 bytes, o menos significativo primeiro)
        /// </summary>
        /// <param name="dataToParse"></param>
        public GCCPulseBLEGetStepsPageResponse(byte[] dataToParse) : base(dataToParse)
        {
            if (dataToParse.Length >= 8 && GCCPulseDataReceiver.GetResponsecode(dataToParse[0]) == GCCPulseDataReceiver.GCCPulseDataFlag.PulseStepData)
            {
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.PulseStepData;
                Sucess = true;
                DayIndex = dataToParse[1];
                // The byte order is day, month, then a two-digit year added to 2000. An impossible
                // day or month makes the DateTime constructor throw.
                Date = new DateTime(2000 + dataToParse[4], dataToParse[3], dataToParse[2]);
                // Bytes 0x10, 0x27, 0x00 give 0x002710, which is 10000 steps.
                Steps = dataToParse[5] | (dataToParse[6] << 8) | (dataToParse[7] << 16);
            }
            else
            {
                Sucess = false;
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.UnexpectedResult;
            }
        }
    }
}
