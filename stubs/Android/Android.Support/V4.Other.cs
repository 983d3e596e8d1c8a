// Stand-in for Xamarin.Android.Support v4 content/view/widget types: ContextCompat, FileProvider,
// LocalBroadcastManager (delivers to registered receivers on the UI thread), WakefulBroadcastReceiver,
// ViewPager with PagerAdapter/FragmentPagerAdapter (current page and its neighbours instantiated, the current
// one shown), MenuItemCompat, DrawerLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V4.Content
{
    using View = Android.Views.View;
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => AppResources.GetColor(id);
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => Android.Graphics.Drawables.Drawable.FromResource(id);
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => Android.Content.PM.Permission.Granted;
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => new Android.Content.Res.ColorStateList(null, new[] { AppResources.GetColor(id) });
        public static void StartActivity(Context context, Intent intent, Android.OS.Bundle options) => context.StartActivity(intent);
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/files/" + Uri.EscapeDataString(file.Name));
    }

    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new LocalBroadcastManager();
        LocalBroadcastManager() { }
        public static LocalBroadcastManager GetInstance(Context context) => instance;
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Host.RegisterReceiver(receiver, filter, true);
        public void UnregisterReceiver(BroadcastReceiver receiver) => Host.UnregisterReceiver(receiver, true);
        public bool SendBroadcast(Intent intent) => Host.SendBroadcast(Host.AppContext, intent, true);
        public void SendBroadcastSync(Intent intent) => Host.SendBroadcastSync(intent, true);
    }

    public abstract class WakefulBroadcastReceiver : BroadcastReceiver
    {
        protected WakefulBroadcastReceiver() { }
        public static ComponentName StartWakefulService(Context context, Intent intent) => context.StartService(intent);
        public static bool CompleteWakefulIntent(Intent intent) => true;
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => AppResources.GetColor(id);
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
    }
}

namespace Android.Support.V4.Util
{
    public class Pair : Java.Lang.Object
    {
        public Pair(Java.Lang.Object first, Java.Lang.Object second) { First = first; Second = second; }
        public Java.Lang.Object First { get; }
        public Java.Lang.Object Second { get; }
        public static Pair Create(Java.Lang.Object a, Java.Lang.Object b) => new Pair(a, b);
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;
    public static class MenuItemCompat
    {
        public interface IOnActionExpandListener
        {
            bool OnMenuItemActionCollapse(IMenuItem item);
            bool OnMenuItemActionExpand(IMenuItem item);
        }
        public static View GetActionView(IMenuItem item) => item?.ActionView;
        public static IMenuItem SetActionView(IMenuItem item, View view) => item.SetActionView(view);
        public static void SetShowAsAction(IMenuItem item, int actionEnum) => item.SetShowAsAction((ShowAsAction)actionEnum);
        public static IMenuItem SetOnActionExpandListener(IMenuItem item, IOnActionExpandListener listener)
        {
            if (item is StandInMenuItem i) i.ExpandListener = listener;
            return item;
        }
        public static bool ExpandActionView(IMenuItem item) => item.ExpandActionView();
        public static bool CollapseActionView(IMenuItem item) => item.CollapseActionView();
    }

    public static class ViewCompat
    {
        public static void SetElevation(View view, float elevation) => view.Elevation = elevation;
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1, PositionNone = -2;
        readonly List<Action> observers = new List<Action>();

        protected PagerAdapter() { }
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.Exception("Required method instantiateItem was not overridden");
        public virtual Java.Lang.Object InstantiateItem(View container, int position) => InstantiateItem((ViewGroup)container, position);
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.Exception("Required method destroyItem was not overridden");
        public virtual void DestroyItem(View container, int position, Java.Lang.Object @object) => DestroyItem((ViewGroup)container, position, @object);
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual float GetPageWidth(int position) => 1f;
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o(); }
        internal void Observe(Action a) => observers.Add(a);
        internal void Unobserve(Action a) => observers.Remove(a);
    }

