/*
 * Base activity for MvvmCross views. Each SetContentView override passes the content root view to
 * DinamicColorSet.SetColorRecursively, and OnCreate subscribes the same call to
 * DynamicColorConfiguration.UpdateLayout until OnDestroy removes it. Permission results are
 * forwarded to the Plugin.Permissions implementation, and the toolbar Home button runs the view
 * model's CloseCommand when that command can execute.
 */
using Android.OS;
using MvvmCross.Droid.Support.V7.AppCompat;
using SyraDor.MVVM.Core.ViewModels;
using System;
using Plugin.Permissions;
using SyraDor.MVVM.Core.Configuration;
using Android.Views;
using SyraDor.MVVM.Droid.Helpers;

namespace SyraDor.MVVM.Droid.Activities
{
    public abstract class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel> 
        where TViewModel : class, IBaseViewModel
    {
        /// <summary>
        /// Layout that OnCreate inflates; each subclass must supply it.
        /// </summary>
        protected abstract int LayoutResId { get; }
        /// <summary>
        /// Kept in a field so OnDestroy unsubscribes the very same delegate instance; a fresh
        /// lambda would not match, and the handler would stay attached to the static event.
        /// </summary>
        private Action _updateLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Goes through the SetContentView override below, so colors are applied once here,
            // before any UpdateLayout event fires.
            SetContentView(LayoutResId);

            _updateLayout = () => DinamicColorSet.SetColorRecursively((ViewGroup)FindViewById(Android.Resource.Id.Content).RootView);
            DynamicColorConfiguration.UpdateLayout += _updateLayout;
        }

        public override void SetContentView(int layoutResId)
        {
            base.SetContentView(layoutResId);
            //changes all static colors
            DinamicColorSet.SetColorRecursively((ViewGroup)FindViewById(Android.Resource.Id.Content).RootView);
        }

        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            //changes all static colors
            DinamicColorSet.SetColorRecursively((ViewGroup)FindViewById(Android.Resource.Id.Content).RootView);
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            base.SetContentView(view, @params);
            //changes all static colors
            DinamicColorSet.SetColorRecursively((ViewGroup)FindViewById(Android.Resource.Id.Content).RootView);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // The result goes to the permissions plugin first, then to the base handling.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnDestroy()
        {
            // Without this, the static event would keep a reference to the destroyed activity and
            // keep recoloring its views.
            DynamicColorConfiguration.UpdateLayout -= _updateLayout;
            base.OnDestroy();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // If the view model or CloseCommand is null, or the command cannot execute,
                // control falls through to the base handling.
                if(ViewModel?.CloseCommand?.CanExecute() == true)
                {
                    ViewModel?.CloseCommand?.Execute();
                    return true;
                }
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
