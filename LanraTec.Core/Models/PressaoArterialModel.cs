/*
 * One blood-pressure reading for a CPF: its time, systolic and diastolic pressure, heart rate and
 * the measuring device's MAC address, as posted by PressaoArterialService.
 */
using System;
using LanraTec.Core.Configurations;

namespace LanraTec.Core.Models
{
    public class PressaoArterialModel
    {
        public string Cpf { get; set; }
        public DateTime Data { get; set; }
        public double FrequenciaCardiaca { get; set; }
        public string Mac { get; set; }
        public double PressaoDiastolica { get; set; }
        public double PressaoSistolica { get; set; }
    }
}
