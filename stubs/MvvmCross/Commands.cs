// Stand-in for MvvmCross's commands: synchronous and asynchronous, with and without a parameter.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Handlers run at once on the calling thread, where MvvmCross by default raises
        /// CanExecuteChanged on the UI thread through its main thread dispatcher.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute?.Invoke() ?? true;
        public bool CanExecute(object parameter) => CanExecute();
        public void Execute() { if (CanExecute()) _execute(); }
        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;
        public bool CanExecute(object parameter) => CanExecute((T)parameter);
        public void Execute(T parameter) { if (CanExecute(parameter)) _execute(parameter); }
        public void Execute(object parameter) => Execute((T)parameter);
    }

    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute() => _canExecute?.Invoke() ?? true;
        public bool CanExecute(object parameter) => CanExecute();
        /// <summary>
        /// No running state is kept, so CanExecute stays true during a run and a second call starts
        /// a second run, whereas MvvmCross's MvxAsyncCommand by default refuses concurrent runs and
        /// supports cancellation; the parameter is ignored.
        /// </summary>
        public Task ExecuteAsync(object parameter = null) => CanExecute() ? _execute() : Task.CompletedTask;
        public void Execute() => _ = ExecuteAsync();
        public void Execute(object parameter) => _ = ExecuteAsync(parameter);
    }

    public class MvxAsyncCommand<T> : MvxCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;
        public bool CanExecute(object parameter) => CanExecute((T)parameter);
        public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? _execute(parameter) : Task.CompletedTask;
        public void Execute(T parameter) => _ = ExecuteAsync(parameter);
        public void Execute(object parameter) => _ = ExecuteAsync((T)parameter);
    }
}
