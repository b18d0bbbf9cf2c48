/*
 * Backs the settings screen for the logged-in worker held in GlobalConfiguration. Logoff and
 * device change ask for confirmation, clear the matching global state, and navigate to login or
 * the intro flow. The height and abdominal-size prompts parse a number, write it onto the worker
 * and reuse the update command, which saves the worker through the service and refreshes the bound
 * property. A help command opens a video link chosen by the current OS.
 */
using System.Threading.Tasks;

using Acr.UserDialogs;

using SyraDor.MVVM.Core.Platforms;
using SyraDor.MVVM.Core.ViewModels;

using MvvmCross.Commands;

using LanraTec.Core.Configurations;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;

namespace LanraTec.Core.ViewModels
{
    public class SettingViewModel : BaseViewModel
    {
        /// <summary>
        /// A pass-through with no backing field, so the view sees changes only when
        /// RaisePropertyChanged is raised for it, as the update command does.
        /// </summary>
        public TrabalhadorModel Trabalhador => GlobalConfiguration.Trabalhador;

        public IMvxAsyncCommand LogoffCommand { get; private set; }
        public IMvxAsyncCommand ChangeDeviceCommand { get; private set; }
        public IMvxAsyncCommand UpdateTrabalhadorCommand { get; private set; }
        public IMvxAsyncCommand UpdateHeightCommand { get; private set; }
        public IMvxAsyncCommand UpdateAbdominalSizeCommand { get; private set; }
        public IMvxCommand GoToHelpCommand { get; private set; }

        private readonly IDevicePlatform _devicePlatform;
        private readonly ITrabalhadorService _trabalhadorService; 

        public SettingViewModel(IDevicePlatform devicePlatform, ITrabalhadorService trabalhadorService)
        {
            _devicePlatform = devicePlatform;
            _trabalhadorService = trabalhadorService;

            LogoffCommand = new MvxAsyncCommand(LogoffCommandExecute);
            ChangeDeviceCommand = new MvxAsyncCommand(ChangeDeviceCommandExecute);
            UpdateTrabalhadorCommand = new MvxAsyncCommand(UpdateTrabalhadorCommandExecute);
            UpdateHeightCommand = new MvxAsyncCommand(UpdateHeightCommandExecute);
            UpdateAbdominalSizeCommand = new MvxAsyncCommand(UpdateAbdominalSizeCommandExecute);
            GoToHelpCommand = new MvxCommand(GoToHelpCommandExecute);
        }

        private async Task LogoffCommandExecute()
        {
            var confirm = await UserDialogs.ConfirmAsync("Deseja realmente fazer o logoff?", "Atenção");

            if (confirm)
            {
                // Clearing the worker, device and data record together means the next login starts
                // without leftover session state.
                GlobalConfiguration.Trabalhador = null;
                GlobalConfiguration.Device = null;
                GlobalConfiguration.DataRecord = null;

                await NavigationService.Navigate<LoginViewModel>();

                return;
            }
        }

        private async Task ChangeDeviceCommandExecute()
        {
            var confirm = await UserDialogs.ConfirmAsync("Deseja realmente alterar o dispositivo?", "Atenção");

            if (confirm)
            {
                // Only the device is cleared; the worker stays logged in while the app goes to the
                // intro flow.
                GlobalConfiguration.Device = null;

                await NavigationService.Navigate<IntroViewModel>();
            }
        }

        private async Task UpdateTrabalhadorCommandExecute()
        {
            UserDialogs.ShowLoading();

            // The worker is sent as held globally, so edits made by the prompts below are what
            // gets saved.
            var result = await _trabalhadorService.AddOrUpdate(GlobalConfiguration.Trabalhador);

            UserDialogs.HideLoading();

            if (result)
            {
                await RaisePropertyChanged(nameof(Trabalhador));
                
                await UserDialogs.AlertAsync("Dados alterados com sucesso!", "Atenção");
            }
            else
            {
                await UserDialogs.AlertAsync("Não foi possível alterar os dados! Por favor, tente novamente.", "Atenção");
            }
        }

        private async Task UpdateHeightCommandExecute()
        {
            var result = await UserDialogs.PromptAsync("Altura (cm)", inputType: InputType.Number);

            if (result.Ok)
            {
                var trabalhador = GlobalConfiguration.Trabalhador;

                // TryParse uses the current culture, so the accepted decimal separator depends on
                // the device locale; non-numeric input ends the command silently without saving.
                if (!double.TryParse(result.Value, out var altura))
                    return;

                trabalhador.Altura = altura;

                GlobalConfiguration.Trabalhador = trabalhador;

                // Running the command rather than calling its method reuses its loading indicator
                // and its success or failure alerts.
                await UpdateTrabalhadorCommand.ExecuteAsync();
            }
        }

        private async Task UpdateAbdominalSizeCommandExecute()
        {
            var result = await UserDialogs.PromptAsync("Circunferência abdominal (cm)", inputType: InputType.Number);

            if (result.Ok)
            {
                var trabalhador = GlobalConfiguration.Trabalhador;

                // Same parse-then-save steps as the height prompt, here for the abdominal
                // circumference.
                if (!double.TryParse(result.Value, out var circunferencia))
                    return;

                trabalhador.Circunferencia = circunferencia;

                GlobalConfiguration.Trabalhador = trabalhador;

                await UpdateTrabalhadorCommand.ExecuteAsync();
            }
        }

        private void GoToHelpCommandExecute()
        {
            var url = string.Empty;

            // Only iOS gets the first link; every other OS value falls through to the second.
            if (GlobalConfiguration.CurrentOS == GlobalConfiguration.OS.iOS)
            {
                url = "https://youtu.be/kcadkPgqrWs";
            }
            else{
                url = "https://youtu.be/1EUgnnN-C5Q";
            }
            
            _devicePlatform.OpenURL(url);
        }
    }
}
