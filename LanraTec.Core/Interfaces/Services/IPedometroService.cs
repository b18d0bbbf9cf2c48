/*
 * Async contract for sending GCCPulseStep data, either as a list answered with a PedometroResponse
 * or as one item answered with a bool.
 */
using LanraTec.Core.Models;
using LanraTec.Core.Models.HttpResponseModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraTec.Core.Interfaces.Services
{
    public interface IPedometroService
    {
        Task<PedometroResponse> SendPedometerdata(List<GCCPulseStep> model);

        Task<bool> SendPedometerdata(GCCPulseStep model);
    }
}
