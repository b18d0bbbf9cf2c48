/*
 * Launcher activity that shows the splash layout while MvvmCross runs its setup. The constructor
 * registers the Setup type from this assembly before the base class starts setup. NoHistory keeps
 * the splash out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.AppCenter.Push;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace LanraTec.Event.Droid.Views
{
    [Activity(MainLauncher = true, NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class SplashScreen : MvxSplashScreenAppCompatActivity
    {

        public SplashScreen()
                : base(Resource.Layout.view_splashscreen)
        {
            MvvmCross.Core.MvxSetup.RegisterSetupType<Setup>(new[] { this.GetType().Assembly });
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A splash that is not the task root sits on top of an existing task, so it closes at
            // once.
            if (!this.IsTaskRoot)
            {
                Finish();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // With SingleTask, a relaunch arrives here instead of in OnCreate, so App Center Push
            // must check this new intent for a notification launch.
            Push.CheckLaunchedFromNotification(this, intent);
        }
    }
}
