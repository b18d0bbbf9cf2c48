/*
 * Shapes the batch reply that PedometroService reads after it posts a list of step readings.
 */
using System;
using System.Collections.Generic;

namespace LanraTec.Core.Models.HttpResponseModels
{
    /// <summary>
    /// Status of one object in the batch, keyed by that object's id.
    /// </summary>
    public class Dados
    {
        public string objetoId { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// Batch header with its id, type, status, creation and completion times, and how many objects
    /// it holds and has processed.
    /// </summary>
    public class PedometroResponse
    {
        public DateTime dataConclusao { get; set; }
        public DateTime dataCriacao { get; set; }
        public string loteId { get; set; }
        public List<Dados> objetos { get; set; }
        public int qtdObjetosLote { get; set; }
        public int qtdObjetosProcessados { get; set; }
        public string status { get; set; }
        public string tipo { get; set; }
    }
}
