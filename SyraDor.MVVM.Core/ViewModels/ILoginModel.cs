/*
 * A credential pair of user name and password as settable strings.
 */
namespace SyraDor.MVVM.Core.ViewModels
{
    public interface ILoginModel
    {
        string Password { get; set; }
        string UserName { get; set; }
    }
}
