/*
 * Hosts the Android screens for a step-counting view model: a main screen, a device-pairing screen
 * and a settings screen, plus a single-selection list adapter used by the first two. The main
 * screen binds a circular progress arc to the step count and goal, and registers a repeating
 * two-hour broadcast alarm only once. On resume it asks the view model to fetch device data when
 * the launch intent, or a shared flag in GlobalConfiguration, says it was opened from a
 * notification. It reacts to view model property changes and achievement callbacks by driving a
 * pulse animation, an icon tint and a Lottie animation. It also runs a floating action button menu
 * whose second entry appears only when the configured device is paired, while the pairing screen
 * requests five runtime permissions and closes through CloseCommand after two refusals.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Com.Airbnb.Lottie;
using Com.Github.Lzyzsd.Circleprogress;
using SyraDor.MVVM.Droid.Activities;
using SyraDor.MVVM.Droid.Presenter;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using PL.Bclogic.Pulsator4droid.Library;
using LanraTec.Core.Configurations;
using LanraTec.Core.ViewModels;
using LanraTec.Event.Droid.Services.Alarms;
using Android.Graphics.Drawables;
using Android.Content;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using Color = Android.Graphics.Color;
using PorterDuff = Android.Graphics.PorterDuff;
using ColorStateList = Android.Content.Res.ColorStateList;
using IAnimatorListener = Android.Animation.Animator.IAnimatorListener;

namespace LanraTec.Event.Droid.Views
{
    /// <summary>
    /// Main screen, locked to portrait. SingleTask means a later launch reaches the existing
    /// instance through OnNewIntent instead of creating a new one, so notification launches are
    /// recorded there and consumed in OnResume.
    /// </summary>
    [MIPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class MainActivity : BaseActivity<MainViewModel>
    {
        /// <summary>
        /// True while the app bar is fully collapsed, and before the first offset callback. The
        /// offset handler uses it so the title reset and fab.Show run once per expansion rather
        /// than on every scroll step.
        /// </summary>
        bool isShow = true;
        /// <summary>
        /// Total scroll range of the app bar, read lazily on the first offset event; -1 means not
        /// yet measured.
        /// </summary>
        int scrollRange = -1;

        /// <summary>
        /// State specs paired by index with the color arrays below to build a ColorStateList, which
        /// uses the first spec matching the view's state. Every entry in each color array is the
        /// same, so the card tint does not vary with state.
        /// </summary>
        int[][] states = new int[][]
        {
            new int[] { Android.Resource.Attribute.Enabled }, // enabled
            new int[] { -Android.Resource.Attribute.Enabled }, // disabled
            new int[] { -Android.Resource.Attribute.Checked }, // unchecked
            new int[] { Android.Resource.Attribute.StatePressed }  // pressed
        };
        
        /// <summary>
        /// Amber tint for the half-goal achievement card, with one entry for each spec in states.
        /// </summary>
        int[] colorsHalfGoal = new int[]
        {
            Color.Argb(255, 255, 187, 85),
            Color.Argb(255, 255, 187, 85),
            Color.Argb(255, 255, 187, 85),
            Color.Argb(255, 255, 187, 85),
        };

        /// <summary>
        /// Green tint for the full-goal achievement card, with one entry for each spec in states.
        /// </summary>
        int[] colorsGoal = new int[]
        {
            Color.Argb(255, 122, 247, 28),
            Color.Argb(255, 122, 247, 28),
            Color.Argb(255, 122, 247, 28),
            Color.Argb(255, 122, 247, 28),
        };

        /// <summary>
        /// Views resolved in OnCreate. The event handlers and FAB menu methods dereference them, so
        /// none of those may run before OnCreate has assigned them.
        /// </summary>
        View fabBGLayout;
        LinearLayout fabLayout1;
        LinearLayout fabLayout2;
        FloatingActionButton fab;
        FloatingActionButton fab1;
        FloatingActionButton fab2;
        PulsatorLayout pulsatorLayout;
        ImageView pulseImage;
        LottieAnimationView animationView;
        View animationBG;
        Android.Support.V7.Widget.Toolbar toolbar;
        CollapsingToolbarLayout collapsingLayout;
        CardView animationCardView;

        protected override int LayoutResId => Resource.Layout.activity_main;        

        /// <summary>
        /// Whether the FAB menu is open. It is read by the FAB click handler, OnBackPressed and the
        /// close-animation listener.
        /// </summary>
        bool isFabOpened;
        
        /// <summary>
        /// Runs on the existing SingleTask instance instead of OnCreate. Intent still returns the
        /// original launch intent here, so the notification marker is copied to a shared flag that
        /// OnResume checks.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // The extra is matched case-insensitively against "true". A missing or blank value
            // leaves the flag unchanged.
            string getData = intent.GetStringExtra("GetDataFromDevice");
            if (!string.IsNullOrWhiteSpace(getData) && getData.ToLower() == "true")
            {
                GlobalConfiguration.WasOpenedByNotification = true;
            }
        }

        /// <summary>
        /// Registers a repeating broadcast to LocalNotificationReceiver only if no matching pending
        /// intent exists yet, so repeated OnCreate calls do not stack alarms.
        /// </summary>
        void ScheduleSyncReminder()
        {
            var alarmIntent = new Intent(this, typeof(LocalNotificationReceiver));
            // With NoCreate, GetBroadcast returns null instead of creating the PendingIntent,
            // which turns this call into a check for an already registered alarm.
            var pendingIntent = PendingIntent.GetBroadcast(this, 0, alarmIntent, PendingIntentFlags.NoCreate);            

            if (pendingIntent == null)
            {
                // Two hours is 7,200,000 ms. The first broadcast fires one interval after now on
                // the elapsed-realtime clock: now = 1,000,000 gives a first trigger at 8,200,000,
                // then one every two hours. The non-wakeup ElapsedRealtime type delays a broadcast
                // that falls due during sleep until the device next wakes.
                var interval = (long)TimeSpan.FromHours(2).TotalMilliseconds;
                var nextRun = SystemClock.ElapsedRealtime();

                pendingIntent = PendingIntent.GetBroadcast(this, 0, alarmIntent, PendingIntentFlags.UpdateCurrent);
                AlarmManager alarmManager = (AlarmManager)GetSystemService(Context.AlarmService);

                alarmManager.SetRepeating(AlarmType.ElapsedRealtime, nextRun + interval, interval, pendingIntent);                
            }
        }

        /// <summary>
        /// Starts a device data fetch when the launch intent carries the marker or OnNewIntent set
        /// the shared flag. The flag is cleared afterwards, so a later resume does not fetch again
        /// on its account.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            string getData = this.Intent.GetStringExtra("GetDataFromDevice");
            if ((!string.IsNullOrWhiteSpace(getData) && getData.ToLower() == "true") || GlobalConfiguration.WasOpenedByNotification)
            {
                // The fetch is skipped while one is already running or the command cannot execute.
                // The flag is cleared either way, so such a request is dropped rather than
                // retried.
                if (this.ViewModel.GetDeviceDataCommand.CanExecute() && !this.ViewModel.IsRunningGetData)
                    this.ViewModel.GetDeviceDataCommand.Execute();

                GlobalConfiguration.WasOpenedByNotification = false;
            }            
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ScheduleSyncReminder();

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            // Titles start as a single space. The offset handler switches the collapsing title to
            // "Histórico" only when the bar is fully collapsed.
            toolbar.Title = " ";
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetIcon(Resource.Drawable.ic_logo_turismo);

            collapsingLayout = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsingLayout);
            collapsingLayout.Title = " ";

            var appBarLayout = FindViewById<AppBarLayout>(Resource.Id.appbar);
            // The bar is fully collapsed when VerticalOffset equals -scrollRange; for example,
            // range 600 and offset -600 sum to 0. That sets the title to "Histórico" and hides the
            // FAB. The first offset after leaving that state, while isShow is true, blanks the
            // title and shows the FAB; later offsets while expanded change nothing.
            appBarLayout.OffsetChanged += (s, e) =>
            {
                if (scrollRange == -1)
                    scrollRange = appBarLayout.TotalScrollRange;

                if (scrollRange + e.VerticalOffset == 0)
                {
                    collapsingLayout.Title = "Histórico";
                    isShow = true;
                    if (fab.IsShown)
                        fab.Hide();
                    return;
                }
                else if (isShow)
                {
                    collapsingLayout.Title = " ";
                    isShow = false;
                    if (!fab.IsShown)
                        fab.Show();
                    return;
                }
            };

            var circleProgress = this.FindViewById<ArcProgress>(Resource.Id.progress);

            // Programmatic Binding statements
            var set = this.CreateBindingSet<MainActivity, MainViewModel>();
            // The arc shows Steps.Steps out of StepsGoal, and Apply activates both bindings.
            set.Bind(circleProgress).For(v => v.Progress).To(vm => vm.Steps.Steps);
            set.Bind(circleProgress).For(v => v.Max).To(vm => vm.StepsGoal);
            set.Apply();

            var recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.rvViagens);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            // Uses the single-selection adapter defined below, so tapping a row highlights it.
            recyclerView.Adapter = new MyRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);

            pulsatorLayout = FindViewById<PulsatorLayout>(Resource.Id.pulsator);
            pulseImage = FindViewById<ImageView>(Resource.Id.toolbarImage);
            animationView = FindViewById<LottieAnimationView>(Resource.Id.animation_view);
            animationCardView = FindViewById<CardView>(Resource.Id.animationCardView);
            animationBG = FindViewById<View>(Resource.Id.viewBG);
            // Tapping the backdrop pauses the Lottie animation and toggles ShowAchievements on the
            // view model.
            animationBG.Click += (s, e) =>
            {
                animationView.PauseAnimation();
                this.ViewModel.ShowAchievements = !this.ViewModel.ShowAchievements;
            };

            // Events
            this.ViewModel.ShowHalfStepsGoalAchievement = ShowHalfStepsGoalAchievement;
            // The view model calls these delegates to trigger the half-goal and full-goal
            // animations.
            this.ViewModel.ShowStepsGoalAchievement = ShowStepsGoalAchievement;

            // The pulse runs while IsRunningGetData is true. The toolbar icon is tinted
            // green-yellow while DeviceConnected is true and white otherwise.
            this.ViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(this.ViewModel.IsRunningGetData))
                {
                    if (this.ViewModel.IsRunningGetData)
                        pulsatorLayout.Start();
                    else
                        pulsatorLayout.Stop();
                }

                if (e.PropertyName == nameof(this.ViewModel.DeviceConnected))
                {
                    if (this.ViewModel.DeviceConnected)
                        pulseImage.SetColorFilter(Color.GreenYellow, PorterDuff.Mode.SrcIn);
                    else
                        pulseImage.SetColorFilter(Color.Argb(255, 255, 255, 255), PorterDuff.Mode.SrcIn);
                }
            };

            fabBGLayout = FindViewById(Resource.Id.fabBGLayout);
            fabLayout1 = FindViewById<LinearLayout>(Resource.Id.fabLayout1);
            fabLayout2 = FindViewById<LinearLayout>(Resource.Id.fabLayout2);
            fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab1 = FindViewById<FloatingActionButton>(Resource.Id.fab1);
            fab2 = FindViewById<FloatingActionButton>(Resource.Id.fab2);
            fab.Click += (s, e) =>
            {
                if (!isFabOpened)
                    ShowFABMenu();
                else
                    CloseFABMenu();
            };

            // Tapping the dimmed backdrop behind the open menu closes it.
            fabBGLayout.Click += (s, e) =>
            {
                CloseFABMenu();
            };
        }    

        /// <summary>
        /// Tints the achievement card amber and plays the walking animation.
        /// ShowStepsGoalAchievement does the same with green and the fireworks animation.
        /// </summary>
        void ShowHalfStepsGoalAchievement()
        {
            var colorStateList = new ColorStateList(states, colorsHalfGoal);
            animationCardView.BackgroundTintList = colorStateList;
            animationView.SetAnimation("walking.json");
            animationView.PlayAnimation();
        }

        void ShowStepsGoalAchievement()
        {
            var colorStateList = new ColorStateList(states, colorsGoal);
            animationCardView.BackgroundTintList = colorStateList;
            animationView.SetAnimation("fireworks.json");
            animationView.PlayAnimation();
        }

        /// <summary>
        /// The second entry is shown and slid only when GlobalConfiguration.Device is non-null and
        /// paired; a null device counts as unpaired. The main FAB turns a further 180 degrees from
        /// its current angle, and CloseFABMenu turns it back.
        /// </summary>
        void ShowFABMenu()
        {
            isFabOpened = true;
            fabLayout1.Visibility = ViewStates.Visible;

            if (GlobalConfiguration.Device?.IsPaired == true)
                fabLayout2.Visibility = ViewStates.Visible;

            fabBGLayout.Visibility = ViewStates.Visible;
            fab.Animate().RotationBy(180);
            // Entries slide by dimension resources. The second entry uses the longer offset so it
            // lands beyond the first.
            fabLayout1.Animate().TranslationY(Resources.GetDimension(Resource.Dimension.standard_collapse));

            if (GlobalConfiguration.Device?.IsPaired == true)
                fabLayout2.Animate().TranslationY(Resources.GetDimension(Resource.Dimension.standard_collapse_long));
        }

        /// <summary>
        /// Slides the entries back and attaches the hide listener to the animation this branch
        /// starts last, so the layouts are hidden after it ends. The paired check is evaluated
        /// again here, so a pairing change while the menu is open selects the other branch.
        /// </summary>
        void CloseFABMenu()
        {
            isFabOpened = false;
            fabBGLayout.Visibility = ViewStates.Gone;
            fab.Animate().RotationBy(-180);

            if (GlobalConfiguration.Device?.IsPaired == true)
            {
                fabLayout1.Animate().TranslationY(0);
                fabLayout2.Animate().TranslationY(0).SetListener(new MyAnimationListener(this));
            }
            else
            {
                fabLayout1.Animate().TranslationY(0).SetListener(new MyAnimationListener(this));
            }
        }

        /// <summary>
        /// Hides both entry layouts when the closing slide ends, but only if the menu is still
        /// closed. Reopening the menu during the slide therefore keeps them visible.
        /// </summary>
        internal class MyAnimationListener : Java.Lang.Object, IAnimatorListener
        {
            MainActivity owner;
            public MyAnimationListener(MainActivity owner)
            {
                this.owner = owner;
            }

            public void OnAnimationCancel(Android.Animation.Animator animation) { }

            public void OnAnimationEnd(Android.Animation.Animator animation)
            {
                if (!owner.isFabOpened)
                {
                    owner.fabLayout1.Visibility = ViewStates.Gone;
                    owner.fabLayout2.Visibility = ViewStates.Gone;
                }
            }

            public void OnAnimationRepeat(Android.Animation.Animator animation) { }

            public void OnAnimationStart(Android.Animation.Animator animation) { }
        }

        /// <summary>
        /// Back closes an open FAB menu, and leaves the screen only when the menu is closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!isFabOpened)
                base.OnBackPressed();
            else
                CloseFABMenu();
        }        
    }

    /// <summary>
    /// Pairing screen that shows devices in a two-column grid with a running pulse, and checks
    /// permissions when created.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class PairDeviceActivity : BaseActivity<PairDeviceViewModel>
    {
        /// <summary>
        /// Counts VerifyPermission calls. The rationale dialog closes the screen once this count
        /// reaches 2.
        /// </summary>
        int RequestPermissionsCount;

        protected override int LayoutResId => Resource.Layout.activity_pair_device;        

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = " ";
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.rvViagens);
            recyclerView.SetLayoutManager(new GridLayoutManager(this, 2));
            recyclerView.Adapter = new MyRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);

            var pulsator = FindViewById<PulsatorLayout>(Resource.Id.pulsator);
            pulsator.Start();

            VerifyPermission();
        }

        /// <summary>
        /// When any of the five permissions is missing, the rationale dialog is shown only if the
        /// system asks for a rationale on all five. Otherwise all five are requested together with
        /// request code 1, and the answer arrives in OnRequestPermissionsResult.
        /// </summary>
        void VerifyPermission()
        {
            RequestPermissionsCount++;
            if (
                ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Bluetooth) != Permission.Granted
                )
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage)
                    && ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage)
                    && ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation)
                    && ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessCoarseLocation)
                    && ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Bluetooth)
                    )
                {
                    RunOnUiThread(ShowRequestPermissionRationale);
                }
                else
                {
                    ActivityCompat.RequestPermissions(
                        this,
                        new string[]
                        {
                            Android.Manifest.Permission.ReadExternalStorage,
                            Android.Manifest.Permission.WriteExternalStorage,
                            Android.Manifest.Permission.AccessFineLocation,
                            Android.Manifest.Permission.AccessCoarseLocation,
                            Android.Manifest.Permission.Bluetooth
                        },
                        1);
                }
            }
        }

        /// <summary>
        /// Shows a one-button dialog. Both Ok and cancelling, by back or by tapping outside, call
        /// onOk, so the caller gets the same continuation either way. After Show, the button text
        /// is enlarged to 20sp.
        /// </summary>
        public static void Alert(Android.Content.Context context, string title, string message, Action onOk = null)
        {
            var builder = new Android.App.AlertDialog.Builder(context);
            builder.SetPositiveButton("Ok", (s, ev) =>
            {
                onOk?.Invoke();
            });
            var dialog = builder.Create();
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.CancelEvent += (sender, e) =>
            {
                onOk?.Invoke();
            };
            dialog.Show();

            var btn = dialog.GetButton((int)DialogButtonType.Positive);
            btn.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
        }

        /// <summary>
        /// Yes/no dialog with Portuguese labels, where cancelling counts as No.
        /// </summary>
        public static void Confirm(Android.Content.Context context, string title, string message, Action onYes = null, Action onNo = null)
        {
            var builder = new Android.App.AlertDialog.Builder(context);
            builder.SetPositiveButton("Sim", (s, ev) =>
            {
                onYes?.Invoke();
            });
            builder.SetNegativeButton("Não", (s, ev) =>
            {
                onNo?.Invoke();
            });
            var dialog = builder.Create();
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.CancelEvent += (sender, e) =>
            {
                onNo?.Invoke();
            };
            dialog.Show();
        }

        /// <summary>
        /// An empty result, or any refusal, for request code 1 leads to the rationale dialog. A
        /// full grant does nothing further.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == 1)
            {
                if (grantResults == null || grantResults.Length < 1 || grantResults.Any(p => p != Permission.Granted))
                {
                    ShowRequestPermissionRationale();
                    return;
                }
            }
        }

        /// <summary>
        /// Trace: OnCreate calls VerifyPermission (count 1). A refusal shows this dialog, and Ok
        /// calls VerifyPermission again (count 2). A second refusal shows it again, and Ok now runs
        /// CloseCommand. Exceptions raised while showing the dialog are caught and ignored.
        /// </summary>
        public void ShowRequestPermissionRationale()
        {
            try
            {
                Alert(this, "Permissões", "Para poder utilizar as funcionalidades relativas a integração com o pedomêtro são necessárias as permissões de BLUETOOTH e ARMAZENAMENTO do dispositivo! Caso as permissões sejam negadas, só será possível realizar medições manuais.", () =>
                {
                    if (RequestPermissionsCount >= 2)
                        this.ViewModel.CloseCommand.Execute();
                    else
                        VerifyPermission();

                });
            }
            catch (Exception ex)
            {

            }
        }
    }

    /// <summary>
    /// Recycler adapter that keeps at most one selected row, stored as an adapter position, where
    /// -1 means none.
    /// </summary>
    public class MyRecyclerAdapter : MvxRecyclerAdapter
    {
        int _selectedPosition = -1;

        public MyRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { }
        public MyRecyclerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            var holder = base.OnCreateViewHolder(parent, viewType);
            // LayoutPosition is read at click time, so the index is the row's current position
            // even after the holder is reused.
            holder.ItemView.Click += (s, e) => SelectIndex(holder.LayoutPosition);

            return holder;
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // The selected state is applied again on every bind, which lets the NotifyItemChanged
            // calls in SelectIndex update the highlight.
            holder.ItemView.Selected = _selectedPosition == position;
        }

        /// <summary>
        /// Refreshes the old row first, then toggles. Tapping the selected row clears the
        /// selection, and tapping another row moves it. Example: with 2 selected, tapping 5
        /// refreshes row 2, sets the selection to 5 and refreshes row 5; tapping 5 again sets it to
        /// -1 and refreshes row 5.
        /// </summary>
        void SelectIndex(int index)
        {
            NotifyItemChanged(_selectedPosition);

            if (index == _selectedPosition)
            {
                _selectedPosition = -1;
                NotifyItemChanged(index);
            }
            else
            {
                _selectedPosition = index;
                NotifyItemChanged(_selectedPosition);
            }
        }
    }

    /// <summary>
    /// Settings screen, for which only a toolbar with an up button is set up here.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "Configurações", Theme = "@style/AppPreferencesTheme")]
    public class SettingActivity : BaseActivity<SettingsContainerViewModel>
    {
        protected override int LayoutResId => Resource.Layout.activity_settings;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);           
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);            
        }
    }
}
