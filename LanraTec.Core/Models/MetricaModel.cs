/*
 * Holds one body-composition measurement for a CPF: its timestamps, the scale it came from, weight
 * and the readings every scale shares. According to the region labels, two further groups of
 * fields each belong to only one of two scale models.
 */
using System;

namespace LanraTec.Core.Models
{
    public class MetricaModel
    {
        public DateTime DataCriacao { get; set; }
        public DateTime DataAlteracao { get; set; }
        public string Metricaid { get; set; }
        public string Cpf { get; set; }
        public DateTime DataMetrica { get; set; }
        /// <summary>
        /// Names the scale that took the reading, which decides which of the model-specific groups
        /// below applies.
        /// </summary>
        public string Balanca { get; set; } // Filizola ou Trusted
        public double Peso { get; set; }
        public double TaxaMusculo { get; set; }
        public double TeorAgua { get; set; }
        public double MassaOssea { get; set; }
        public double TaxaMetabolicaBasal { get; set; }



        #region EXCLUSIVA FILIZOLA BH-SP 200C        
        public double PorcentagemProteina { get; set; }
        public double IdadeCorporea { get; set; }
        public double IndiceGorduraVisceral { get; set; }
        public double TaxaGorduraSubcutanea { get; set; }
        #endregion

        #region EXCLUSIVA TRUSTED SPORTS G-100
        public double GorduraCorporal { get; set; }
        public double IndiceMassaCorporal { get; set; }
        public double TaxaGorduraCorporal { get; set; }
        #endregion

    }
}
