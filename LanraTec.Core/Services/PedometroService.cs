/*
 * Posts step readings to the server, either as a batch that returns a batch status reply or one at
 * a time with a success flag. Both paths convert each GCCPulseStep into a PedometroModel and use
 * the BASE_URL inherited from BaseService.
 */
using System.Threading.Tasks;
using Flurl.Http;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;
using System.Collections.Generic;
using System.Linq;
using LanraTec.Core.Models.HttpResponseModels;

namespace LanraTec.Core.Services
{
    public class PedometroService : BaseService, IPedometroService
    {
        #region API

        public async Task<PedometroResponse> SendPedometerdata(List<GCCPulseStep> model)
        {
            try
            {
                using var client = new FlurlClient(BASE_URL);
                // The Select is lazy, so each PedometroModel, with its reads of
                // GlobalConfiguration, is built during serialization inside this try; any failure
                // there or in the call yields null.
                return await client.Request("/pedometros")
                    .PostJsonAsync(model.Select(c => new PedometroModel(c)))
                    .ReceiveJson<PedometroResponse>();
            }
            catch
            {
                return null;
            }
        }

        #endregion

        public async Task<bool> SendPedometerdata(GCCPulseStep model)
        {
            bool response = false;
            try
            {
                using var client = new FlurlClient(BASE_URL);
                // Success comes from the response's IsSuccessStatusCode, so any 2xx status counts;
                // exceptions return false.
                response = (await client.Request("/pedometro/")
                    .PostJsonAsync(new PedometroModel(model))).IsSuccessStatusCode;
            }
            catch
            {
                return false;
            }

            return response;
        }
    }
}
