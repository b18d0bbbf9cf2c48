/*
 * Activity base for a drawer navigation screen. The drawer is looked up lazily by
 * DrawerLayoutResId, the menu and main views are shown on a fresh start, and Back closes an open
 * start-side drawer instead of leaving.
 */
using Android.OS;
using Android.Support.V4.Widget;
using SyraDor.MVVM.Core.ViewModels;

namespace SyraDor.MVVM.Droid.Activities
{
    public abstract class BaseSideNavigationActivity<TViewModel> : BaseActivity<TViewModel> 
        where TViewModel : class, IBaseSideNavigationViewModel
    {
        private DrawerLayout _drawer;

        public abstract int DrawerLayoutResId { get; }

        public DrawerLayout Drawer
        {
            get
            {
                if(_drawer == null)
                {
                    // The lookup runs on first access; if it returns null, it is tried again on
                    // the next access.
                    _drawer = FindViewById<DrawerLayout>(DrawerLayoutResId);
                }
                return _drawer;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A non-null bundle means the activity is being recreated, so both commands are
            // skipped rather than run a second time.
            if(savedInstanceState == null)
            {
                ViewModel.ShowInitialMenuCommand.Execute();
                ViewModel.ShowMainCommand.Execute();
            }
        }

        public override void OnBackPressed()
        {
            if (Drawer != null && Drawer.IsDrawerOpen(Android.Support.V4.View.GravityCompat.Start))
                Drawer.CloseDrawers();
            else
                base.OnBackPressed();
        }
    }
}
