/*
 * Provides three abstract login view models that differ in how a successful login is handed on: a
 * plain action, an action receiving the navigation parameter, or a function whose result closes
 * the view and goes back to the caller. Each builds LoginCommand in its constructor over
 * LoginCommandExecute. That method validates User with the injected FluentValidation validator,
 * shows a loading indicator and asks the injected login service to authenticate, reporting
 * validation errors, a null result or any exception through the inherited UserDialogs. User starts
 * as a new T, so the bound form always has an instance.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FluentValidation;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace SyraDor.MVVM.Core.ViewModels
{
    public abstract class BaseLoginViewModel<T> : BaseViewModel
        where T : ILoginModel, new()
    {
        /// <summary>
        /// Validator and service come in through the constructor and are never reassigned.
        /// </summary>
        protected readonly AbstractValidator<T> _LoginValidator;
        protected readonly ILoginService<T> _LoginService;

        public BaseLoginViewModel(ILoginService<T> Service, AbstractValidator<T> Validator)
        {
            _LoginService = Service;
            _LoginValidator = Validator;
            LoginCommand = new MvxAsyncCommand(LoginCommandExecute);
        }

        /// <summary>
        /// Set by subclasses; invoked after authentication returns a non-null user, and skipped
        /// when left null.
        /// </summary>
        protected Action AuthorizedAction;
        public IMvxAsyncCommand LoginCommand { get; protected set; }

        private T _user = new T();
        public T User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        /// <summary>
        /// Runs validation before any loading indicator appears, so an invalid form returns early
        /// without having to hide it.
        /// </summary>
        protected virtual async Task LoginCommandExecute()
        {

            try
            {
                var validatorResult = _LoginValidator.Validate(User);

                if (!validatorResult.IsValid)
                {
                    // Each failure becomes one line of the alert; e.g. two failing rules yield a
                    // two-line message.
                    var msgError = string.Join("\n", validatorResult.Errors);
                    UserDialogs.Alert(msgError, "Atenção");
                    return;
                }


                UserDialogs.ShowLoading();
                var user = await _LoginService.Authenticate(User);

                // The service signals failure with null; in that case the indicator is hidden
                // before the not-found alert is shown.
                if (user != null)
                {
                    AuthorizedAction?.Invoke();
                }
                else
                {
                    UserDialogs.HideLoading();
                    UserDialogs.Alert("Usuário não encontrado.");
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation, the service or AuthorizedAction lands here; the
                // indicator is hidden first, then the exception message is shown.
                UserDialogs.HideLoading();
                UserDialogs.Alert(ex.Message ?? "Ocorreu um erro, por favor tente novamente mais tarde.");
            }
        }
    }

    public abstract class BaseLoginViewModel<T, TParameter> : BaseViewModel<TParameter>
        where T : ILoginModel, new()
        where TParameter : class
    {
        protected readonly AbstractValidator<T> _LoginValidator;
        protected readonly ILoginService<T> _LoginService;

        public BaseLoginViewModel(ILoginService<T> Service, AbstractValidator<T> Validator)
        {
            _LoginService = Service;
            _LoginValidator = Validator;
            LoginCommand = new MvxAsyncCommand(LoginCommandExecute);
        }

        protected Action<TParameter> AuthorizedAction;
        /// <summary>
        /// Holds the navigation parameter captured in Prepare, for handing to AuthorizedAction
        /// after login.
        /// </summary>
        protected TParameter Parameter;
        public IMvxAsyncCommand LoginCommand { get; private set; }

        private T _user = new T();
        public T User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        /// <summary>
        /// Calls the parameterless Prepare of the base before storing the parameter that a
        /// successful login will pass on.
        /// </summary>
        public override void Prepare(TParameter parameter)
        {
            base.Prepare();
            Parameter = parameter;
        }

        protected virtual async Task LoginCommandExecute()
        {

            try
            {
                var validatorResult = _LoginValidator.Validate(User);

                if (!validatorResult.IsValid)
                {
                    var msgError = string.Join("\n", validatorResult.Errors);
                    UserDialogs.Alert(msgError, "Atenção");
                    return;
                }

                UserDialogs.ShowLoading();
                var user = await _LoginService.Authenticate(User);

                if (user != null)
                {
                    // Passes Parameter, which stays null if Prepare was never called.
                    AuthorizedAction?.Invoke(Parameter);
                }
                else
                {
                    UserDialogs.HideLoading();
                    UserDialogs.Alert("Usuário não encontrado.");
                }
            }
            catch (Exception ex)
            {
                UserDialogs.HideLoading();
                UserDialogs.Alert(ex.Message ?? "Ocorreu um erro, por favor tente novamente mais tarde.");
            }
        }
    }

    public abstract class BaseLoginViewModel<T, TParameter, TResult, TNextView> : BaseViewModel<TParameter, TResult>
        where T : ILoginModel, new()
        where TParameter : class
        where TNextView : MvxViewModel<TParameter, TResult>
    {
        protected readonly AbstractValidator<T> _LoginValidator;
        protected readonly ILoginService<T> _LoginService;

        public BaseLoginViewModel(ILoginService<T> Service, AbstractValidator<T> Validator)
        {
            _LoginService = Service;
            _LoginValidator = Validator;
            LoginCommand = new MvxAsyncCommand(LoginCommandExecute);
        }

        /// <summary>
        /// Maps the navigation parameter to the result this view returns when it closes after
        /// login.
        /// </summary>
        protected Func<TParameter, TResult> AuthorizedAction;
        protected TParameter Parameter;
        public IMvxAsyncCommand LoginCommand { get; private set; }

        private T _user = new T();
        public T User
        {
            get { return _user; }
            set { SetProperty(ref _user, value); }
        }

        /// <summary>
        /// Stores the parameter that is passed to AuthorizedAction when login succeeds.
        /// </summary>
        public override void Prepare(TParameter parameter)
        {
            base.Prepare();
            Parameter = parameter;
        }

        protected virtual async Task LoginCommandExecute()
        {

            try
            {
                var validatorResult = _LoginValidator.Validate(User);

                if (!validatorResult.IsValid)
                {
                    var msgError = string.Join("\n", validatorResult.Errors);
                    UserDialogs.Alert(msgError, "Atenção");
                    return;
                }

                UserDialogs.ShowLoading();
                var user = await _LoginService.Authenticate(User);

                if (user != null)
                {

                    // AuthorizedAction must be assigned by this point, since it is called
                    // directly; its return value becomes the close result handed back to whoever
                    // navigated here and awaits it.
                    await NavigationService.Close(this , AuthorizedAction.Invoke(Parameter));
                }
                else
                {
                    UserDialogs.HideLoading();
                    UserDialogs.Alert("Usuário não encontrado.");
                }
            }
            catch (Exception ex)
            {
                UserDialogs.HideLoading();
                UserDialogs.Alert(ex.Message ?? "Ocorreu um erro, por favor tente novamente mais tarde.");
            }
        }
    }
}
