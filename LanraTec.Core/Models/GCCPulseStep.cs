/*
 * A raw step-count reading with its dates and source identifier, kept in public fields;
 * PedometroModel copies only steps and date.
 */
using System;

namespace LanraTec.Core.Models
{
    public class GCCPulseStep
    {
        public int steps;
        public DateTime date;
        public DateTime DateColected;
        public string identifier;
    }
}
