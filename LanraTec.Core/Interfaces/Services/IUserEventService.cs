/*
 * Async contract that looks up a UserEventModel by a cpf string.
 */
using LanraTec.Core.Models;
using System.Threading.Tasks;

namespace LanraTec.Core.Interfaces.Services
{
    public interface IUserEventService
    {
        Task<UserEventModel> GetByCpf(string cpf);
    }
}
