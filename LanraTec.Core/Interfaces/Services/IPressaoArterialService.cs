/*
 * Async contract for adding a PressaoArterialModel, where the task yields a bool.
 */
using LanraTec.Core.Models;
using System.Threading.Tasks;

namespace LanraTec.Core.Interfaces.Services
{
    public interface IPressaoArterialService
    {
        Task<bool> Add(PressaoArterialModel pressaoArterial);
    }
}
