// Stand-in for Xamarin.Android.Support v7 AppCompat: AppCompatActivity with its support action bar (a Toolbar's
// title, or the activity's own title), ActionBarDrawerToggle.
using System;
using Android.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V7.App
{
    using View = Android.Views.View;
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar actionBar;
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public ActionBar SupportActionBar => actionBar ??= new ActionBar(this, null);

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            actionBar = new ActionBar(this, toolbar);
            if (toolbar != null && Title != null && toolbar.Title == null) toolbar.Title = Title;
            Host.InvalidateMenu();
        }

        internal override void OnTitleChanged(string value)
        {
            if (actionBar?.Toolbar != null) actionBar.Toolbar.Title = value;
        }

        internal override Android.Support.V7.Widget.Toolbar ActionBarToolbar => actionBar?.Toolbar;
        public override MenuInflater MenuInflater => new MenuInflater(this);
        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }
        public void SupportRequestWindowFeature(int featureId) { }
        public override void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Android.App.Activity activity;
        internal readonly Android.Support.V7.Widget.Toolbar Toolbar;
        string title;
        internal ActionBar(Android.App.Activity activity, Android.Support.V7.Widget.Toolbar toolbar) { this.activity = activity; Toolbar = toolbar; }

        public string Title
        {
            get => Toolbar != null ? Toolbar.Title : title ?? activity.Title;
            set { if (Toolbar != null) Toolbar.Title = value; else title = value; }
        }
        public Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public string Subtitle { get => Toolbar?.Subtitle; set { if (Toolbar != null) Toolbar.Subtitle = value; } }
        public void SetTitle(int resId) => Title = activity.GetString(resId);
        public bool IsShowing { get; private set; } = true;
        public void Show() { IsShowing = true; if (Toolbar != null) Toolbar.Visibility = ViewStates.Visible; }
        public void Hide() { IsShowing = false; if (Toolbar != null) Toolbar.Visibility = ViewStates.Gone; }
        internal bool HomeAsUp;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayShowCustomEnabled(bool showCustom) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
        public void SetIcon(int resId) { }
        public void SetLogo(int resId) { }
        public View CustomView { get; set; }
        public float Elevation { get; set; }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        /// <summary>As on Android, the toolbar's navigation button then toggles the drawer; once the drawer is no longer on
        /// the activity's screen (a child screen replaced it), the button is the action bar's home item again.</summary>
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            toolbar?.SetNavigationOnClickListener(new NavigationListener(() =>
            {
                if (DrawerIndicatorEnabled && drawerLayout != null && activity.FindViewById(drawerLayout.Id) == drawerLayout)
                {
                    if (drawerLayout.IsDrawerOpen(GravityFlags.Start)) drawerLayout.CloseDrawers(); else drawerLayout.OpenDrawer(GravityFlags.Start);
                }
                else Device.DispatchMenu(activity, new StandInMenuItem(activity, Android.Resource.Id.Home, 0, 0, "home"));
            }));
        }
        sealed class NavigationListener : Java.Lang.Object, View.IOnClickListener
        {
            readonly Action action;
            public NavigationListener(Action action) { this.action = action; }
            public void OnClick(View v) => action();
        }
        public bool DrawerIndicatorEnabled { get; set; } = true;
        public void SyncState() { }
        public bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }
}

namespace Android.Support.V7.Content.Res
{
    public static class AppCompatResources
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int resId) => Android.Graphics.Drawables.Drawable.FromResource(resId);
    }
}

namespace Android.Support.V7.Preferences
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class PreferenceManager : Java.Lang.Object { }
}

namespace Android.Support.V7.View
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class ContextThemeWrapper : Android.Views.ContextThemeWrapper { }
}

namespace Android.Support.V7.View.Menu
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class MenuBuilder : Java.Lang.Object { }
}

namespace Android.Support.Design.Internal
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class BottomNavigationMenuView : Android.Views.ViewGroup
    {
        public BottomNavigationMenuView(Context context) : base(context) { }
    }
}
