/*
 * Sends a blood-pressure reading to the server and reports whether it was accepted.
 */
using System;
using System.Threading.Tasks;
using Flurl.Http;
using LanraTec.Core.Configurations;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;

namespace LanraTec.Core.Services
{
    public class PressaoArterialService : BaseService, IPressaoArterialService
    {
        #region API

        public async Task<bool> Add(PressaoArterialModel pressaoArterial)
        {
            try
            {
                using var client = new FlurlClient(BASE_URL);
                // The anonymous object copies the six readings by name, so the JSON body has
                // exactly these members whatever else is added to PressaoArterialModel.
                var response = await client.Request("/pressao-arterial/")
                    .PostJsonAsync(
                    new
                    {
                        pressaoArterial.Cpf,
                        pressaoArterial.Data,
                        pressaoArterial.FrequenciaCardiaca,
                        pressaoArterial.Mac,
                        pressaoArterial.PressaoDiastolica,
                        pressaoArterial.PressaoSistolica
                    });

                // Only status 200 counts as success; any other status, including other 2xx codes,
                // returns false, and so does any exception, including one from a null argument.
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
