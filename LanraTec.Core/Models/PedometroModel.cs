/*
 * Builds the step record sent to the server from a GCCPulseStep. It fills the worker's CPF and the
 * device identifier from GlobalConfiguration and derives a repeatable origin id from the reading's
 * date and CPF.
 */
using LanraTec.Core.Configurations;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LanraTec.Core.Models
{
    public class PedometroModel
    {
        public string cpf;
        public DateTime data;
        public string idPedometro;
        public int passos;
        public Guid pedometroId;
        public Guid originId;


        public PedometroModel()
        {
        }


        /// <summary>
        /// GlobalConfiguration.Trabalhador and GlobalConfiguration.Device must both be set before
        /// this runs; pedometroId is left empty.
        /// </summary>
        public PedometroModel(GCCPulseStep step)
        {
            cpf = GlobalConfiguration.Trabalhador.Cpf;
            data = step.date;
            passos = step.steps;
            idPedometro = GlobalConfiguration.Device.Identifier;
            originId = hashFromDateTime(data, cpf);
        }


        /// <summary>
        /// Hashes the date's ticks (8 bytes) and the CPF (length-prefixed UTF-8) with SHA-256 and
        /// keeps the first 16 bytes as a Guid, so the same date and CPF always give the same id; a
        /// null CPF makes BinaryWriter throw.
        /// </summary>
        public Guid hashFromDateTime(DateTime date, string cpf)
        {
            byte[] hash;
            using (var ms = new MemoryStream())
            {
                // Passing leaveOpen true keeps the stream usable after the writer is disposed, and
                // disposing the writer flushes the bytes into the stream.
                using (var bw = new BinaryWriter(ms, Encoding.UTF8, true))
                {
                    bw.Write(date.Ticks);
                    bw.Write(cpf);
                }
                // The stream must be rewound here; otherwise the hash would read from the end and
                // cover no bytes.
                ms.Position = 0;
                using (var sha256 = SHA256.Create())
                {
                    hash = sha256.ComputeHash(ms);
                }

                return new Guid(hash.Take(16).ToArray());
            }
        }

    }
}
