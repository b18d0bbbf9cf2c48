/*
 * Extends the base view model with two async navigation commands, each exposed both as a bindable
 * command and as a directly awaitable method.
 */
using System.Threading.Tasks;

using MvvmCross.Commands;

namespace SyraDor.MVVM.Core.ViewModels
{
    public interface IBaseSideNavigationViewModel : IBaseViewModel
    {
        IMvxAsyncCommand ShowInitialMenuCommand { get; }
        IMvxAsyncCommand ShowMainCommand { get; }
        Task ShowInitialMenuCommandExecute();
        Task ShowMainCommandExecute();
    }
}
