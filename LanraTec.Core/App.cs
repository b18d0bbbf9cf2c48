/*
 * Sets up the app at launch and picks its first screen from the saved worker and device state. A
 * worker plus a device opens the main screen, a worker without a device opens the intro, and no
 * worker opens login. Initialize also registers services and starts the cache, while Reset repeats
 * only the screen choice.
 */
using Akavache;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using LanraTec.Core.Configurations;
using LanraTec.Core.ViewModels;
using System;

namespace LanraTec.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            try
            {
                // Each creatable type whose name ends in Service is registered under its
                // interfaces as a lazy singleton. This is how view models such as the login screen
                // receive those services through their constructors.
                CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

                Akavache.Registrations.Start("LanraTecEventos");

                // Dates read back from the cache are forced to local time.
                BlobCache.ForcedDateTimeKind = DateTimeKind.Local;

                if (GlobalConfiguration.Trabalhador != null)
                {
                    if (GlobalConfiguration.Device != null)
                    {
                        RegisterAppStart<MainViewModel>();
                    }
                    else
                    {
                        RegisterAppStart<IntroViewModel>();
                    }
                }
                else
                {
                    RegisterAppStart<LoginViewModel>();
                }
            }
            catch (Exception)
            {
                // Any failure during setup, or while reading the stored worker or device, falls
                // back to the login screen.
                RegisterAppStart<LoginViewModel>();
            }
        }

        public override void Reset()
        {
            try
            {
                if (GlobalConfiguration.Trabalhador != null)
                {
                    if (GlobalConfiguration.Device != null)
                    {
                        RegisterAppStart<MainViewModel>();
                    }
                    else
                    {
                        RegisterAppStart<IntroViewModel>();
                    }
                }
                else
                {
                    RegisterAppStart<LoginViewModel>();
                }
            }
            catch (Exception)
            {
                RegisterAppStart<LoginViewModel>();
            }
        }
    }
}
