/*
 * Preference screen shown inside the settings container's fragment slot. OnCreatePreferences loads
 * the preference XML first, so the later OnCreateView can find each key. OnCreateView then sends
 * clicks on the device-change and logout entries to the view-model commands. It also binds the
 * height and abdominal-size entries to the shared GlobalConfiguration.Trabalhador. When a valid
 * edit arrives, the value is written into that shared object and UpdateTrabalhadorCommand is run.
 */
using System;
using Android.OS;
using Android.Support.V7.Preferences;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Droid.Support.V7.Preference;
using LanraTec.Core.ViewModels;
using LanraTec.Core.Configurations;

namespace LanraTec.Event.Droid.Views
{
    /// <summary>
    /// With addToBackStack false, pressing back does not pop this fragment on its own.
    /// </summary>
    [MvxFragmentPresentation(typeof(SettingsContainerViewModel), Resource.Id.settingsFragment, addToBackStack:false)]

    [Android.Runtime.Register("SettingsFragment")]
    public class SettingsFragment : MvxPreferenceFragmentCompat<SettingViewModel>
    {
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            AddPreferencesFromResource(Resource.Xml.configuration_preferences);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            Activity.SetTheme(Resource.Style.Base_Theme_AppCompat_Settings);

            var changeDevicePreference = FindPreference("sync_device");
            // The handler is an async lambda. CanExecute is checked first, so a command that is
            // disabled or already running is skipped.
            changeDevicePreference.PreferenceClick += async (s, e) =>
            {
                if (ViewModel.ChangeDeviceCommand.CanExecute())
                {
                    await ViewModel.ChangeDeviceCommand.ExecuteAsync();
                }
            };

            var logoutPreference = FindPreference("logout");
            logoutPreference.PreferenceClick += async (s, e) =>
            {
                if (ViewModel.LogoffCommand.CanExecute())
                {
                    await ViewModel.LogoffCommand.ExecuteAsync();
                }
            };

            EditTextPreference heightPreference = (EditTextPreference)FindPreference("height");
            // When Trabalhador is null, the default becomes null and the summary below reads just
            // " cm".
            heightPreference.SetDefaultValue(GlobalConfiguration.Trabalhador?.Altura);
            heightPreference.Summary = GlobalConfiguration.Trabalhador?.Altura.ToString() + " cm";
            heightPreference.PreferenceChange += (s, e) =>
            {
                // Empty or non-numeric input, or a missing Trabalhador, exits before anything
                // changes. For example, "abc" leaves Altura and the summary as they were.
                if (GlobalConfiguration.Trabalhador == null || !int.TryParse(e.NewValue?.ToString(), out var altura))
                    return;

                // An input of "175" sets Altura to 175 and the summary to "175 cm".
                GlobalConfiguration.Trabalhador.Altura = altura;
                heightPreference.Summary = GlobalConfiguration.Trabalhador?.Altura.ToString() + " cm";

                // Execute is called synchronously here, unlike the awaited commands above. The
                // same command serves both measurements.
                if (ViewModel.UpdateTrabalhadorCommand.CanExecute())
                    ViewModel.UpdateTrabalhadorCommand.Execute();
            };

            EditTextPreference abSizePreference = (EditTextPreference)FindPreference("abdominal_size");
            abSizePreference.SetDefaultValue(GlobalConfiguration.Trabalhador?.Circunferencia);
            abSizePreference.Summary = GlobalConfiguration.Trabalhador?.Circunferencia.ToString() + " cm";
            abSizePreference.PreferenceChange += (s, e) =>
            {
                // Same parse-and-guard rule as height. The parsed value goes into Circunferencia.
                if (GlobalConfiguration.Trabalhador == null || !int.TryParse(e.NewValue?.ToString(), out var circunferencia))
                    return;

                GlobalConfiguration.Trabalhador.Circunferencia = circunferencia;
                abSizePreference.Summary = GlobalConfiguration.Trabalhador?.Circunferencia.ToString() + " cm";

                if (ViewModel.UpdateTrabalhadorCommand.CanExecute())
                    ViewModel.UpdateTrabalhadorCommand.Execute();
            };

            return view;
        }
    }
}
