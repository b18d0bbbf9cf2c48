/*
 * Reads a worker profile by CPF and saves one, both against the BASE_URL inherited from
 * BaseService, and turns any failure into null or false.
 */
using System;
using System.Threading.Tasks;
using Flurl.Http;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;

namespace LanraTec.Core.Services
{
    public class TrabalhadorService : BaseService, ITrabalhadorService
    {
        #region API

        public async Task<TrabalhadorModel> GetByCpf(string cpf)
        {
            try
            {
                using var client = new FlurlClient(BASE_URL);
                // The CPF is appended to the path as given, and any exception returns null.
                return await client.Request("/trabalhador/" + cpf)
                    .GetJsonAsync<TrabalhadorModel>();
            }
            catch
            {
                return null;
            }
        }

        public async Task<bool> AddOrUpdate(TrabalhadorModel trabalhador)
        {
            try
            {
                using var client = new FlurlClient(BASE_URL);
                // The body lists twelve fields by name, so TrabalhadorId and the display-only
                // members are not sent.
                var response = await client.Request("/trabalhador/")
                    .PostJsonAsync(
                    new
                    {
                        trabalhador.DataCriacao,
                        trabalhador.DataAlteracao,
                        trabalhador.Cpf,
                        trabalhador.Nome,
                        trabalhador.Matricula,
                        trabalhador.Cracha,
                        trabalhador.Email,
                        trabalhador.Celular,
                        trabalhador.Nascimento,
                        trabalhador.Altura,
                        trabalhador.Circunferencia,
                        trabalhador.Genero
                    });

                // Only status 200 counts as success; any other status or any exception yields
                // false.
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
