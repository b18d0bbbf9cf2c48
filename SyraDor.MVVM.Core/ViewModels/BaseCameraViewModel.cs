/*
 * Declares three empty abstract camera bases over the plain, parameter-taking and
 * parameter-plus-result view-model bases, each adding only a protected constructor.
 */
using MvvmCross.ViewModels;

namespace SyraDor.MVVM.Core.ViewModels
{
    public abstract class BaseCameraViewModel : BaseViewModel
    {
        protected BaseCameraViewModel() { }
    }

    public abstract class BaseCameraViewModel<TParameter> : BaseViewModel<TParameter> where TParameter : class
    {
        protected BaseCameraViewModel() { }
    }

    public abstract class BaseCameraViewModel<TParameter, TResult, TNextView> : BaseViewModel<TParameter, TResult>
        where TParameter : class
    {
        protected BaseCameraViewModel()
        {
        }
    }
}
