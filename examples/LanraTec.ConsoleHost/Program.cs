using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using LanraTec.Core;
using LanraTec.Core.Bluethooth.GCCPulse.Interfaces;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SyraDor.MVVM.Core.Platforms;

namespace LanraTec.ConsoleHost
{
    /// <summary>
    /// The start on this machine: does Setup's part (platform services, App, its app start) and the views' part
    /// (ConsolePresenter) over the real App and view models.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            var presenter = new ConsolePresenter();
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(UserDialogs.Instance);
            Mvx.IoCProvider.RegisterSingleton<IDevicePlatform>(new ConsoleDevicePlatform());
            Mvx.IoCProvider.RegisterSingleton<IGCCPulseDeviceCommonsInterface>(new ConsolePedometerCommons());
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);

            new App().Initialize();
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();

            await presenter.Run();
        }
    }
}
