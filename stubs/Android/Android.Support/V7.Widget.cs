// Stand-in for Xamarin.Android.Support v7 widgets: Toolbar (title + navigation click), RecyclerView (after the
// adapter is set or notifies a change, a layout pass creates and binds a view holder for each item), layout
// managers, CardView, SearchView (query text events), SwitchCompat, AppCompat* widgets.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;

    public class Toolbar : ViewGroup
    {
        View.IOnClickListener navListener;
        EventHandler<NavigationClickEventArgs> navClick;
        public class NavigationClickEventArgs : EventArgs { }

        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            string t = a.GetRaw("title", false) ?? a.GetRaw("title", true);
            if (t != null) Title = AppResources.Resolve(t);
        }

        public string Title { get; set; }
        public Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public string Subtitle { get; set; }
        public void SetTitle(int resId) => Title = Context.GetString(resId);
        public void SetTitleTextColor(Android.Graphics.Color color) { }
        public void SetSubtitleTextColor(Android.Graphics.Color color) { }
        public void SetNavigationIcon(int resId) => HasNavigation = true;
        public void SetNavigationIcon(Android.Graphics.Drawables.Drawable icon) => HasNavigation = icon != null;
        public Android.Graphics.Drawables.Drawable NavigationIcon { get; set; }
        internal bool HasNavigation;
        public void SetNavigationOnClickListener(View.IOnClickListener listener) { navListener = listener; navClick = null; HasNavigation = true; }
        public event EventHandler<NavigationClickEventArgs> NavigationClick { add { navListener = null; navClick += value; HasNavigation = true; } remove => navClick -= value; }
        internal void PerformNavigationClick()
        {
            if (navListener != null) navListener.OnClick(this);
            else navClick?.Invoke(this, new NavigationClickEventArgs());
        }
        public IMenu Menu { get; } = new StandInMenu(Host.AppContext);
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
        public void SetContentInsetsAbsolute(int left, int right) { }
        public void SetLogo(int resId) { }
    }

    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public bool UseCompatPadding { get; set; }
        public void SetCardBackgroundColor(Android.Graphics.Color color) { }
        public void SetCardBackgroundColor(int color) { }
    }

    public class SearchView : Android.Widget.LinearLayout
    {
        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }
        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }
        public interface IOnQueryTextListener
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }

        readonly Android.Widget.EditText src;
        IOnQueryTextListener listener;

        public SearchView(Context context) : this(context, null) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            src = new Android.Widget.EditText(context) { Id = AppResources.IdOf("id", "search_src_text") };
            AddView(new Android.Widget.ImageView(context) { Id = AppResources.IdOf("id", "search_button") });
            AddView(new Android.Widget.ImageView(context) { Id = AppResources.IdOf("id", "search_mag_icon") });
            AddView(src);
            if (hint0 != null) src.Hint = hint0;
            var close = new Android.Widget.ImageView(context) { Id = AppResources.IdOf("id", "search_close_btn") };
            close.Click += (s, e) => SetQuery("", false);
            AddView(close);
            src.TextChanged += (s, e) => FireChange(e.Text?.ToString() ?? "");
            src.EditorAction += (s, e) => { e.Handled = true; Submit(); };
        }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            string h = a.GetRaw("queryHint", false) ?? a.GetRaw("queryHint", true);
            if (h != null) QueryHint = AppResources.Resolve(h);
        }

        string hint0;
        public string QueryHint { get => src?.Hint ?? hint0; set { if (src != null) src.Hint = value; else hint0 = value; } }
        public string Query => src.Text;
        public bool Iconified { get; set; } = true;
        public bool IsIconified => Iconified;
        public bool SubmitButtonEnabled { get; set; }
        public int MaxWidth { get; set; }
        public int ImeOptions { get; set; }
        public void SetIconifiedByDefault(bool iconified) => Iconified = iconified;
        public void SetQuery(string query, bool submit) { src.Text = query ?? ""; if (submit) Submit(); }
        public void SetQuery(Java.Lang.ICharSequence query, bool submit) => SetQuery(query?.ToString(), submit);
        public void SetOnQueryTextListener(IOnQueryTextListener l) => listener = l;
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler Close;
        public void ClearFocus2() { }
        public void SetSearchableInfo(Java.Lang.Object info) { }

        void FireChange(string text)
        {
            listener?.OnQueryTextChange(text);
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, text));
        }

        internal void Submit()
        {
            string q = src.Text;
            bool handled = listener?.OnQueryTextSubmit(q) ?? false;
            var e = new QueryTextSubmitEventArgs(false, q);
            QueryTextSubmit?.Invoke(this, e);
            if (!handled && !e.Handled) Android.Views.InputMethods.InputMethodManager.Instance.KeyboardShown = false;
        }

        internal override void Tap() { Iconified = false; src.RequestFocus(); }
    }

    public class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class AppCompatRatingBar : Android.Widget.RatingBar
    {
        public AppCompatRatingBar(Context context) : base(context) { }
        public AppCompatRatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatTextView : Android.Widget.TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageView : Android.Widget.ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatSpinner : Android.Widget.Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatAutoCompleteTextView : Android.Widget.AutoCompleteTextView
    {
        public AppCompatAutoCompleteTextView(Context context) : base(context) { }
        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatCheckBox : Android.Widget.CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator { }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public void ScrollToPositionWithOffset(int position, int offset) => ScrollTo = position;
        public int FindFirstVisibleItemPosition() => RecyclerViewOwner == null || RecyclerViewOwner.ChildCount == 0 ? -1 : 0;
        public int FindLastVisibleItemPosition() => (RecyclerViewOwner?.ChildCount ?? 0) - 1;
        public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();
        public int FindLastCompletelyVisibleItemPosition() => FindLastVisibleItemPosition();
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        public SpanSizeLookup SpanSizeLookupValue { get; set; }
        public abstract class SpanSizeLookup : Java.Lang.Object { public abstract int GetSpanSize(int position); }
        public void SetSpanSizeLookup(SpanSizeLookup lookup) => SpanSizeLookupValue = lookup;
    }

    public class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public StaggeredGridLayoutManager(int spanCount, int orientation) { SpanCount = spanCount; Orientation = orientation; }
        public int SpanCount { get; set; }
        public int Orientation { get; set; }
    }

    public class RecyclerView : ViewGroup, ILayoutPass
    {
        public const int Horizontal = 0, Vertical = 1;
        public const int NoPosition = -1;
        public const int ScrollStateIdle = 0;

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Attached = new List<RecyclerView>();
            bool stableIds;
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public bool HasStableIds => stableIds;
            public void SetHasStableIds(bool hasStableIds) => stableIds = hasStableIds;
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
            void Changed() { foreach (var r in Attached.ToList()) Host.RequestLayout(r); }
            public void NotifyDataSetChanged() => Changed();
            public void NotifyItemChanged(int position) => Changed();
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Changed();
            public void NotifyItemInserted(int position) => Changed();
            public void NotifyItemRemoved(int position) => Changed();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed();
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Changed();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Changed();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int position = NoPosition;
            internal RecyclerView owner;
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null"); }
            protected ViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
            public View ItemView { get; }
            public int AdapterPosition => position;
            public int LayoutPosition => position;
            public int Position => position;
            public int OldPosition => NoPosition;
            public int ItemViewType { get; internal set; }
            public long ItemId { get; internal set; } = NoPosition;
            public bool IsRecyclable { get; private set; } = true;
            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;
            public override string ToString() => "ViewHolder{position=" + position + "}";
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerViewOwner;
            internal int ScrollTo = -1;
            public virtual bool CanScrollVertically() => true;
            public virtual bool CanScrollHorizontally() => false;
            public virtual void OnLayoutChildren(Recycler recycler, State state) { }
            public virtual bool SupportsPredictiveItemAnimations() => false;
            public void ScrollToPosition(int position) => ScrollTo = position;
            public virtual int ChildCount => RecyclerViewOwner?.ChildCount ?? 0;
            public virtual int ItemCount => RecyclerViewOwner?.GetAdapter()?.ItemCount ?? 0;
            public View FindViewByPosition(int position) => RecyclerViewOwner?.FindViewHolderForAdapterPosition(position)?.ItemView;
            public View GetChildAt(int index) => RecyclerViewOwner?.GetChildAt(index);
            public bool AutoMeasureEnabled { get; set; } = true;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDraw(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
            public long AddDuration { get; set; }
            public long RemoveDuration { get; set; }
            public long ChangeDuration { get; set; }
            public long MoveDuration { get; set; }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public interface IOnItemTouchListener { }

        public sealed class State : Java.Lang.Object
        {
            internal State(int count) { ItemCount = count; }
            public int ItemCount { get; }
        }

        public sealed class Recycler : Java.Lang.Object { }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
        }

        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public void SetAdapter(Adapter value)
        {
            if (adapter != null) { adapter.Attached.Remove(this); adapter.OnDetachedFromRecyclerView(this); }
            adapter = value;
            if (adapter != null) { adapter.Attached.Add(this); adapter.OnAttachedToRecyclerView(this); }
            Host.RequestLayout(this);
        }
        public Adapter GetAdapter() => adapter;
        public void SwapAdapter(Adapter value, bool removeAndRecycleExistingViews) => SetAdapter(value);
        public void SetLayoutManager(LayoutManager layout) { layoutManager = layout; if (layout != null) layout.RecyclerViewOwner = this; Host.RequestLayout(this); }
        public LayoutManager GetLayoutManager() => layoutManager;
        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
        public void RemoveItemDecoration(ItemDecoration decor) => decorations.Remove(decor);
        public void SetItemAnimator(ItemAnimator animator) { }
        public ItemAnimator GetItemAnimator() => null;
        public bool HasFixedSize { get; set; }
        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public bool NestedScrollingEnabled { get; set; } = true;
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);
        public void ClearOnScrollListeners() => scrollListeners.Clear();
        public void AddOnItemTouchListener(IOnItemTouchListener listener) { }
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) { }
        public void ScrollBy(int x, int y) { }
        public void SetItemViewCacheSize(int size) { }
        public int ScrollState => ScrollStateIdle;

        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.position ?? NoPosition;
        public int GetChildLayoutPosition(View child) => GetChildAdapterPosition(child);
        public ViewHolder GetChildViewHolder(View child) => holders.FirstOrDefault(h => h.ItemView == child);
        public ViewHolder FindContainingViewHolder(View view)
        {
            for (var v = view; v != null; v = v.Parent as View) { var h = GetChildViewHolder(v); if (h != null) return h; }
            return null;
        }
        public ViewHolder FindViewHolderForAdapterPosition(int position) => holders.FirstOrDefault(h => h.position == position);
        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);
        internal IReadOnlyList<ViewHolder> Holders => holders;

        /// <summary>Creates and binds a view holder for each item (up to a bound), as a long screen would show them.</summary>
        void ILayoutPass.PerformLayoutPass() => DoLayout();
        internal void DoLayout()
        {
            foreach (var h in holders) { h.owner = null; h.position = NoPosition; }
            holders.Clear();
            RemoveAllViews();
            if (adapter == null || layoutManager == null) return;
            int n = Math.Min(adapter.ItemCount, Host.MaxItemViews);
            var state = new State(adapter.ItemCount);
            for (int i = 0; i < n; i++)
            {
                int type = adapter.GetItemViewType(i);
                var holder = adapter.OnCreateViewHolder(this, type);
                if (holder == null) throw new Java.Lang.IllegalStateException("OnCreateViewHolder returned null");
                holder.ItemViewType = type;
                holder.position = i;
                holder.owner = this;
                holder.ItemId = adapter.HasStableIds ? adapter.GetItemId(i) : NoPosition;
                if (holder.ItemView.Parent is ViewGroup old) old.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
                holders.Add(holder);
                adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
                foreach (var d in decorations) d.GetItemOffsets(new Android.Graphics.Rect(), holder.ItemView, this, state);
            }
            foreach (var l in scrollListeners.ToList()) l.OnScrolled(this, 0, 0);
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
        public ItemTouchHelper(Callback callback) { }
        public void AttachToRecyclerView(Android.Support.V7.Widget.RecyclerView recyclerView) { }
        public abstract class Callback : Java.Lang.Object { }
    }
}
