/*
 * Drives the main step screen. Initialize loads the worker's stored fragments and last-send dates
 * from the local blob cache, under keys that end with the worker's CPF, then builds the per-day
 * history. Reading the pedometer and typing a count both follow the same order: merge into
 * GlobalConfiguration.DataRecord, send new data, rebuild the history, then check the two goal
 * achievements. Steps and the records live in GlobalConfiguration, so this view model holds only
 * the derived history and the screen flags.
 */
using Acr.UserDialogs;
using Akavache;
using SyraDor.MVVM.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using LanraTec.Core.Configurations;
using LanraTec.Core.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace LanraTec.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        #region Variables
        private bool _isRunningGetData;
        private bool _deviceConnected;
        private bool _showAchievements;
        /// <summary>
        /// Starts as an empty collection, so the view can bind to it before Initialize has run.
        /// </summary>
        private MvxObservableCollection<StepsModel> _stepsHistory = new MvxObservableCollection<StepsModel>();
        #endregion

        #region Properties
        /// <summary>
        /// Read through from GlobalConfiguration on every access. RefreshSteps raises its change so
        /// the view reads it again.
        /// </summary>
        public StepsModel Steps => GlobalConfiguration.Steps;

        public long StepsGoal => Steps.StepsGoal;

        public MvxObservableCollection<StepsModel> StepsHistory
        {
            get => _stepsHistory;
            set => SetProperty(ref _stepsHistory, value);
        }

        public bool IsRunningGetData
        {
            get => _isRunningGetData;
            set => SetProperty(ref _isRunningGetData, value);
        }

        public bool DeviceConnected
        {
            get => _deviceConnected;
            set => SetProperty(ref _deviceConnected, value);
        }

        public bool ShowAchievements
        {
            get => _showAchievements;
            set => SetProperty(ref _showAchievements, value);
        }

        /// <summary>
        /// Set by the view. CheckAchievements calls it at most once per stored flag, and a null
        /// hook is skipped.
        /// </summary>
        public Action ShowHalfStepsGoalAchievement { get; set; }
        public Action ShowStepsGoalAchievement { get; set; }
        #endregion

        #region Commands
        public IMvxAsyncCommand GetDeviceDataCommand { get; private set; }
        public IMvxAsyncCommand AddStepsManuallyCommand { get; private set; }
        public IMvxAsyncCommand<StepsModel> ShowIntraDayCommand { get; private set; }
        public IMvxAsyncCommand ShowSettingsCommand { get; private set; }
        #endregion

        #region Constructors
        public MainViewModel()
        {
            GetDeviceDataCommand = new MvxAsyncCommand(GetDeviceDataCommandExecute);
            AddStepsManuallyCommand = new MvxAsyncCommand(AddStepsManuallyCommandExecute);
            ShowIntraDayCommand = new MvxAsyncCommand<StepsModel>(ShowIntraDayCommandExecute);
            ShowSettingsCommand = new MvxAsyncCommand(ShowSettingsCommandExecute);

            // Plain assignment, so it replaces any earlier handler on the shared GCCPulse object.
            // GetDeviceDataCommandExecute sets DeviceConnected back to false once the read
            // returns.
            GlobalConfiguration.GCCPulse.OnDeviceConnectedtoSendData = () => DeviceConnected = true;
        }
        #endregion

        #region Overriden Methods
        public override async Task Initialize()
        {
            await base.Initialize();

            var cpf = GlobalConfiguration.Trabalhador.Cpf;
            // The CPF suffix keeps each worker's data apart. When the key is missing, the result
            // is an empty list.
            GlobalConfiguration.DataRecord = await GetStoredValue("DataRecord_" + cpf, new List<GCCPulseStep>());
            // Reads Achievements only for what its getter does; the value is discarded.
            _ = GlobalConfiguration.Achievements;
            // Dates are stored as yyyyMMddHHmmss strings. A missing key gives default(DateTime).
            GlobalConfiguration.LastFragmentSent = ParseStoredDate(await GetStoredValue<string>("LastFragmentSent_" + cpf, null));
            GlobalConfiguration.LastManualFragmentSent = ParseStoredDate(await GetStoredValue<string>("_lastManualFragmentSent_" + cpf, null));
            GlobalConfiguration.LastManualInput = ParseStoredDate(await GetStoredValue<string>("LastManualInput_" + cpf, null));
            GlobalConfiguration.LastInput = ParseStoredDate(await GetStoredValue<string>("LastInput_" + cpf, null));

            RefreshSteps();
        }
        #endregion

        #region Commands Methods
        private async Task GetDeviceDataCommandExecute()
        {
            IsRunningGetData = true;

            // Both busy and connected flags are cleared after the read, whether or not it
            // succeeded.
            var report = await GlobalConfiguration.GCCPulse.TryGetIntensity();

            DeviceConnected = false;
            IsRunningGetData = false;

            if (report.Sucess)
            {
                var records = GlobalConfiguration.DataRecord;
                // Each day in the report is removed first, so reading a day again replaces its
                // fragments instead of adding to them. For example, 3000 steps already stored for
                // the 10th followed by a report of 3500 for the 10th leaves 3500, not 6500.
                var days = report.stepList.Select(c => c.date.Date).Distinct().ToList();
                records.RemoveAll(c => days.Contains(c.date.Date));
                foreach (var fragment in report.stepList)
                {
                    // identifier is null when no device is set.
                    records.Add(new GCCPulseStep { steps = fragment.steps, date = fragment.date, DateColected = DateTime.Now, identifier = GlobalConfiguration.Device?.Identifier });
                }

                GlobalConfiguration.DataRecord = records;
                GlobalConfiguration.LastInput = DateTime.Now;

                await GlobalConfiguration.SendNewData();

                RefreshSteps();
                CheckAchievements();
            }
            else
            {
                // On failure nothing is stored or sent; only the report's message is shown.
                await UserDialogs.AlertAsync(report.Message, "Atenção");
            }
        }

        private async Task AddStepsManuallyCommandExecute()
        {
            var result = await UserDialogs.PromptAsync("Quantos passos o pedômetro mostra hoje?", "Atenção", inputType: InputType.Number);

            // A cancelled prompt, non-numeric text or a value outside the int range leaves
            // everything unchanged.
            if (result.Ok && int.TryParse(result.Value, out var steps))
            {
                GlobalConfiguration.UpdatestepsData(steps, DateTime.Now, true);

                await GlobalConfiguration.SendNewData(true);

                RefreshSteps();
                CheckAchievements();
            }
        }

        private async Task ShowIntraDayCommandExecute(StepsModel day)
        {
            await NavigationService.Navigate<IntraDayViewModel, StepsModel>(day);
        }

        private async Task ShowSettingsCommandExecute()
        {
            await NavigationService.Navigate<SettingViewModel>();
        }
        #endregion

        #region Custom Methods
        private void RefreshSteps()
        {
            // Groups the fragments by calendar day and sums them, newest day first. Fragments of
            // 1200 at 09:00 and 800 at 15:00 on the same day become one entry of 2000. The
            // collection is replaced rather than edited.
            StepsHistory = new MvxObservableCollection<StepsModel>(GlobalConfiguration.DataRecord
                .GroupBy(c => c.date.Date)
                .OrderByDescending(c => c.Key)
                .Select(c => new StepsModel { Steps = c.Sum(s => s.steps), DateObtained = c.Key }));

            RaisePropertyChanged(nameof(Steps));
        }

        private void CheckAchievements()
        {
            var achievements = GlobalConfiguration.Achievements;

            // StepsGoal / 2 is integer division, so a goal of 7001 makes 3500 the half mark. Both
            // achievements can fire in the same call.
            if (!achievements.HalfStepsGoalAchieved && Steps.Steps >= StepsGoal / 2)
            {
                achievements.HalfStepsGoalAchieved = true;
                // Achievements is assigned back after each flag changes.
                GlobalConfiguration.Achievements = achievements;
                ShowAchievements = true;
                ShowHalfStepsGoalAchievement?.Invoke();
            }

            if (!achievements.StepsGoalAchieved && Steps.Steps >= StepsGoal)
            {
                achievements.StepsGoalAchieved = true;
                GlobalConfiguration.Achievements = achievements;
                ShowAchievements = true;
                ShowStepsGoalAchievement?.Invoke();
            }
        }

        /// <summary>
        /// Awaiting the observable from GetObject (through System.Reactive.Linq) yields its value
        /// or rethrows its error. Only KeyNotFoundException becomes the default; other errors
        /// propagate.
        /// </summary>
        private static async Task<T> GetStoredValue<T>(string key, T defaultValue)
        {
            try
            {
                return await BlobCache.LocalMachine.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                return defaultValue;
            }
        }

        private static DateTime ParseStoredDate(string value)
        {
            // A stored string in any other format makes ParseExact throw a FormatException.
            return value == null ? default : DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
