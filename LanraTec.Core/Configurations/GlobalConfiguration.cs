/*
 * Keeps app-wide state in static properties: the step record, device, worker, achievements and
 * send timestamps. Each is cached in a static field and either loaded lazily or saved when set.
 * Device, worker and achievements go through KeystoreHelper, while the record, the HasData flag
 * and the timestamps go to Akavache's BlobCache.LocalMachine under keys ending in the worker's
 * Cpf. UpdatestepsData appends a step delta and re-saves the record, which also clears the cached
 * Steps total. SendNewData uploads entries newer than the last send and moves the send stamp
 * forward when the service returns a response.
 */
using Akavache;
using MvvmCross;
using Plugin.SecureStorage;
using LanraTec.Core.Bluethooth.GCCPulse;
using LanraTec.Core.Configurations.Enumerations;
using LanraTec.Core.Helpers;
using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraTec.Core.Configurations
{
    public static class GlobalConfiguration
    {
        private static bool _HasData;
        private static List<GCCPulseStep> _dataRecord;
        private static GCCPulse _gccPulse;
        private static StepsModel _steps;
        private static DeviceModel _device;
        private static AchievementsModel _achievements;
        private static DateTime _lastFragmentSent;
        private static DateTime _lastManualFragmentSent;
        private static string _notificationChannelId = "LanraTec";
        private static DateTime _LastManualInput;
        private static DateTime _LastInput;
        public static string NotificationChannelId { get => _notificationChannelId; }

        /// <summary>
        /// The setter writes to the cache under a fixed key, not one per worker, and the getter
        /// returns only the in-memory field.
        /// </summary>
        public static bool HasData
        {
            get { return _HasData; }
            set
            {
                _HasData = value;
                BlobCache.LocalMachine.InsertObject<bool>("_HasData", _HasData);
            }
        }

        /// <summary>
        /// The getter creates an empty list when the field is null but does not save it. The setter
        /// saves only a non-null list, under a key built from Trabalhador.Cpf, so a worker must be
        /// set first. It then clears Steps so the next read recomputes today's total.
        /// </summary>
        public static List<GCCPulseStep> DataRecord
        {
            get
            {
                if (_dataRecord == null)
                    _dataRecord = new List<GCCPulseStep>();

                return _dataRecord;
            }
            set
            {
                _dataRecord = value;
                if(value != null)BlobCache.LocalMachine.InsertObject<List<GCCPulseStep>>("DataRecord_"+ Trabalhador.Cpf, _dataRecord);
                Steps = null;

            }
        }

        /// <summary>
        /// Built once, on first access, with the device identifier current at that moment; a later
        /// change to Device does not rebuild it.
        /// </summary>
        public static GCCPulse GCCPulse
        {
            get
            {
                if (_gccPulse == null)
                    _gccPulse = new GCCPulse(Device?.Identifier);

                return _gccPulse;
            }
        }

        /// <summary>
        /// Sums today's entries and caches the result until Steps is set to null, which the
        /// DataRecord setter does. For example, entries of 100 and 250 dated today give Steps 350,
        /// and DateObtained is the newest DateColected. With no entries for today, it gives 0
        /// steps, an empty identifier and the later of LastInput and LastManualInput.
        /// </summary>
        public static StepsModel Steps
        {
            get
            {
                if (_steps == null)
                {
                    var data = DataRecord.Where(c => c.date.Date == DateTime.Now.Date);

                    if (data.Count() > 0)
                    {
                        _steps = new StepsModel()
                        {
                            Steps = data.Select(c => c.steps).Aggregate((a, b) => a + b),
                            DateObtained = data.OrderByDescending(c => c.DateColected).FirstOrDefault().DateColected,
                            Identifier = Device?.Identifier

                        };
                    }
                    else
                    {
                        _steps = new StepsModel()
                        {
                            Steps = 0,
                            DateObtained = LastInput > LastManualInput ? LastInput : LastManualInput,
                            Identifier = ""

                        };
                    }
                }
                return _steps;
            }
            set
            {
                _steps = value;
            }
        }

        public enum OS
        {
            Android = 1,
            iOS = 2
        }

        public static OS CurrentOS { get; set; }

        /// <summary>
        /// Read from the keystore on first access. Setting null deletes the stored entry; any other
        /// value overwrites it.
        /// </summary>
        public static DeviceModel Device { get
            {
                if (_device == null)
                {
                    _device = KeystoreHelper.GetValue<DeviceModel>(KeyStoreEnum.Device);
                }
                return _device;
            }
            set
            {
                _device = value;
                if (_device == null)
                    KeystoreHelper.Delete(KeyStoreEnum.Device);
                else
                    KeystoreHelper.Create<DeviceModel>(KeyStoreEnum.Device, _device);
            }
        }

        /// <summary>
        /// If the record has entries dated today, the stored flags are loaded, and defaults are
        /// created and stored when none exist. Otherwise the stored flags are overwritten with
        /// false, so a day with no entries resets both goals. Once loaded, the value stays cached
        /// even across midnight.
        /// </summary>
        public static AchievementsModel Achievements
        {
            get
            {
                if (_achievements == null)
                {
                    if (DataRecord.Any(c => c.date.Date == DateTime.Now.Date))
                    {
                        _achievements = KeystoreHelper.GetValue<AchievementsModel>(KeyStoreEnum.Achievements);
                        if (_achievements == null)
                        {
                            _achievements = new AchievementsModel()
                            {
                                HalfStepsGoalAchieved = false,
                                StepsGoalAchieved = false
                            };
                            KeystoreHelper.Create(KeyStoreEnum.Achievements, _achievements);
                        }
                    }
                    else
                    {

                        _achievements = new AchievementsModel()
                        {
                            HalfStepsGoalAchieved = false,
                            StepsGoalAchieved = false
                        };
                        KeystoreHelper.Create(KeyStoreEnum.Achievements, _achievements);
                    }

                }
                return _achievements;
            }
            set {
                _achievements = value;
                if (_achievements == null)
                    KeystoreHelper.Delete(KeyStoreEnum.Achievements);
                else
                    KeystoreHelper.Create(KeyStoreEnum.Achievements, _achievements);
            }
        }

        /// <summary>
        /// Each of these timestamps is kept in memory and saved as a "yyyyMMddHHmmss" string under
        /// a key ending in the worker's Cpf; the getters never read the cache back.
        /// </summary>
        public static DateTime LastFragmentSent
        {
            get { return _lastFragmentSent; }
            set {
                _lastFragmentSent = value;
                BlobCache.LocalMachine.InsertObject<string>("LastFragmentSent_" + Trabalhador.Cpf, _lastFragmentSent.ToString("yyyyMMddHHmmss"));
            }
        }

        public static DateTime LastManualFragmentSent
        {
            get { return _lastManualFragmentSent; }
            set {
                _lastManualFragmentSent = value;
                BlobCache.LocalMachine.InsertObject<string>("_lastManualFragmentSent_" + Trabalhador.Cpf, _lastManualFragmentSent.ToString("yyyyMMddHHmmss"));
            }
        }

        public static DateTime LastManualInput
        {
            get { return _LastManualInput; }
            set {
                _LastManualInput = value;
                BlobCache.LocalMachine.InsertObject<string>("LastManualInput_" + Trabalhador.Cpf, _LastManualInput.ToString("yyyyMMddHHmmss"));
            }
        }
        public static DateTime LastInput
        {
            get { return _LastInput; }
            set
            {
                _LastInput = value;
                BlobCache.LocalMachine.InsertObject<string>("LastInput_" + Trabalhador.Cpf, _LastInput.ToString("yyyyMMddHHmmss"));
            }
        }

        private static TrabalhadorModel _trabalhador;
        /// <summary>
        /// Loaded from the keystore on first access. Other properties build their cache keys from
        /// its Cpf, so those setters need a worker to be present.
        /// </summary>
        public static TrabalhadorModel Trabalhador
        {
            get
            {
                if (_trabalhador == null)
                    _trabalhador = KeystoreHelper.GetValue<TrabalhadorModel>(KeyStoreEnum.Trabalhador);
                return _trabalhador;
            }
            set
            {
                _trabalhador = value;
                if (_trabalhador == null)
                    KeystoreHelper.Delete(KeyStoreEnum.Trabalhador);
                else
                    KeystoreHelper.Create(KeyStoreEnum.Trabalhador, _trabalhador);

            }
        }
        public static bool WasOpenedByNotification { get; set; } = false;

        /// <summary>
        /// The steps argument is treated as the new running total for the day, and only the
        /// difference from the current Steps is recorded. For example, if Steps is 350 and steps is
        /// 500, the entry gets 150. Steps is read before the Add so the new entry is not counted.
        /// Assigning DataRecord to itself saves the list and clears the cached total. The two
        /// branches differ only in which timestamp they update.
        /// </summary>
        public static void UpdatestepsData(int steps, DateTime date, bool IsManual = false)
        {
            if (IsManual)
            {
                var currentSteps = Steps.Steps;
                DataRecord.Add(new GCCPulseStep { steps = steps - (int)currentSteps, date = date, DateColected = DateTime.Now, identifier = Device?.Identifier });
                DataRecord = DataRecord;
                LastManualInput = date;
            }
            else
            {
                var currentSteps = Steps.Steps;
                DataRecord.Add(new GCCPulseStep { steps = steps - (int)currentSteps, date = date, DateColected = DateTime.Now, identifier = Device?.Identifier });
                DataRecord = DataRecord;
                LastInput = date;
            }
        }

        /// <summary>
        /// Returns true when the service gives a non-null response and false otherwise. It stores
        /// the opposite in HasData, so HasData stays true while unsent data remains.
        /// </summary>
        public static async Task<bool> SendNewData(bool IsManualInput = false)
        {
            List<GCCPulseStep> data2send = new List<GCCPulseStep>();
            if (IsManualInput)
            {
                // A manual send starts from the later of the two send stamps, so entries already
                // covered by an automatic send are not sent again. Both selections take dates from
                // that stamp up to the current time.
                var lastsend = LastManualFragmentSent > LastFragmentSent ? LastManualFragmentSent : LastFragmentSent;
                data2send = DataRecord.Where(c => c.date >= lastsend && c.date < DateTime.Now).ToList();
            }
            else
                data2send = DataRecord.Where(c => c.date >= LastFragmentSent && c.date < DateTime.Now).ToList();
            // The service is resolved from the MvvmCross IoC container at call time, so it must
            // already be registered.
            var response = await Mvx.IoCProvider.Resolve<IPedometroService>().SendPedometerdata(data2send);
            if (response != null)
            {
                if (IsManualInput)
                {
                    // The stamp moves to the newest date in the batch. If the batch was empty, it
                    // keeps its current value.
                    LastManualFragmentSent = data2send.OrderByDescending(c => c.date).FirstOrDefault()?.date ?? LastManualFragmentSent;
                }
                else
                {
                    LastFragmentSent = data2send.OrderByDescending(c => c.date).FirstOrDefault()?.date ?? LastFragmentSent;
                }
            }

            // A null response counts as failure, so HasData stays true and the next call selects
            // from the same starting stamp.
            HasData = response == null;
            return !HasData;
        }

    }
}
