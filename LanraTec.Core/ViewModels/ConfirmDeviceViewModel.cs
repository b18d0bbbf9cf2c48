/*
 * Drives the pedometer confirmation screen. It receives a device identifier and tries to connect
 * to the pedometer and change its mode as soon as the view appears, retrying after each failure.
 * The outcome sets IsConnected and IsFailedConnect, which enable the advance and retry commands
 * and swap the instruction text. Advancing stores the device in GlobalConfiguration and opens the
 * main screen, or closes this screen if no identifier was given.
 */
using SyraDor.MVVM.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using LanraTec.Core.Configurations;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;
using System.Threading.Tasks;

namespace LanraTec.Core.ViewModels
{
    public class ConfirmDeviceViewModel : BaseViewModel<string>
    {
        #region Variables
        private string _deviceIdentifier;
        private bool _isFailedConnect;
        private bool _isConnected;
        private string _introText = "Pressione o botão na parte frontal do pedômetro até um dos símbolos acima aparecerem e aguarde...";
        private bool _isLoading;
        #endregion

        #region Properties

        public bool IsFailedConnect
        {
            get
            {
                return _isFailedConnect;
            }
            set
            {
                SetProperty(ref _isFailedConnect, value);
                // The retry command is enabled only while this flag is true, so its enabled state
                // is re-evaluated on each change.
                RetryConnectDeviceCommand?.RaiseCanExecuteChanged();
            }
        }
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                SetProperty(ref _isConnected, value);
                // The advance command is enabled only while IsConnected is true, so it is
                // re-evaluated on each change.
                GoToNextStepCommand?.RaiseCanExecuteChanged();
            }
        }
        public string IntroText
        {
            get
            {
                return _introText;
            }
            set
            {
                SetProperty(ref _introText, value);
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        #endregion

        #region Commands
        public IMvxAsyncCommand RetryConnectDeviceCommand { get; private set; }
        public IMvxAsyncCommand GoToNextStepCommand { get; private set; }
        #endregion

        #region Constructors
        public ConfirmDeviceViewModel()
        {
            RetryConnectDeviceCommand = new MvxAsyncCommand(RetryConnectDeviceCommandExecute, CanRetryConnectDeviceCommand);
            GoToNextStepCommand = new MvxAsyncCommand(GoToNextStepCommandExecute, CanGoToNextStepCommand);
        }
        #endregion

        #region Overriden Methods

        public override void Prepare(string parameter)
        {
            // The identifier is only stored here; it is checked and used when the user advances.
            _deviceIdentifier = parameter;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The connection attempt runs on a thread-pool task and is not awaited, so the view
            // shows at once while IsLoading reports progress.
            Task.Run(ConnectAndChangeModeDevice);
        }

        #endregion

        #region Commands Methods

        /// <summary>
        /// Checks to enable or disable the button `RetryConnectDeviceCommand`
        /// </summary>
        /// <returns><c>true</c>, if button is enabled or <c>false</c> otherwise.</returns>
        private bool CanRetryConnectDeviceCommand()
        {
            return IsFailedConnect;
        }

        /// <summary>
        /// Content to be executed by the Button `RetryConnectDeviceCommand`
        /// </summary>
        private async Task RetryConnectDeviceCommandExecute()
        {
            // Reruns the same connect-and-change-mode routine that starts when the view appears.
            await Task.Factory.StartNew(ConnectAndChangeModeDevice);
        }

        private bool CanGoToNextStepCommand()
        {
            return IsConnected;
        }

        private async Task GoToNextStepCommandExecute()
        {
            // Without an identifier no device can be recorded, so the user is warned and this
            // screen is closed instead of moving on.
            if (!string.IsNullOrEmpty(_deviceIdentifier))
            {
                // Setting GlobalConfiguration.Device is what lets App start on the main screen
                // next time, because App chooses the start screen from it.
                GlobalConfiguration.Device = new DeviceModel(_deviceIdentifier, true);

                await NavigationService.Navigate<MainViewModel>();
            }
            else
            {
                await UserDialogs.AlertAsync("Nenhum dispositivo selecionado.", "Atenção");

                await NavigationService.Close(this);
            }
        }
        #endregion

        #region Custom Methods
        private async Task ConnectAndChangeModeDevice()
        {
            IsLoading = true;

            var connectedDeviceResult = await GlobalConfiguration.GCCPulse.TryConnectAndChangemode(null);

            IsLoading = false;

            // A null result and a result with Sucess false both take the failure path.
            if (connectedDeviceResult?.Sucess ?? false)
            {
                IsFailedConnect = false;
                IsConnected = true;

                IntroText = "Pedômetro pareado!\n\nVerifique se o seu dispositivo possuí o símbolo acima em seu visor e clique em avançar para completar o pareamento com o seu celular\n\nCaso não possua, retorne a tela anterior para selecionar um novo pedômetro";
            }
            else
            {
                IsFailedConnect = true;
                IsConnected = false;

                IntroText = "Pressione o botão na parte frontal do pedômetro até um dos símbolos acima aparecerem e aguarde...";

                // After a failure IsFailedConnect is already true, so the retry command can
                // execute and starts another attempt at once. This repeats after every failed
                // attempt, without waiting for the user, until one succeeds.
                if (RetryConnectDeviceCommand.CanExecute())
                {
                    RetryConnectDeviceCommand.Execute();
                }
            }
        }
        #endregion
    }
}
