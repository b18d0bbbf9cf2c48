/*
 * Unit-of-work contract: pending changes are either discarded or saved, synchronously or
 * asynchronously with cancellation, and saving returns an int.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SyraDor.Core.Interfaces
{
    public interface IBaseDbContext
    {
        void DiscardChanges();
        int SaveChanges();
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
