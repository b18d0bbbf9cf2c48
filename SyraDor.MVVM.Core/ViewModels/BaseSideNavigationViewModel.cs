/*
 * Provides three abstract side-navigation hosts, differing only in their view-model base, that
 * navigate to an InitialMenu view model and then to a MainView view model once the host's view
 * appears. Each constructor wraps the two navigation methods in async commands so a view can also
 * trigger them later. The methods are virtual so subclasses can change what each one shows.
 * Navigation goes through the lazily resolved NavigationService of the base view model.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace SyraDor.MVVM.Core.ViewModels
{
    public abstract class BaseSideNavigationViewModel<InitialMenu, MainView> : BaseViewModel, IBaseSideNavigationViewModel
        where InitialMenu : BaseViewModel
        where MainView : BaseViewModel
    {
        public BaseSideNavigationViewModel() : base()
        {
            // The commands wrap the virtual methods, so overrides in a subclass also change what
            // the commands do.
            ShowInitialMenuCommand = new MvxAsyncCommand(ShowInitialMenuCommandExecute);
            ShowMainCommand = new MvxAsyncCommand(ShowMainCommandExecute);
        }

        #region Commands

        public IMvxAsyncCommand ShowInitialMenuCommand { get; set; }
        public virtual async Task ShowInitialMenuCommandExecute()
        {
            // Passes no parameter, so InitialMenu is navigated to without data.
            await NavigationService.Navigate<InitialMenu>();
        }

        public IMvxAsyncCommand ShowMainCommand { get; protected set; }
        public virtual async Task ShowMainCommandExecute()
        {
            await NavigationService.Navigate<MainView>();
        }

        #endregion

        /// <summary>
        /// Starts the two navigations without blocking the lifecycle callback; the menu navigation
        /// is awaited before the main one begins, so the menu is presented first. This runs on
        /// every appearance of the view, not only the first.
        /// </summary>
        public override void ViewAppeared()
        {
            // The created task is not stored, so this class does not observe its completion or
            // errors.
            MvxNotifyTask.Create(async () =>
            {
                await ShowInitialMenuCommandExecute();
                await ShowMainCommandExecute();
            });
        }

    }

    public abstract class BaseSideNavigationViewModel<InitialMenu, MainView, TParameter> : BaseViewModel<TParameter>, IBaseSideNavigationViewModel
        where InitialMenu : BaseViewModel
        where MainView : BaseViewModel
    {
        public BaseSideNavigationViewModel() : base()
        {
            ShowInitialMenuCommand = new MvxAsyncCommand(ShowInitialMenuCommandExecute);
            ShowMainCommand = new MvxAsyncCommand(ShowMainCommandExecute);
        }

        #region Commands

        public IMvxAsyncCommand ShowInitialMenuCommand { get; protected set; }
        public virtual async Task ShowInitialMenuCommandExecute()
        {
            await NavigationService.Navigate<InitialMenu>();
        }

        public IMvxAsyncCommand ShowMainCommand { get; protected set; }
        public virtual async Task ShowMainCommandExecute()
        {
            await NavigationService.Navigate<MainView>();
        }

        #endregion

        public override void ViewAppeared()
        {
            // Same order as the parameterless host, menu first and then main view; the parameter
            // this host receives is not passed to either.
            MvxNotifyTask.Create(async () =>
            {
                await ShowInitialMenuCommandExecute();
                await ShowMainCommandExecute();
            });
        }
    }

    public abstract class BaseSideNavigationViewModel<InitialMenu, MainView, TParameter, TResult> : BaseViewModel<TParameter, TResult>, IBaseSideNavigationViewModel
        where InitialMenu : BaseViewModel
        where MainView : BaseViewModel
    {
        public BaseSideNavigationViewModel() : base()
        {
            ShowInitialMenuCommand = new MvxAsyncCommand(ShowInitialMenuCommandExecute);
            ShowMainCommand = new MvxAsyncCommand(ShowMainCommandExecute);
        }

        #region Commands
        public IMvxAsyncCommand ShowInitialMenuCommand { get; protected set; }
        public virtual async Task ShowInitialMenuCommandExecute()
        {
            await NavigationService.Navigate<InitialMenu>();
        }

        public IMvxAsyncCommand ShowMainCommand { get; protected set; }
        public virtual async Task ShowMainCommandExecute()
        {
            await NavigationService.Navigate<MainView>();
        }
        #endregion

        public override void ViewAppeared()
        {
            MvxNotifyTask.Create(async () =>
            {
                await ShowInitialMenuCommandExecute();
                await ShowMainCommandExecute();
            });
        }
    }
}
