/*
 * Async contract for adding a MetricaModel, where the task yields a bool.
 */
using LanraTec.Core.Models;
using System.Threading.Tasks;

namespace LanraTec.Core.Interfaces.Services
{
    public interface IMetricaService
    {
        Task<bool> Add(MetricaModel metrica);
    }
}
