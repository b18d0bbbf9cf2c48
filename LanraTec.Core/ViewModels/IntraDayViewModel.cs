/*
 * Shows one day's step counts, split into time fragments, for the StepsModel passed in.
 * StepsDataSet takes that day's entries from GlobalConfiguration.DataRecord and sorts them by
 * time. When there are none, it falls back to a full day of zero-step quarter-hour slots.
 */
using SyraDor.MVVM.Core.ViewModels;
using LanraTec.Core.Configurations;
using LanraTec.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraTec.Core.ViewModels
{
    public class IntraDayViewModel : BaseViewModel<StepsModel>
    {
        #region Properties
        private StepsModel _model;
        public StepsModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                SetProperty(ref _model, value);
            }
        }

        public string LongDate
        {
            get
            {
                // Prepare must set Model, and its DateObtained must have a value, before this is
                // read; Value on a null date throws.
                return Model.DateObtained.Value.ToLongDateString();
            }
        }

        /// <summary>
        /// Recomputed on each read, so it reflects the current DataRecord but reruns the query
        /// every time.
        /// </summary>
        public List<StepsModel> StepsDataSet
        {
            get
            {
                // An entry matches when its date falls on the same calendar day as the model,
                // ignoring time of day. The null-conditional chain yields null when DataRecord is
                // null.
                var fragments = GlobalConfiguration.DataRecord?.Where(c => c.date.Date == Model.DateObtained.Value.Date)?.Select(c => new StepsModel
                {
                    DateObtained = c.DateColected,
                    DateFragment = c.date,
                    Steps = c.steps
                })?.OrderBy(c => c.DateFragment)?.ToList();

                if (fragments == null || fragments.Count == 0)
                {
                    var zeroFragments = new List<StepsModel>();

                    // 96 slots of 15 minutes cover 24 hours: i = 0 gives 00:00 and i = 95 gives
                    // 23:45 of the model's day.
                    for (int i = 0; i < 96; i++)
                    {
                        zeroFragments.Add(new StepsModel { Steps = 0, DateFragment = Model.DateObtained.Value.Date.AddMinutes(i * 15) });
                    }

                    return zeroFragments;
                }
                else
                {
                    return fragments;
                }
            }
        }
        #endregion
        #region Constructors
        public IntraDayViewModel()
        {
        }
        #endregion

        #region Overriden Methods

        public override void Prepare(StepsModel parameter)
        {
            Model = parameter;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }

        #endregion
    }
}
