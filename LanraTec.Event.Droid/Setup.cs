/*
 * Android MvvmCross setup. It tells MvvmCross which assemblies hold views and value converters,
 * and it uses the MIAppCompatViewPresenter. In first-chance initialization it registers dialogs,
 * the device platform and the Bluetooth pedometer implementation, so they exist before any view
 * model resolves them. It then creates the notification channel on Android 8 and later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using SyraDor.MVVM.Core.Converters;
using SyraDor.MVVM.Core.Platforms;
using SyraDor.MVVM.Droid.Activities;
using SyraDor.MVVM.Droid.Platforms;
using SyraDor.MVVM.Droid.Presenter;
using LanraTec.Core;
using LanraTec.Core.Bluethooth.GCCPulse.Interfaces;
using LanraTec.Core.Configurations;
using LanraTec.Event.Droid.Implementations.Bluethooth.GCCPulse;

namespace LanraTec.Event.Droid
{
    public class Setup : MvxAppCompatSetup<App>
    {
        /// <summary>
        /// Appends the libraries' assemblies, so views built on BaseActivity and MvxRecyclerView
        /// can be found.
        /// </summary>
        protected override IEnumerable<Assembly> AndroidViewAssemblies => base.AndroidViewAssemblies.Append(typeof(BaseActivity<>).Assembly).Append(typeof(MvxRecyclerView).Assembly);

        protected override IEnumerable<Assembly> ValueConverterAssemblies => base.ValueConverterAssemblies.Append(typeof(CpfConverter).Assembly).Append(typeof(App).Assembly);

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter gets the same extended list of view assemblies.
            return new MIAppCompatViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();

            GlobalConfiguration.CurrentOS = GlobalConfiguration.OS.Android;

            // The function resolves the top activity each time a dialog opens, so dialogs attach
            // to whichever activity is current.
            UserDialogs.Init(() => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(UserDialogs.Instance);
            Mvx.IoCProvider.RegisterSingleton<IDevicePlatform>(new DevicePlatform());
            Mvx.IoCProvider.RegisterSingleton<IGCCPulseDeviceCommonsInterface>(new GCCPulseCommon());

            // Notification channels exist only from API 26 (O). The channel id comes from
            // GlobalConfiguration.NotificationChannelId.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(GlobalConfiguration.NotificationChannelId, "LanraTec", NotificationImportance.Default);
                var notificationManager = (NotificationManager)Application.Context.GetSystemService(Android.Content.Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }
    }
}
