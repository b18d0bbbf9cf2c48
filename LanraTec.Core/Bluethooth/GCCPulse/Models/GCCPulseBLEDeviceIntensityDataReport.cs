using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraTec.Core.Bluethooth.GCCPulse.Models
{
    public class GCCPulseParsedFragment
    {
        public DateTime date;
        public int steps;

    }

    /// <summary>
    /// Walks intensity records backwards one day at a time with 25 hour requests per day,
    /// collecting hourly fragments in stepList. LastKnowUpdatedTime is static, so every report
    /// shares it.
    /// </summary>
    public class GCCPulseBLEDeviceIntensityDataReport : GCCPulseBLEResponse
    {

        public List<GCCPulseParsedFragment> stepList = new List<GCCPulseParsedFragment>();
        public static DateTime? LastKnowUpdatedTime = null;
        public DateTime CurrentDate;

        public int Batery = 0;
        public int NumberOfDaysSummary = 0;
        public int NumberOfIntensityDaysSummary = 0;
        public int CurrentDayRequest = 0;
        public int CurrentHourRequest = 0;
        public int NumberOfRequiredDays = 0;

        public int RequiredDayCount = 0;
        bool HasNextCommand = true;
        public GCCPulseBLEDeviceIntensityDataReport(string ErrorMessage, Exception Exception = null) : base(ErrorMessage, Exception)
        {
        }
        public GCCPulseBLEDeviceIntensityDataReport(byte[] data) : base(data)
        {

        }
        /// <summary>
        /// Starts at the last day index the summary reports, at hour 0.
        /// </summary>
        public GCCPulseBLEDeviceIntensityDataReport(GCCPulseBLEGetSummaryResponse summary)
        {
            if (!summary.Sucess)
            {
                Sucess = false;
                Message = summary.Message;
                CommandResponse = summary.CommandResponse;
                return;
            }
            CurrentDate = DateTime.Now.Date;
            Sucess = true;
            Batery = summary.BatteryStatus;
            NumberOfDaysSummary = summary.NumberofDays;
            NumberOfIntensityDaysSummary = summary.NumberOfIntensityDays;
            CurrentDayRequest = summary.NumberOfIntensityDays;
            CurrentHourRequest = 0;
        }

        /// <summary>
        /// tenta pegar proximo comando.
        /// </summary>
        /// <returns></returns>
        public byte[] GetNextCommand()
        {
            // The device index is zero-based, so CurrentDayRequest counts down from
            // NumberOfIntensityDays to 1.
            return GCCPulseCommandBuilder.GetIntensityOfDayByHour((byte)(CurrentDayRequest - 1), (byte)CurrentHourRequest);
        }

        /// <summary>
        /// Processa resposta, verificar se existem algum comandos restantes.
        /// </summary>
        /// <param name="data"></param>
        public void ParseContent(GCCPulseBLEResponseIntensityRecord data)
        {
            // The first reply must be IntensityDayIndex; anything else ends the loop as a failure.
            if (CurrentDayRequest == NumberOfIntensityDaysSummary && CurrentHourRequest == 0) //primeira request de todos os registros.
            {
                if (data.CommandResponse != GCCPulseDataReceiver.GCCPulseDataFlag.IntensityDayIndex)
                {
                    Sucess = false;
                    CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.UnexpectedResult;
                    this.HasNextCommand = false;
                    return;
                }


                if (LastKnowUpdatedTime != null) //caso exista registro de ultima vez.
                {
                    //enucias o numero necessario de dias ate ser atingido o ultimo registro presente no telefone.
                    NumberOfRequiredDays = GCCPulseBLEResponseIntensityRecord.CurrentIntensityDay.Date.Subtract(LastKnowUpdatedTime.Value.Date).Days;
                    // A gap of zero days still fetches one day. Example: a gap of 3 fetches 3
                    // days; a gap of 0 fetches 1.
                    NumberOfRequiredDays = NumberOfRequiredDays == 0 ? 1 : NumberOfRequiredDays;
                    RequiredDayCount = NumberOfRequiredDays;
                }
                else // caso nao exista, extrai todos os dias disponiveis.
                {
                    NumberOfRequiredDays = NumberOfIntensityDaysSummary;
                    RequiredDayCount = NumberOfRequiredDays;
                }
            }
            else //verificacoes de finalizacao.
            {
                if (NumberOfRequiredDays <= 0) //caso ja esteja concluido.
                {
                    this.CurrentHourRequest = 0;
                    this.HasNextCommand = false;
                    return;
                }
            }



            if (CurrentHourRequest != 0) //decide se deve adicionar na lista ou nao, pois o registro enviadao 0 no total de horas vem de outro dia...
                this.stepList.AddRange(data.Data.Select(c => new GCCPulseParsedFragment() { steps = c.Steps, date = c.date }));//aqui coloca na lista.


            // Hour 24 is a day's last request. After it, the day counter drops and, if days
            // remain, the previous index starts at hour 0. Example: 2 required days take 50
            // requests.
            if (CurrentHourRequest >= 24) //verifca se ja chegou no numero de horas soliticado, tenta abordar dia do registro.
            {

                NumberOfRequiredDays--;


                if (NumberOfRequiredDays <= 0) //caso ja esteja concluido.
                {
                    this.CurrentHourRequest = 0;
                    this.HasNextCommand = false;
                    return;
                }

                this.CurrentDayRequest--;
                this.CurrentHourRequest = 0;
            }
            else
            {
                this.CurrentHourRequest++;
            }
        }

        public bool HasCommand()
        {
            return HasNextCommand;
        }
    }
}
