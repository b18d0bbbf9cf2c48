/*
 * Async contract to fetch a TrabalhadorModel by a cpf string, and to add or update one with a bool
 * result.
 */
using LanraTec.Core.Models;
using System.Threading.Tasks;

namespace LanraTec.Core.Interfaces.Services
{
    public interface ITrabalhadorService
    {
        Task<TrabalhadorModel> GetByCpf(string cpf);

        Task<bool> AddOrUpdate(TrabalhadorModel trabalhador);
    }
}