    public class ViewPager : ViewGroup, ILayoutPass
    {
        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float offset, int offsetPixels) { Position = position; PositionOffset = offset; PositionOffsetPixels = offsetPixels; }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }

        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;

        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        readonly Action onChanged;

        public ViewPager(Context context) : base(context) { onChanged = () => { populated = false; Host.RequestLayout(this); }; }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { onChanged = () => { populated = false; Host.RequestLayout(this); }; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
        internal event Action AdapterChanged;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Unobserve(onChanged);
                    adapter.StartUpdate(this);
                    foreach (var p in items.ToList()) adapter.DestroyItem(this, p.Key, p.Value);
                    adapter.FinishUpdate(this);
                    items.Clear();
                    RemoveAllViews();
                }
                adapter = value;
                current = 0;
                populated = false;
                adapter?.Observe(onChanged);
                AdapterChanged?.Invoke();
                Host.RequestLayout(this);
            }
        }

        public int CurrentItem { get => current; set => SetCurrentItem(value, true); }
        public int OffscreenPageLimit { get; set; } = 1;
        public int PageMargin { get; set; }
        public void AddOnPageChangeListener(IOnPageChangeListener listener) { if (!listeners.Contains(listener)) listeners.Add(listener); }
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);
        public void SetOnPageChangeListener(IOnPageChangeListener listener) { listeners.Clear(); if (listener != null) listeners.Add(listener); }
        public void ClearOnPageChangeListeners() => listeners.Clear();
        public void SetPageTransformer(bool reverseDrawingOrder, Java.Lang.Object transformer) { }

        bool populated;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) { current = item; return; }
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            bool changed = item != current;
            current = item;
            if (populated) Populate();
            if (changed || !populated) { if (!populated) Host.RequestLayout(this); }
            if (changed)
            {
                foreach (var l in listeners.ToList()) l.OnPageSelected(item);
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
                foreach (var l in listeners.ToList()) l.OnPageScrollStateChanged(ScrollStateIdle);
                PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
            }
        }

        void ILayoutPass.PerformLayoutPass() => DoLayout();
        internal void DoLayout()
        {
            if (!populated) Populate();
        }

        void Populate()
        {
            if (adapter == null) return;
            populated = true;
            int count = adapter.Count;
            if (current >= count) current = Math.Max(0, count - 1);
            adapter.StartUpdate(this);
            // items whose position changed or vanished after a data change
            foreach (var p in items.ToList())
            {
                int pos = adapter.GetItemPosition(p.Value);
                if (pos == PagerAdapter.PositionNone || p.Key >= count) { items.Remove(p.Key); adapter.DestroyItem(this, p.Key, p.Value); }
            }
            int limit = Math.Max(1, OffscreenPageLimit);
            int start = Math.Max(0, current - limit), end = Math.Min(count - 1, current + limit);
            foreach (var p in items.ToList())
                if (p.Key < start || p.Key > end) { items.Remove(p.Key); adapter.DestroyItem(this, p.Key, p.Value); }
            for (int i = start; i <= end; i++)
                if (!items.ContainsKey(i)) items[i] = adapter.InstantiateItem(this, i);
            if (count > 0 && items.TryGetValue(current, out var primary)) adapter.SetPrimaryItem(this, current, primary);
            adapter.FinishUpdate(this);
        }

        internal override bool IsChildShown(View child)
        {
            if (adapter == null || !items.TryGetValue(current, out var obj)) return false;
            return adapter.IsViewFromObject(child, obj);
        }

        internal int PageCount => adapter?.Count ?? 0;
    }
}

namespace Android.Support.V4.App
{
    using View = Android.Views.View;
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        FragmentTransaction transaction;
        Fragment primary;

        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }
        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == View.NoId) throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            transaction ??= manager.BeginTransaction();
            string name = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = manager.FindFragmentByTag(name);
            if (fragment != null) transaction.Attach(fragment);
            else { fragment = GetItem(position); transaction.AddInto(container, fragment, name); }
            if (fragment != primary) { fragment.SetMenuVisibility(false); fragment.UserVisibleHint = false; }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            transaction ??= manager.BeginTransaction();
            transaction.Detach((Fragment)@object);
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = @object as Fragment;
            if (fragment == primary) return;
            if (primary != null) { primary.SetMenuVisibility(false); primary.UserVisibleHint = false; }
            if (fragment != null) { fragment.SetMenuVisibility(true); fragment.UserVisibleHint = true; }
            primary = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (transaction == null) return;
            var t = transaction;
            transaction = null;
            t.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;
    public class DrawerLayout : ViewGroup
    {
        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        View open;
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
        public void RemoveDrawerListener(IDrawerListener listener) => listeners.Remove(listener);
        public void OpenDrawer(GravityFlags gravity) { var d = Drawer(); if (d != null && open == null) { open = d; foreach (var l in listeners.ToList()) l.OnDrawerOpened(d); } }
        public void OpenDrawer(View drawerView) { open = drawerView; foreach (var l in listeners.ToList()) l.OnDrawerOpened(drawerView); }
        public void CloseDrawer(GravityFlags gravity) => CloseDrawers();
        public void CloseDrawer(View drawerView) => CloseDrawers();
        public void CloseDrawers() { var d = open; open = null; if (d != null) foreach (var l in listeners.ToList()) l.OnDrawerClosed(d); }
        public bool IsDrawerOpen(GravityFlags gravity) => open != null;
        public bool IsDrawerOpen(View drawer) => open == drawer;
        public void SetDrawerLockMode(int lockMode) { }
        View Drawer() => ChildCount > 1 ? GetChildAt(ChildCount - 1) : null;
        /// <summary>The drawer (last child) is on screen only while open.</summary>
        internal override bool IsChildShown(View child) => ChildCount < 2 || child != GetChildAt(ChildCount - 1) || open == child;
    }

    public class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool FullScroll(FocusSearchDirection direction) => true;
        public void SmoothScrollTo(int x, int y) { }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        internal void FireRefresh() { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
    }
}
