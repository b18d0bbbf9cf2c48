/*
 * Logs a worker in by CPF and routes them onward. After validation, it looks up the CPF in the
 * worker service. A complete record is stored globally and leads to the intro screen, while an
 * incomplete one goes to sign-up. When no worker exists, any event registration data for the CPF
 * prefills name, email, phone, birth date and gender before sign-up opens. The help command opens
 * a video address that depends on the current OS.
 */
using SyraDor.MVVM.Core.Platforms;
using SyraDor.MVVM.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using LanraTec.Core.Configurations;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;
using LanraTec.Core.Validators;
using System;
using System.Threading.Tasks;

namespace LanraTec.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Bound to the form and starts as an empty model, so validation and both lookups read the
        /// CPF the user typed into it.
        /// </summary>
        TrabalhadorModel _trabalhador = new TrabalhadorModel();
        private readonly IDevicePlatform _devicePlatform;
        private readonly LoginValidator _validator;
        private readonly ITrabalhadorService _trabalhadorService;
        private readonly IUserEventService _userEventService;
        #endregion

        #region Properties
        public TrabalhadorModel Trabalhador
        {
            get
            {
                return _trabalhador;
            }
            set
            {
                SetProperty(ref _trabalhador, value);
            }
        }
        #endregion

        #region Commands
        public IMvxAsyncCommand LoginCommand { get; private set; }
        public IMvxCommand GoToHelpCommand { get; private set; }
        #endregion

        #region Constructors
        public LoginViewModel(IDevicePlatform devicePlatform, ITrabalhadorService trabalhadorService, IUserEventService userEventService)
        {
            _devicePlatform = devicePlatform;
            _trabalhadorService = trabalhadorService;
            _userEventService = userEventService;
            _validator = new LoginValidator();
            LoginCommand = new MvxAsyncCommand(LoginCommandExecute);
            GoToHelpCommand = new MvxCommand(GoToHelpCommandExecute);
        }
        #endregion

        #region Commands Methods

        private async Task LoginCommandExecute()
        {
            // Invalid input shows all validator messages joined by line breaks and returns before
            // the loading indicator appears, so nothing needs hiding.
            var validationResult = _validator.Validate(Trabalhador);

            if (!validationResult.IsValid)
            {
                var errorMessage = string.Join("\n", validationResult.Errors);
                UserDialogs.Alert(errorMessage, "Atenção");
                return;
            }

            UserDialogs.ShowLoading();

            var trabalhador = await _trabalhadorService.GetByCpf(Trabalhador.Cpf);

            if (trabalhador != null)
            {
                // Only a complete record is saved to GlobalConfiguration.Trabalhador, which App
                // checks to skip the login screen. An incomplete record is passed to sign-up
                // without being saved.
                if (trabalhador.IsCompleted)
                {
                    Trabalhador = trabalhador;
                    GlobalConfiguration.Trabalhador = trabalhador;
                    await NavigationService.Navigate<IntroViewModel>();

                    // The loading indicator is hidden only after navigation has been awaited, and
                    // this happens on each of the three paths.
                    UserDialogs.HideLoading();
                }
                else
                {
                    await NavigationService.Navigate<SignUpViewModel, TrabalhadorModel>(trabalhador);

                    UserDialogs.HideLoading();
                }
            }
            else
            {
                // The form's own model, not a fetched one, is filled in and passed to sign-up, so
                // the typed CPF is carried over.
                var userEventDetails = await _userEventService.GetByCpf(Trabalhador.Cpf);
                if (userEventDetails != null)
                {
                    Trabalhador.Nome = userEventDetails.Nome;

                    // Email_1 is preferred; when it is empty, Email_2 is used as it is, even if
                    // empty or null.
                    if (!string.IsNullOrEmpty(userEventDetails.Email_1))
                        Trabalhador.Email = userEventDetails.Email_1;
                    else
                        Trabalhador.Email = userEventDetails.Email_2;

                    // Stays 0 when the phone is empty, has 12 or more than 13 characters, or fails
                    // to parse.
                    long parseCelular = 0;

                    if (!string.IsNullOrEmpty(userEventDetails.Celular))
                    {
                        // A 13-character value drops its first two characters, so 13 - 2 = 11
                        // characters are parsed. Values of up to 11 characters are parsed whole.
                        if (userEventDetails.Celular.Length == 13)
                        {
                            long.TryParse(userEventDetails.Celular.Substring(2, userEventDetails.Celular.Length - 2), out parseCelular);
                        }
                        else if (userEventDetails.Celular.Length <= 11)
                        {
                            long.TryParse(userEventDetails.Celular, out parseCelular);
                        }
                    }

                    Trabalhador.Celular = parseCelular;

                    // An empty or unparsable date leaves nascimentoObtained at DateTime.MinValue,
                    // and that value is then stored.
                    DateTime.TryParse(userEventDetails.Nascimento, out DateTime nascimentoObtained);

                    Trabalhador.Nascimento = nascimentoObtained;

                    // An empty or null Sexo leaves Genero unchanged. M and F map to their labels,
                    // and any other value maps to the not-informed label.
                    if (!string.IsNullOrEmpty(userEventDetails.Sexo))
                    {
                        var generoObtained = string.Empty;

                        if (userEventDetails.Sexo == "M")
                        {
                            generoObtained = "Masculino";
                        }
                        else if (userEventDetails.Sexo == "F")
                        {
                            generoObtained = "Feminino";
                        }
                        else
                        {
                            generoObtained = "Não informado";
                        }

                        Trabalhador.Genero = generoObtained;
                    }
                }

                // Reached whether or not event data was found; without it, the form model goes to
                // sign-up with only what the user entered.
                await NavigationService.Navigate<SignUpViewModel, TrabalhadorModel>(Trabalhador);

                UserDialogs.HideLoading();
            }
        }

        private void GoToHelpCommandExecute()
        {
            var youtubeLink = string.Empty;

            // Each OS gets its own help video address, which is opened through the injected
            // platform service.
            if (GlobalConfiguration.CurrentOS == GlobalConfiguration.OS.iOS)
                youtubeLink = "https://youtu.be/kcadkPgqrWs";
            else
                youtubeLink = "https://youtu.be/1EUgnnN-C5Q";

            _devicePlatform.OpenURL(youtubeLink);
        }
        #endregion
    }
}
