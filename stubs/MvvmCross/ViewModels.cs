// Stand-in for MvvmCross's view model types: property change notification, view models with parameter
// and result, the application and its app start, the observable collection and MvxNotifyTask.
// The base classes add no public properties (view models such as TrabalhadorModel are serialized to JSON).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = null)
        {
            // Handlers run at once on the calling thread and the returned task is already
            // complete, where MvvmCross by default raises the event on the UI thread through its
            // dispatcher.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }
    }

    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void Prepare();
        Task Initialize();
        void ViewAppeared();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelCloseSource
    {
        TaskCompletionSource<object> GetCloseCompletionSource();
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel, IMvxViewModelCloseSource
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public virtual void ViewAppeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
        private TaskCompletionSource<object> _closeCompletionSource;

        TaskCompletionSource<object> IMvxViewModelCloseSource.GetCloseCompletionSource()
            => _closeCompletionSource ?? (_closeCompletionSource = new TaskCompletionSource<object>());
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection() { }
        public MvxObservableCollection(IEnumerable<T> items) : base(items) { }
    }

    public class MvxNotifyTask
    {
        public static MvxNotifyTask Create(Func<Task> asyncAction)
        {
            // The task from asyncAction is dropped, so its completion and any exception are
            // neither kept nor reported, unlike MvvmCross's MvxNotifyTask, which wraps the task
            // and exposes its status and error.
            asyncAction();
            return new MvxNotifyTask();
        }
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public Task StartAsync(object hint = null) => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize() { }
        public virtual void Reset() { }

        protected IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
    }
}
