/*
 * Provides three abstract view-model bases, one for each MvvmCross MvxViewModel shape (no
 * parameter, parameter, parameter plus result), with identical helper members. Each lazily
 * resolves the dialog service and the navigation service from the MvvmCross IoC container on first
 * use. Each also offers a CloseCommand that closes the view model through that navigation service.
 * The helpers are marked JsonIgnore so Newtonsoft.Json serialization of a view model skips them.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace SyraDor.MVVM.Core.ViewModels
{
    public abstract class BaseViewModel : MvxViewModel, IBaseViewModel
    {
        private IUserDialogs _userDialogs;
        [JsonIgnore]
        protected IUserDialogs UserDialogs
        {
            get
            {
                // If IUserDialogs is not registered, the getter returns null and tries again on
                // the next access; once resolved, the instance is cached for the life of the view
                // model.
                if (_userDialogs is null)
                {
                    if (Mvx.IoCProvider.CanResolve<IUserDialogs>())
                        _userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                }
                return _userDialogs;
            }
        }

        /// <summary>
        /// Resolved the same way; virtual so a subclass can supply its own navigation service
        /// instead of the container's.
        /// </summary>
        private IMvxNavigationService _navigationService;
        [JsonIgnore]
        public virtual IMvxNavigationService NavigationService
        {
            get
            {
                if (_navigationService is null)
                {
                    if (Mvx.IoCProvider.CanResolve<IMvxNavigationService>())
                        _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                }
                return _navigationService;
            }
        }

        /// <summary>
        /// A new command is built on every read, and the navigation service is looked up only when
        /// the command executes.
        /// </summary>
        [JsonIgnore]
        public virtual IMvxAsyncCommand CloseCommand => new MvxAsyncCommand(() => NavigationService.Close(this));
    }

    public abstract class BaseViewModel<TParameter> : MvxViewModel<TParameter>, IBaseViewModel
    {
        private IUserDialogs _userDialogs;
        [JsonIgnore]
        protected IUserDialogs UserDialogs
        {
            get
            {
                if (_userDialogs is null)
                {
                    if (Mvx.IoCProvider.CanResolve<IUserDialogs>())
                        _userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                }
                return _userDialogs;
            }
        }

        private IMvxNavigationService _navigationService;
        [JsonIgnore]
        public virtual IMvxNavigationService NavigationService
        {
            get
            {
                if (_navigationService is null)
                {
                    if (Mvx.IoCProvider.CanResolve<IMvxNavigationService>())
                        _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                }
                return _navigationService;
            }
        }

        [JsonIgnore]
        public virtual IMvxAsyncCommand CloseCommand => new MvxAsyncCommand(() => NavigationService.Close(this));
    }

    public abstract class BaseViewModel<TParameter, TResult> : MvxViewModel<TParameter, TResult>, IBaseViewModel
    {
        private IUserDialogs _userDialogs;
        [JsonIgnore]
        protected IUserDialogs UserDialogs
        {
            get
            {
                if (_userDialogs is null)
                {
                    if (Mvx.IoCProvider.CanResolve<IUserDialogs>())
                        _userDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                }
                return _userDialogs;
            }
        }

        private IMvxNavigationService _navigationService;
        [JsonIgnore]
        public virtual IMvxNavigationService NavigationService
        {
            get
            {
                if (_navigationService is null)
                {
                    if (Mvx.IoCProvider.CanResolve<IMvxNavigationService>())
                        _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                }
                return _navigationService;
            }
        }

        /// <summary>
        /// Uses the result-less Close overload; subclasses that return a TResult call Close with a
        /// value, as the login and dialog view models do.
        /// </summary>
        [JsonIgnore]
        public virtual IMvxAsyncCommand CloseCommand => new MvxAsyncCommand(() => NavigationService.Close(this));
    }


}
