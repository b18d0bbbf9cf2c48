/*
 * Authenticates a credential object and asynchronously returns a result of the same type.
 */
using System.Threading.Tasks;

namespace SyraDor.MVVM.Core.ViewModels
{
    public interface ILoginService<T>
    {
        Task<T> Authenticate(T user);
    }
}
