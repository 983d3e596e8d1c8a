// Stand-in for Xamarin.Android.Support.Design: TabLayout (tabs kept as titles; SetupWithViewPager follows the
// pager's adapter and current page), FloatingActionButton, AppBarLayout, CoordinatorLayout, BottomSheetBehavior
// (state kept, callback told), Snackbar (its text is recorded like a toast).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.Design.Widget
{
    using View = Android.Views.View;

    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public Behavior Behavior { get; set; }
        }
        public abstract class Behavior : Java.Lang.Object { }
        internal override ViewGroup.LayoutParams ConvertParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
    }

    public class AppBarLayout : Android.Widget.LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { Orientation = Android.Widget.Orientation.Vertical; }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Expanded { get; private set; } = true;
        public void SetExpanded(bool expanded) => Expanded = expanded;
        public void SetExpanded(bool expanded, bool animate) => Expanded = expanded;
    }

    public class CollapsingToolbarLayout : Android.Widget.FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
    }

    public class FloatingActionButton : Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
        public int Size { get; set; }
        public bool UseCompatPadding { get; set; }
    }

    public class TextInputLayout : Android.Widget.LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
        public string Hint { get; set; }
    }

    public class TextInputEditText : Android.Widget.EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public sealed class TabItem : View
    {
        public TabItem(Context context) : base(context) { }
        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet x) Text = AppResources.Resolve(x.GetRaw("text", true));
        }
        internal string Text;
    }

    public class TabLayout : Android.Widget.HorizontalScrollView
    {
        public const int ModeScrollable = 0, ModeFixed = 1;
        public const int GravityFill = 0, GravityCenter = 1;

        public interface IOnTabSelectedListener
        {
            void OnTabReselected(Tab tab);
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
        }

        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabUnselectedEventArgs : EventArgs { public TabUnselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabReselectedEventArgs : EventArgs { public TabReselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }

        public sealed class Tab : Java.Lang.Object
        {
            internal TabLayout Parent;
            internal string text;
            internal Tab() { }
            public int Position => Parent?.tabs.IndexOf(this) ?? -1;
            public Java.Lang.ICharSequence TextFormatted => text == null ? null : new Java.Lang.String(text);
            public string Text => text;
            public View CustomView { get; private set; }
            public Java.Lang.Object Tag { get; set; }
            public Android.Graphics.Drawables.Drawable Icon { get; private set; }
            public bool IsSelected => Parent != null && Parent.SelectedTabPosition == Position;
            public Tab SetText(string t) { text = t; return this; }
            public Tab SetText(Java.Lang.ICharSequence t) { text = t?.ToString(); return this; }
            public Tab SetText(int resId) { text = Host.AppContext.GetString(resId); return this; }
            public Tab SetCustomView(View view) { CustomView = view; return this; }
            public Tab SetCustomView(int layoutResId) { CustomView = LayoutInflater.From(Host.AppContext).Inflate(layoutResId, null); return this; }
            public Tab SetIcon(int resId) { Icon = Android.Graphics.Drawables.Drawable.FromResource(resId); return this; }
            public Tab SetIcon(Android.Graphics.Drawables.Drawable icon) { Icon = icon; return this; }
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
            public Tab SetContentDescription(string d) => this;
            public void Select() => Parent?.SelectTab(this);
            /// <summary>What the tab shows: its custom view's text, else its title.</summary>
            internal string Label => CustomView != null ? (ScreenPrinter.TextOf(CustomView) ?? text) : text;
        }

        readonly List<Tab> tabs = new List<Tab>();
        readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
        int selected = -1;
        Android.Support.V4.View.ViewPager pager;
        PagerListener pagerListener;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public int TabCount => tabs.Count;
        public int SelectedTabPosition => selected;
        public int TabMode { get; set; } = ModeFixed;
        public int TabGravity { get; set; }
        public void SetSelectedTabIndicatorHeight(int height) { }
        public void SetSelectedTabIndicatorColor(int color) { }
        public void SetTabTextColors(int normalColor, int selectedColor) { }
        public void SetTabTextColors(Android.Content.Res.ColorStateList colors) { }
        internal IReadOnlyList<Tab> Tabs => tabs;

        public Tab NewTab() => new Tab { Parent = this };
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected)
        {
            tab.Parent = this;
            tabs.Add(tab);
            if (setSelected || selected < 0) SelectTab(tab);
        }
        public void AddTab(Tab tab, int position, bool setSelected)
        {
            tab.Parent = this;
            tabs.Insert(position, tab);
            if (setSelected) SelectTab(tab);
        }
        public void RemoveAllTabs() { tabs.Clear(); selected = -1; }
        public void RemoveTabAt(int position) { tabs.RemoveAt(position); if (selected >= tabs.Count) selected = tabs.Count - 1; }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child is TabItem item) { AddTab(NewTab().SetText(item.Text)); return; }
            base.AddView(child, index, @params);
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) { if (!listeners.Contains(listener)) listeners.Add(listener); }
        public void RemoveOnTabSelectedListener(IOnTabSelectedListener listener) => listeners.Remove(listener);
        public void SetOnTabSelectedListener(IOnTabSelectedListener listener) { listeners.Clear(); if (listener != null) listeners.Add(listener); }
        public void ClearOnTabSelectedListeners() => listeners.Clear();

        internal void SelectTab(Tab tab, bool fromPager = false)
        {
            int index = tabs.IndexOf(tab);
            if (index < 0) return;
            if (index == selected)
            {
                foreach (var l in listeners.ToList()) l.OnTabReselected(tab);
                TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                return;
            }
            var old = GetTabAt(selected);
            selected = index;
            if (old != null)
            {
                foreach (var l in listeners.ToList()) l.OnTabUnselected(old);
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            }
            foreach (var l in listeners.ToList()) l.OnTabSelected(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (!fromPager && pager != null && pager.CurrentItem != index) pager.SetCurrentItem(index, true);
        }

        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager) => SetupWithViewPager(viewPager, true);
        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager, bool autoRefresh)
        {
            if (pager != null && pagerListener != null) { pager.RemoveOnPageChangeListener(pagerListener); pager.AdapterChanged -= pagerListener.Refill; }
            pager = viewPager;
            if (pager == null) { RemoveAllTabs(); return; }
            pagerListener = new PagerListener(this);
            pager.AddOnPageChangeListener(pagerListener);
            pager.AdapterChanged += pagerListener.Refill;
            pagerListener.Refill();
        }

        void FillFromPager()
        {
            var adapter = pager?.Adapter;
            tabs.Clear();
            selected = -1;
            if (adapter == null) return;
            if (pagerListener != null && !pagerListener.Observing) { adapter.Observe(pagerListener.Refill); pagerListener.Observing = true; }
            for (int i = 0; i < adapter.Count; i++)
            {
                var tab = NewTab().SetText(adapter.GetPageTitleFormatted(i));
                tabs.Add(tab);
            }
            if (tabs.Count > 0) selected = Math.Min(pager.CurrentItem, tabs.Count - 1);
        }

        sealed class PagerListener : Java.Lang.Object, Android.Support.V4.View.ViewPager.IOnPageChangeListener
        {
            readonly TabLayout owner;
            internal bool Observing;
            public PagerListener(TabLayout owner) { this.owner = owner; }
            internal void Refill() { Observing = false; owner.FillFromPager(); }
            public void OnPageScrollStateChanged(int state) { }
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public void OnPageSelected(int position) { var t = owner.GetTabAt(position); if (t != null) owner.SelectTab(t, true); }
        }
    }

    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1, StateSettling = 2, StateExpanded = 3, StateCollapsed = 4, StateHidden = 5, StateHalfExpanded = 6;
        public const int PeekHeightAuto = -1;

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float slideOffset);
            public abstract void OnStateChanged(View bottomSheet, int newState);
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior> behaviors = new System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior>();
        View sheet;
        int state = StateCollapsed;
        BottomSheetCallback callback;

        public BottomSheetBehavior() { }
        public static BottomSheetBehavior From(View view) => behaviors.GetValue(view, v => new BottomSheetBehavior { sheet = v });

        public int State
        {
            get => state;
            set
            {
                if (state == value) return;
                state = value;
                var cb = callback;
                if (sheet != null && cb != null) Host.Post(() => { cb.OnSlide(sheet, value == StateExpanded ? 1f : 0f); cb.OnStateChanged(sheet, value); });
            }
        }
        public int PeekHeight { get; set; }
        public bool Hideable { get; set; }
        public bool SkipCollapsed { get; set; }
        public void SetBottomSheetCallback(BottomSheetCallback cb) => callback = cb;
        public void AddBottomSheetCallback(BottomSheetCallback cb) => callback = cb;
        internal static bool IsSheetHidden(View v) => behaviors.TryGetValue(v, out var b) && b.state == StateHidden;
    }

    public sealed class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        readonly View view;
        readonly Android.Widget.TextView text;
        string actionText;
        EventHandler<Android.Views.View> action;
        Snackbar(View parent, string message, int duration)
        {
            var ctx = parent?.Context ?? Host.AppContext;
            var layout = new Android.Widget.LinearLayout(ctx);
            text = new Android.Widget.TextView(ctx) { Id = AppResources.IdOf("id", "snackbar_text"), Text = message ?? "" };
            layout.AddView(text);
            // as on Android, the bar sits in the window's content FrameLayout (no CoordinatorLayout here)
            layout.LayoutParameters = new Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            view = layout;
            Duration = duration;
        }
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);
        public static Snackbar Make(View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text?.ToString(), duration);
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, view.Context.GetString(resId), duration);
        public View View => view;
        public int Duration { get; set; }
        public Snackbar SetText(string message) { text.Text = message ?? ""; return this; }
        public Snackbar SetAction(string t, Action<View> clickHandler) { actionText = t; return this; }
        public Snackbar SetActionTextColor(Android.Graphics.Color color) => this;
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public void Show() => Host.RecordToast(text.Text + (actionText != null ? " [" + actionText + "]" : ""));
        public void Dismiss() { }
    }

    public class NavigationView : Android.Widget.FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IMenu Menu { get; } = new StandInMenu(Host.AppContext);
    }

    public class BottomNavigationView : Android.Widget.FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
