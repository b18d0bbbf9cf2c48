/*
 * Intro screen shown after login when no device is recorded. It offers two paths: continue to
 * pairing a pedometer over Bluetooth, or skip pairing and open the main screen directly.
 */
using SyraDor.MVVM.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using LanraTec.Core.Configurations;
using LanraTec.Core.Models;
using System.Threading.Tasks;

namespace LanraTec.Core.ViewModels
{
    public class IntroViewModel : BaseViewModel
    {
        #region Variables
        private string _introText = "Este aplicativo irá proporcionar uma integração com o pedômetro distribuído pelo Caltavex no 8° Congresso Brasileiro de Inovação da Indústria. \n\nNa próxima tela você irá parear o dispositivo pelo bluetooth, para isso clique no botão na parte frontal do dispositivo e segure por 6 segundos e aguarde ele ser exibido na lista.";
        #endregion

        #region Properties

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
        #endregion

        #region Commands
        public IMvxAsyncCommand GoToNextStepCommand { get; private set; }
        public IMvxAsyncCommand SkipPairDeviceCommand { get; private set; }
        #endregion

        #region Constructors
        public IntroViewModel()
        {
            GoToNextStepCommand = new MvxAsyncCommand(GoToNextStepCommandExecute);
            SkipPairDeviceCommand = new MvxAsyncCommand(SkipPairDeviceCommandExecute);
        }
        #endregion

        #region Commands Methods
        private async Task GoToNextStepCommandExecute()
        {
            // Pairing itself is left to PairDeviceViewModel; nothing is stored here.
            await NavigationService.Navigate<PairDeviceViewModel>();
        }

        /// <summary>
        /// Content to be executed by the Button `SkipPairDeviceCommand`
        /// </summary>
        private async Task SkipPairDeviceCommandExecute()
        {
            // A device with no identifier and false still makes GlobalConfiguration.Device
            // non-null. App will therefore start on the main screen next time instead of returning
            // here.
            GlobalConfiguration.Device = new DeviceModel(null, false);

            await NavigationService.Navigate<MainViewModel>();
        }
        #endregion
    }
}
