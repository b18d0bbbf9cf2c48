using MvvmCross.Commands;

namespace SyraDor.MVVM.Core.ViewModels
{
    public interface IBaseViewModel
    {
        IMvxAsyncCommand CloseCommand { get; }
    }
}
