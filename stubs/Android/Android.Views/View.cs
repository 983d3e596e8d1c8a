// Stand-in for Mono.Android's Android.Views.View and ViewGroup: a view tree that keeps its state (id, tag,
// visibility, enabled, listeners, layout params, background) and fires its events when the device host taps it.
// It renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17,
        FillVertical = 112, FillHorizontal = 7, Fill = 119, Start = 8388611, End = 8388613
    }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent { get; }
        void RequestLayout();
    }

    public interface IViewManager : Android.Runtime.IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        public const int NoId = -1;

        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        IOnLongClickListener longClickListener;
        IOnFocusChangeListener focusListener;
        event EventHandler click;
        event EventHandler<TouchEventArgs> touch;
        event EventHandler<LongClickEventArgs> longClick;
        event EventHandler<FocusChangeEventArgs> focusChange;
        readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        ViewStates visibility = ViewStates.Visible;
        bool enabled = true;
        ViewTreeObserver observer;
        internal ViewGroup parent;
        internal int backgroundResource;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { if (attrs is XmlAttributeSet x) ApplyAttributes(x); }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { Context = Host.AppContext; }

        /// <summary>Reads the layout attributes this view type knows (the inflater's part of the constructor).</summary>
        internal virtual void ApplyAttributes(XmlAttributeSet a)
        {
            string id = a.GetRaw("id", true);
            if (id != null) Id = AppResources.ResolveId(id);
            string vis = a.GetRaw("visibility", true);
            if (vis != null) Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (a.GetRaw("enabled", true) == "false") enabled = false;
            string tag = a.GetRaw("tag", true);
            if (tag != null) Tag = new Java.Lang.String(AppResources.Resolve(tag));
            string cd = a.GetRaw("contentDescription", true);
            if (cd != null) ContentDescription = AppResources.Resolve(cd);
            string bg = a.GetRaw("background", true);
            var r = AppResources.ParseRef(bg);
            if (r != null && (r.Value.kind == "drawable" || r.Value.kind == "mipmap")) { backgroundResource = AppResources.IdOf(r.Value.kind, r.Value.name); Background = Drawable.FromResource(backgroundResource); }
            if (a.GetRaw("clickable", true) == "true") Clickable = true;
            if (a.GetRaw("focusable", true) == "false") Focusable = false;
        }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public virtual Java.Lang.Object Tag { get; set; }
        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var v) ? v : null;
        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public virtual ViewStates Visibility { get => visibility; set => visibility = value; }
        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        public string ContentDescription { get; set; }
        public float Alpha { get; set; } = 1f;
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float Elevation { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public Bitmap DrawingCache => DrawingCacheEnabled ? Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888) : null;
        public Bitmap GetDrawingCache(bool autoScale) => DrawingCache;
        public void BuildDrawingCache() { }
        public void DestroyDrawingCache() { }
        public void SetLayerType(LayerType layerType, Paint paint) { }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent => parent;
        public View RootView { get { View v = this; while (v.parent != null) v = v.parent; return v; } }
        public Android.OS.IBinder WindowToken => Host.WindowTokenOf(this);
        public ViewTreeObserver ViewTreeObserver => RootView.observer ??= new ViewTreeObserver();

        // Geometry: the stand-in lays nothing out; sizes follow the layout params on a 1080x1920 screen.
        public int Width => LayoutParameters == null || LayoutParameters.Width == ViewGroup.LayoutParams.MatchParent ? Resources_Width : LayoutParameters.Width > 0 ? LayoutParameters.Width : 100;
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 100;
        static int Resources_Width => Android.Util.DisplayMetrics.DeviceWidth;
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;
        public int Left => 0;
        public int Top => 0;
        public int Right => Width;
        public int Bottom => Height;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MinimumHeight { get; private set; }
        public int MinimumWidth { get; private set; }
        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;
        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
        public void Layout(int l, int t, int r, int b) { }
        public void GetLocationOnScreen(int[] location) { if (location != null && location.Length > 1) { location[0] = 0; location[1] = 0; } }
        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);
        public bool GetWindowVisibleDisplayFrame(Rect outRect)
        {
            outRect.Left = 0; outRect.Top = 0; outRect.Right = Android.Util.DisplayMetrics.DeviceWidth; outRect.Bottom = Android.Util.DisplayMetrics.DeviceHeight;
            return true;
        }
        public virtual void Invalidate() { }
        public virtual void RequestLayout() { }
        public void ForceLayout() { }
        public void BringToFront() { }
        public void ScrollTo(int x, int y) { }

        public Drawable Background { get; set; }
        public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); backgroundResource = 0; }
        public virtual void SetBackgroundResource(int resid) { backgroundResource = resid; Background = resid == 0 ? null : Drawable.FromResource(resid); }
        public void SetBackgroundDrawable(Drawable d) { Background = d; backgroundResource = 0; }

        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.parent) if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }

        // ---- focus ----
        public bool IsFocused => Host.FocusedView == this;
        public bool HasFocus => Host.FocusedView != null && (Host.FocusedView == this || Host.FocusedView.IsDescendantOf(this));
        internal bool IsDescendantOf(View ancestor) { for (View v = parent; v != null; v = v.parent) if (v == ancestor) return true; return false; }
        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);
        public bool RequestFocus(FocusSearchDirection direction)
        {
            if (!Focusable || Visibility != ViewStates.Visible) return false;
            var old = Host.FocusedView;
            if (old == this) return true;
            Host.FocusedView = this;
            old?.OnFocusChanged(false);
            OnFocusChanged(true);
            return true;
        }
        public bool RequestFocusFromTouch() => RequestFocus();
        public void ClearFocus() { if (Host.FocusedView == this) { Host.FocusedView = null; OnFocusChanged(false); } }
        internal void OnFocusChanged(bool has)
        {
            focusListener?.OnFocusChange(this, has);
            focusChange?.Invoke(this, new FocusChangeEventArgs(has));
        }
        public View FindFocus() => HasFocus ? Host.FocusedView : null;

        // ---- listeners and events ----
        public void SetOnClickListener(IOnClickListener l) { clickListener = l; click = null; if (l != null) Clickable = true; }
        public event EventHandler Click { add { clickListener = null; click += value; Clickable = true; } remove { click -= value; } }
        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; touch = null; }
        public event EventHandler<TouchEventArgs> Touch { add { touchListener = null; touch += value; } remove { touch -= value; } }
        public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; longClick = null; }
        public event EventHandler<LongClickEventArgs> LongClick { add { longClickListener = null; longClick += value; } remove { longClick -= value; } }
        public void SetOnFocusChangeListener(IOnFocusChangeListener l) { focusListener = l; focusChange = null; }
        public event EventHandler<FocusChangeEventArgs> FocusChange { add { focusListener = null; focusChange += value; } remove { focusChange -= value; } }
        public IOnFocusChangeListener OnFocusChangeListener { get => focusListener; set => SetOnFocusChangeListener(value); }

        internal bool HasClickHandler => clickListener != null || click != null;

        public virtual bool PerformClick()
        {
            if (clickListener != null) { clickListener.OnClick(this); return true; }
            if (click != null) { click(this, EventArgs.Empty); return true; }
            return false;
        }

        public bool CallOnClick() => PerformClick();

        public bool PerformLongClick()
        {
            if (longClickListener != null) return longClickListener.OnLongClick(this);
            if (longClick != null) { var e = new LongClickEventArgs(true); longClick(this, e); return e.Handled; }
            return false;
        }

        /// <summary>Gives a touch event to the touch listener; false when no listener consumed it.</summary>
        internal bool DispatchTouchToListener(MotionEvent e)
        {
            if (touchListener != null) return touchListener.OnTouch(this, e);
            if (touch != null) { var args = new TouchEventArgs(true, e); touch(this, args); return args.Handled; }
            return false;
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>A finger tap at the view's centre: touch listener first (down, up), then the click.</summary>
        internal virtual void Tap()
        {
            float x = Width / 2f, y = Height / 2f;
            bool consumed = DispatchTouchToListener(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            consumed |= DispatchTouchToListener(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
            if (consumed) return;
            OnTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
            if (Focusable && FocusableInTouchMode) RequestFocus();
            PerformClick();
        }

        // ---- lookup ----
        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View
        {
            var v = FindViewTraversal(id);
            if (v == null) return null;
            if (v is T t) return t;
            throw new InvalidCastException("Unable to convert instance of type '" + v.GetType().FullName + "' to type '" + typeof(T).FullName + "'.");
        }
        internal virtual View FindViewTraversal(int id) => id == Id && id != NoId ? this : null;
        public View FindViewWithTag(Java.Lang.Object tag) => FindTag(tag);
        internal virtual View FindTag(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;

        // ---- animation, posting ----
        public Android.Views.Animations.Animation Animation { get; private set; }
        public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; animation?.Run(this); }
        public void ClearAnimation() { Animation?.Cancel(); Animation = null; }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public bool Post(Action action) { Host.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable action) { Host.Post(action.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Host.PostDelayed(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { Host.PostDelayed(action.Run, delayMillis); return true; }
        public bool RemoveCallbacks(Java.Lang.IRunnable action) => true;

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        public override string ToString() => GetType().Name + "{" + (Id != NoId ? (AppResources.NameOf(Id) ?? Id.ToString()) : "") + "}";
    }

    public class ViewGroup : View, IViewParent, IViewManager
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            public LayoutParams(Context c, IAttributeSet attrs) { Width = WrapContent; Height = WrapContent; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => parent;

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);
        internal IReadOnlyList<View> Children => children;

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal LayoutParams DefaultParams() => GenerateDefaultLayoutParams();
        /// <summary>Layout params of this container's own kind made from generic ones (width/height kept).</summary>
        internal virtual LayoutParams ConvertParams(LayoutParams p) => p;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child?.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null) throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = ConvertParams(@params ?? GenerateDefaultLayoutParams());
            child.parent = this;
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            OnViewAdded(child);
            Host.LayoutChanged();
        }

        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }

        public virtual void RemoveView(View view)
        {
            if (view == null || !children.Remove(view)) return;
            Detach(view);
        }

        void Detach(View view)
        {
            view.parent = null;
            if (Host.FocusedView != null && (Host.FocusedView == view || Host.FocusedView.IsDescendantOf(view))) Host.FocusedView = null;
            OnViewRemoved(view);
            Host.LayoutChanged();
        }

        public virtual void RemoveViewAt(int index) { var v = GetChildAt(index); if (v != null) RemoveView(v); }
        public virtual void RemoveAllViews() { foreach (var v in children.ToList()) { children.Remove(v); Detach(v); } }
        public void RemoveAllViewsInLayout() => RemoveAllViews();
        public void RemoveViews(int start, int count) { foreach (var v in children.Skip(start).Take(count).ToList()) RemoveView(v); }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id && id != NoId) return this;
            foreach (var c in children.ToList())
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        internal override View FindTag(Java.Lang.Object tag)
        {
            if (Equals(Tag, tag)) return this;
            foreach (var c in children.ToList()) { var v = c.FindTag(tag); if (v != null) return v; }
            return null;
        }

        public bool ClipChildren { get; set; } = true;
        public bool ClipToPadding { get; set; } = true;
        public Android.Views.DescendantFocusability DescendantFocusability { get; set; }

        /// <summary>Whether a child is on screen (pagers show one page).</summary>
        internal virtual bool IsChildShown(View child) => true;
    }

    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnGlobalLayoutListener { void OnGlobalLayout(); }
        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();
        public event EventHandler GlobalLayout;
        public bool IsAlive => true;
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Add(listener);
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Remove(listener);
        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) => listeners.Remove(listener);
        public void DispatchOnGlobalLayout()
        {
            foreach (var l in listeners.ToList()) l.OnGlobalLayout();
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> end = new List<Action>();
        long duration;
        internal ViewPropertyAnimator(View view) { this.view = view; }
        public ViewPropertyAnimator ScaleX(float value) { end.Add(() => view.ScaleX = value); return this; }
        public ViewPropertyAnimator ScaleY(float value) { end.Add(() => view.ScaleY = value); return this; }
        public ViewPropertyAnimator Alpha(float value) { end.Add(() => view.Alpha = value); return this; }
        public ViewPropertyAnimator Rotation(float value) { end.Add(() => view.Rotation = value); return this; }
        public ViewPropertyAnimator TranslationX(float value) { end.Add(() => view.TranslationX = value); return this; }
        public ViewPropertyAnimator TranslationY(float value) { end.Add(() => view.TranslationY = value); return this; }
        public ViewPropertyAnimator SetDuration(long value) { duration = value; return this; }
        public ViewPropertyAnimator SetStartDelay(long value) => this;
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable r) { end.Add(r.Run); return this; }
        public ViewPropertyAnimator WithEndAction(Action r) { end.Add(r); return this; }
        public void Start() { var list = end.ToList(); Host.PostDelayed(() => { foreach (var a in list) a(); }, duration); }
        public void Cancel() => end.Clear();
    }
}
