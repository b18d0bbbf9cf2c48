/*
 * Parses intensity replies from the device into 15-minute fragments of steps and active minutes. A
 * day-index reply stores its date in the static CurrentIntensityDay. A later day-data reply reads
 * that date to stamp each fragment, so the index reply must be parsed first, and the date is
 * shared by all instances. The constructor picks the path from the response code in the first
 * byte.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanraTec.Core.Bluethooth.GCCPulse.Models
{
    public class GCCPulseBLEResponseIntensityRecord : GCCPulseBLEResponse
    {
        /// <summary>
        /// Retial parsed Data for this request
        /// </summary>
        public List<GCCPulseBLEResponseIntensityRecordFragment> Data = new List<GCCPulseBLEResponseIntensityRecordFragment>();
        public GCCPulseBLEResponseIntensityRecord(string message, Exception e = null) : base(message, e) { }
        /// <summary>
        /// Static, so a date set while parsing one reply is seen by every later record until it is
        /// replaced.
        /// </summary>
        public static DateTime CurrentIntensityDay { get; private set; }
        public static void SetDate(DateTime date)
        {
            CurrentIntensityDay = date;
        }

        /// <summary>
        /// 2 commands returns
        /// </summary>
        /// <param name="dataToParse"></param>
        public GCCPulseBLEResponseIntensityRecord(byte[] dataToParse) : base(dataToParse)
        {

            // An empty array skips the lookup and ends in the default branch. A PulseRequestError
            // code also lands there, which replaces the flag the base constructor set with
            // UnexpectedResult.
            GCCPulseDataReceiver.GCCPulseDataFlag responseCode = dataToParse.Length > 0 ? GCCPulseDataReceiver.GetResponsecode(dataToParse[0]) : GCCPulseDataReceiver.GCCPulseDataFlag.UnexpectedResult;


            switch (responseCode)
            {
                case GCCPulseDataReceiver.GCCPulseDataFlag.IntensityDayIndex:
                    {
                        CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.IntensityDayIndex;
                        Sucess = true;
                        SetDateFromIntensityDayIndex(dataToParse);
                        break;
                    }
                case GCCPulseDataReceiver.GCCPulseDataFlag.IntensityDayData:
                    {
                        CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.IntensityDayData;
                        Sucess = true;
                        ParseRawData(dataToParse);
                        break;
                    }
                default:
                    Sucess = false;
                    CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.UnexpectedResult;
                    break;


            }
        }

        /// <summary>
        /// Reads the day, month and two-digit year from bytes 2 to 4 and does not read byte 1. For
        /// example, 5, 3, 24 gives 05/03/2024, and a year byte of 7 gives 2007.
        /// </summary>
        public void SetDateFromIntensityDayIndex(byte[] dataToParse)
        {
            if (GCCPulseDataReceiver.GetResponsecode(dataToParse[0]) == GCCPulseDataReceiver.GCCPulseDataFlag.IntensityDayIndex)
            {//DATE ANSWER


                string day, month, year;

                if (dataToParse[2] < 10)
                    day = "0" + dataToParse[2].ToString();
                else
                    day = dataToParse[2].ToString();


                if (dataToParse[3] < 10)
                    month = "0" + dataToParse[3].ToString();
                else
                    month = dataToParse[3].ToString();


                if (dataToParse[4] < 10)
                    year = "200" + dataToParse[4].ToString();
                else
                    year = "20" + dataToParse[4].ToString();


                // ParseExact throws FormatException when the bytes form no real date, such as
                // month 13 or day 0.
                CurrentIntensityDay = DateTime.ParseExact(day + "/" + month + "/" + year, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            }

        }

        /// <summary>
        /// Byte 1 is the day index and byte 2 the hour index. From byte 3 on, each three-byte group
        /// holds two step bytes followed by one active-minutes byte.
        /// </summary>
        private void ParseRawData(byte[] dataToParse)
        {

            byte[] stepbyte;
            //first byte is the day
            //second is the start of the day
            DateTime current = CurrentIntensityDay;
            // An hour index of 1 maps to midnight, so an index of 9 starts at 08:00 on the stored
            // day.
            DateTime startofday = current.Date.Add(new TimeSpan(dataToParse[2] - 1, 0, 0));

            int startpoint = 3;
            int stampMinutes = 0;

            for (; startpoint < dataToParse.Length;)
            {
                var dt = startofday.AddMinutes(stampMinutes);
                stepbyte = dataToParse.Skip(startpoint).Take(2).ToArray();
                // The low byte comes first, so bytes 16 and 2 give 16 + 2*256 = 528 steps.
                int steps = (int)castByteArrayToLong(stepbyte);
                int activemin = dataToParse[startpoint + 2];
                int hourindex = dataToParse[2];
                int dayindex = dataToParse[1];


                // If either step byte is 255, the slot is still added but with zero steps and zero
                // active minutes, which keeps the timestamps evenly spaced.
                if (dataToParse[startpoint] != 255 && dataToParse[startpoint + 1] != 255 && dataToParse[startpoint] != -1 && dataToParse[startpoint + 1] != -1)
                {
                    Data.Add(new GCCPulseBLEResponseIntensityRecordFragment
                    {
                        date = dt,
                        ActiveMinutes = activemin,
                        DayIndex = dayindex,
                        HourIndex = hourindex,
                        Steps = steps
                    });
                }
                else
                {
                    Data.Add(new GCCPulseBLEResponseIntensityRecordFragment
                    {
                        date = dt,
                        ActiveMinutes = 0,
                        DayIndex = dayindex,
                        HourIndex = hourindex,
                        Steps = 0
                    });

                }
                // Each group covers 15 minutes, so four groups make one hour.
                stampMinutes += 15;
                startpoint += 3;
            }


        }

    }

    /// <summary>
    /// Single Data Fragment Container for all parsed values on Activity
    /// </summary>
    public class GCCPulseBLEResponseIntensityRecordFragment
    {
        /// <summary>
        /// One 15-minute slot. DayIndex and HourIndex repeat the reply's header bytes in every
        /// slot.
        /// </summary>
        public DateTime date;
        public int ActiveMinutes, DayIndex, HourIndex, Steps;
    }
}
