/*
 * Android screen for ConfirmDeviceViewModel, locked to portrait. It inflates screen_confirm_device
 * and uses its toolbar as the action bar, with an up arrow and a blank title.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;

using SyraDor.MVVM.Droid.Activities;

using LanraTec.Core.ViewModels;

namespace LanraTec.Event.Droid.Views
{
    [Activity(
        Label = "LanraTec.Event.Droid",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConfirmDeviceActivity : BaseActivity<ConfirmDeviceViewModel>
    {
        protected override int LayoutResId
        {
            get
            {
                return Resource.Layout.screen_confirm_device;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = " ";
            // SupportActionBar is read only after SetSupportActionBar has installed the toolbar.
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
    }
}
