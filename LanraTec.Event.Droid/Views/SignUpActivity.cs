/*
 * Sign-up screen with a collapsing app bar. An offset handler moves the title between the
 * collapsed bar and a subtitle text view, using the isShow and scrollRange fields as its state.
 * The CPF, phone and birth-date fields keep the cursor at the end of their text. The birth date is
 * copied into ViewModel.Trabalhador when that field loses focus. Gender is picked from a popup
 * menu. Focusing the abdominal-size field scrolls the form and also opens the gender menu.
 */
using System;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using SyraDor.MVVM.Droid.Activities;
using LanraTec.Core.ViewModels;
using static Android.Support.Design.Widget.AppBarLayout;
using static Android.Support.V7.Widget.PopupMenu;

namespace LanraTec.Event.Droid.Views
{
    [Activity(Label = "Inscrição", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SignUpActivity : BaseActivity<SignUpViewModel>
    {
        /// <summary>
        /// Starts true, so the first offset event that is not fully collapsed swaps in the subtitle
        /// once.
        /// </summary>
        bool isShow = true;
        /// <summary>
        /// -1 means the range is not measured yet. It is read on the first offset event, after
        /// layout, and then kept for the life of the activity.
        /// </summary>
        int scrollRange = -1;

        Android.Support.V7.Widget.Toolbar toolbar;
        CollapsingToolbarLayout collapsingLayout;
        AppBarLayout appBarLayout;
        TextView toolbarText;

        protected override int LayoutResId => Resource.Layout.signup_activity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            // A single space keeps the toolbar title area blank.
            toolbar.Title = " ";
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            collapsingLayout = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);
            // The collapsing title also starts blank; the offset handler fills it only when the
            // bar is fully collapsed.
            collapsingLayout.Title = " ";
            collapsingLayout.SetCollapsedTitleTextAppearance(Resource.Style.TextAppearance_AppCompat_AlwaysCollapsed);
            collapsingLayout.SetExpandedTitleTextAppearance(Resource.Style.TextAppearance_AppCompat_Collapsing);
            
            toolbarText = FindViewById<TextView>(Resource.Id.textview_toolbar);

            appBarLayout = FindViewById<AppBarLayout>(Resource.Id.appbar);
            appBarLayout.OffsetChanged += (s, e) =>
            {
                if (scrollRange == -1)
                {
                    scrollRange = appBarLayout.TotalScrollRange;
                }
                // With a TotalScrollRange of 300, an offset of -300 sums to 0, meaning fully
                // collapsed. Any other offset, such as -120, falls to the else branch. There
                // isShow stops the texts from being rewritten on every event until the bar
                // collapses again.
                if (scrollRange + e.VerticalOffset == 0)
                {
                    collapsingLayout.Title = "Inscrição";
                    toolbarText.Text = " ";
                    isShow = true;
                }
                else if (isShow)
                {
                    collapsingLayout.Title = " ";

                    toolbarText.Text = "Digite suas informações para realizar o cadastro";
                    isShow = false;
                }
            };

            TextInputEditText txtCPF = (TextInputEditText) FindViewById(Resource.Id.cpf);
            txtCPF.TextChanged += (sender, e) =>
            {
                if (!String.IsNullOrEmpty(txtCPF.Text))
                {
                    // TextChanged fires on every edit, so the cursor jumps to the end after each
                    // change, including edits made mid-text.
                    txtCPF.SetSelection(txtCPF.Text.Length);
                }
            };
            txtCPF.FocusChange += (s, e) =>
            {
                if (e.HasFocus)
                {
                    // Collapsing the app bar here also fires the offset handler, which switches to
                    // the collapsed title.
                    appBarLayout.SetExpanded(false);
                }
            };

            TextInputEditText txtPhone = (TextInputEditText) FindViewById(Resource.Id.phone);
            txtPhone.TextChanged += (sender, e) =>
            {
                if (!String.IsNullOrEmpty(txtPhone.Text))
                {
                    txtPhone.SetSelection(txtPhone.Text.Length);
                }
            };

            TextInputEditText birthDateText = (TextInputEditText) FindViewById(Resource.Id.birthDate);
            birthDateText.TextChanged += (sender, e) =>
            {
                if (!String.IsNullOrEmpty(birthDateText.Text))
                {
                    birthDateText.SetSelection(birthDateText.Text.Length);
                }
            };
            birthDateText.FocusChange += (s, e) =>
            {
                // This parses the bound ViewModel.BirthDate, not the field text, and only when the
                // field loses focus. "25121990" becomes 25 December 1990 with a local
                // DateTimeKind. A string that does not parse leaves Nascimento unchanged.
                if (!e.HasFocus && DateTime.TryParseExact(ViewModel.BirthDate, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime birthDate))
                {
                    ViewModel.Trabalhador.Nascimento = birthDate;
                }
            };

            TextInputEditText genderText = (TextInputEditText) FindViewById(Resource.Id.gender);
            TextInputLayout genderLayout = (TextInputLayout) FindViewById(Resource.Id.genderInputLayout);
            genderText.Click += (s, arg) =>
            {
                // Each click builds a new menu anchored to the input layout, so handlers do not
                // pile up on one menu.
                Android.Support.V7.Widget.PopupMenu menu = new Android.Support.V7.Widget.PopupMenu(this, genderLayout);
                menu.Inflate(Resource.Menu.popup_gender);
                menu.MenuItemClick += (s1, arg1) =>
                {
                    // The item's ToString gives its menu title, which becomes the field text.
                    genderText.Text = arg1.Item.ToString();
                };

                menu.Show();
            };

            NestedScrollView scrollView = (NestedScrollView) FindViewById(Resource.Id.scrollView);
            TextInputEditText abSizeText = (TextInputEditText) FindViewById(Resource.Id.abSize);
            abSizeText.FocusChange += (s, e) =>
            {
                if (e.HasFocus)
                {
                    // Scrolls to the field's bottom edge and then opens the gender menu. This
                    // happens every time the field gains focus.
                    scrollView.ScrollTo(0, abSizeText.Bottom);

                    genderText.PerformClick();
                }
            };


            // Console markers with a shared prefix that trace creation and destruction of this
            // activity.
            Console.WriteLine("TOBEFOUND - " + "Oncreate");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Console.WriteLine("TOBEFOUND - " + "Ondestroy");
        }
    }
}
