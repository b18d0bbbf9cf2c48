using System;

namespace LanraTec.Core.Bluethooth.GCCPulse
{
    public static class GCCPulseCommandBuilder
    {

        //Resets and sets time.
        //Command 49 + Second + Minute + Hour + Day + Month + _2000AssignmentYear.

        public static byte[] ResetBLETime()
        {
            DateTime date = DateTime.Now;
            // Last two digits of the year; the device counts years from 2000.
            byte year = (byte)int.Parse(date.ToString("yy"));
            byte month = (byte)date.Month;
            byte day = (byte)date.Day;
            byte hour = (byte)date.Hour;
            byte minute = (byte)date.Minute;
            byte second = (byte)date.Second;
            // Field order is fixed: seconds first, year last, all from local time.
            return new byte[7] { 0x31, second, minute, hour, day, month, year };
        }

        //Gets steps by index.
        //Command 52 + 01+ i + 00.
        public static byte[] GetStepsByindex(byte i)
        {
            return new byte[4] { 0x34, 0x01, i, 0x00 };
        }

        //Returns summary of device memory.
        //Command 52 + 00.
        public static byte[] GetSummary()
        {
            return new byte[4] { 0x34, 0x00, 0x00, 0x00 };
        }

        //Command 52 + 03+ i + j.
        public static byte[] GetIntensityOfDayByHour(byte i, byte j)
        {
            // i is the zero-based day index; j is the hour, sent from 0 through 24.
            return new byte[4] { 0x34, 0x03, i, j };
        }
    }
}
