/*
 * Extends the MvvmCross AppCompat presenter so a view can control the back stack. For each
 * navigation request the base class builds the activity intent; the view type registered for the
 * view model is then checked for an MIPresentationAttribute, including one inherited from a base
 * type, and the chosen action sets the intent flags. A view without the attribute keeps the intent
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Droid.Support.V7.AppCompat;
using Android.Support.V7.App;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using MvvmCross.ViewModels;
using static Android.Support.V7.Widget.Toolbar;
using Android.Support.V4.Widget;
using MvvmCross.Views;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;

namespace SyraDor.MVVM.Droid.Presenter
{
    public class MIAppCompatViewPresenter : MvxAppCompatViewPresenter
    {
        #region Constructors

        public MIAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
        }

        #endregion

        #region Overriden Methods
        protected override Android.Content.Intent CreateIntentForRequest(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            var resultIntent = base.CreateIntentForRequest(request);
            var type = ViewsContainer.GetViewType(request.ViewModelType);
            var attributes = type.GetCustomAttributes(typeof(MIPresentationAttribute), true);

            if (attributes.Length > 0)
            {
                // Only the first attribute found is used.
                if (attributes[0] is MIPresentationAttribute mipa)
                {
                    switch (mipa.Action)
                    {
                        case MIPresentationActionEnum.ClearStack:
                            // SetFlags replaces the flags the base presenter set. ClearStack
                            // starts a new task and clears the old one, so the target activity
                            // becomes the only entry.
                            resultIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);

                            break;
                        case MIPresentationActionEnum.ClearTop:
                            // Brings back an existing instance of the activity and closes the
                            // activities above it.
                            resultIntent.SetFlags(ActivityFlags.ClearTop);

                            break;
                        case MIPresentationActionEnum.Replace:
                            resultIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

                            break;
                    }
                }
            }
            return resultIntent;

        }

        #endregion
    }

    public class MIPresentationAttribute : Attribute
    {
        public MIPresentationActionEnum Action { get; set; }
        /// <summary>
        /// Without an argument the attribute clears the whole stack.
        /// </summary>
        public MIPresentationAttribute(MIPresentationActionEnum action = MIPresentationActionEnum.ClearStack)
        {
            Action = action;
        }
    }
}
