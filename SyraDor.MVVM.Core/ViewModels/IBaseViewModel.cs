/*
 * An MvvmCross view model that also exposes an async CloseCommand.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace SyraDor.MVVM.Core.ViewModels
{
    public interface IBaseViewModel : IMvxViewModel
    {
        IMvxAsyncCommand CloseCommand { get; }
    }
}
