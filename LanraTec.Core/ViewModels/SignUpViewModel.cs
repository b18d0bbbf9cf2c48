/*
 * Completes sign-up for a worker passed in through navigation. The submit command validates the
 * worker with SignUpValidator, parses the separate birth-date text into it when given, stamps
 * creation and change times, and saves through the worker service. On success the worker becomes
 * the global logged-in one and the app moves to the intro flow; any failure shows an alert
 * instead.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using FluentValidation.Results;

using SyraDor.MVVM.Core.ViewModels;

using MvvmCross.Commands;
using MvvmCross.Logging;

using LanraTec.Core.Configurations;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;
using LanraTec.Core.Validators;

namespace LanraTec.Core.ViewModels
{
    public class SignUpViewModel : BaseViewModel<TrabalhadorModel>
    {
        public TrabalhadorModel Trabalhador
        {
            get { return _trabalhador; }
            set { SetProperty(ref _trabalhador, value); }
        }

        /// <summary>
        /// Raw text typed by the user, kept apart from the model and turned into a DateTime only on
        /// submit.
        /// </summary>
        public string BirthDate
        {
            get { return _birthDate; }
            set { SetProperty(ref _birthDate, value); }
        }

        public IMvxAsyncCommand SignUpCommand { get; private set; }

        protected readonly SignUpValidator _validator;
        protected readonly ITrabalhadorService _trabalhadorService;

        private TrabalhadorModel _trabalhador = new TrabalhadorModel();
        private readonly IMvxLog _log;
        private string _birthDate;

        public SignUpViewModel(ITrabalhadorService trabalhadorService, IMvxLog log)
        {
            _trabalhadorService = trabalhadorService;
            _log = log;

            _validator = new SignUpValidator();

            SignUpCommand = new MvxAsyncCommand(SignUpCommandExecute);
        }

        public override void Prepare(TrabalhadorModel parameter)
        {
            // Replaces the empty default, so the model handed over by the previous screen is what
            // gets validated and saved.
            Trabalhador = parameter;
        }

        private async Task SignUpCommandExecute()
        {
            var result = _validator.Validate(Trabalhador);

            if (!result.IsValid)
            {
                // Each failure becomes one line of the alert.
                var errorMessage = string.Join("\n", result.Errors);

                UserDialogs.Alert(errorMessage, "Atenção");

                return;
            }

            UserDialogs.ShowLoading();

            // Validation has already run, so the Nascimento NotEmpty rule checked the date the
            // model held before this text is parsed.
            if (!string.IsNullOrWhiteSpace(BirthDate))
            {
                // Expects eight digits as day, month, year with no separators, e.g. 25031990 gives
                // 25 March 1990, read as local time and converted to UTC.
                if (!DateTime.TryParseExact(BirthDate, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal, out var nascimento))
                {
                    UserDialogs.HideLoading();

                    UserDialogs.Alert("Data de nascimento inválida.", "Atenção");

                    return;
                }

                Trabalhador.Nascimento = nascimento;
            }

            Trabalhador.DataCriacao = DateTime.Now;
            Trabalhador.DataAlteracao = DateTime.Now;

            var response = await _trabalhadorService.AddOrUpdate(Trabalhador);

            if (response)
            {
                GlobalConfiguration.Trabalhador = Trabalhador;

                await NavigationService.Navigate<IntroViewModel>();

                UserDialogs.HideLoading();
            }
            else
            {
                UserDialogs.HideLoading();

                await UserDialogs.AlertAsync("Ocorreu um erro no cadastro, por favor verifique sua conexão com a internet e tente novamente mais tarde.");
            }
        }
    }
}
