// Stand-in for Mono.Android's Android.Views window types: Window (a decor view holding the content), the
// window manager, Display, MotionEvent, KeyEvent, GestureDetector, LayoutInflater. Nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidStandIn;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        AllowLockWhileScreenOn = 1, DimBehind = 2, BlurBehind = 4, NotFocusable = 8, NotTouchable = 16, NotTouchModal = 32,
        KeepScreenOn = 128, LayoutInScreen = 256, LayoutNoLimits = 512, Fullscreen = 1024, ForceNotFullscreen = 2048,
        Secure = 8192, ShowWhenLocked = 524288, ShowWallpaper = 1048576, TurnScreenOn = 2097152, DismissKeyguard = 4194304,
        TranslucentStatus = 67108864, TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    public enum WindowFeatures { OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, ActionBar = 8, ActionBarOverlay = 9 }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5,
        AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public int WindowAnimations { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        public void AddView(View view, ViewGroup.LayoutParams @params) { }
        public void RemoveView(View view) { }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) => outMetrics.CopyFrom(Android.Util.DisplayMetrics.Device());
        public void GetSize(Android.Graphics.Point outSize) { outSize.X = Android.Util.DisplayMetrics.DeviceWidth; outSize.Y = Android.Util.DisplayMetrics.DeviceHeight; }
        public int Width => Android.Util.DisplayMetrics.DeviceWidth;
        public int Height => Android.Util.DisplayMetrics.DeviceHeight;
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public class Window : Java.Lang.Object
    {
        readonly Android.Widget.FrameLayout decor;
        internal Window(Context context)
        {
            Context = context;
            decor = new Android.Widget.FrameLayout(context);
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(Content);
        }
        public Context Context { get; }
        internal Android.Widget.FrameLayout Content { get; }
        public View DecorView => decor;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View CurrentFocus => Host.FocusedView != null && Host.FocusedView.RootView == decor ? Host.FocusedView : null;
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetBackgroundDrawable(Drawable drawable) { }
        public void SetBackgroundDrawableResource(int resId) { }
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void SetStatusBarColor(Android.Graphics.Color color) { }
        public int StatusBarColor { get; set; }
        public void SetWindowAnimations(int resId) => Attributes.WindowAnimations = resId;
        public void SetDimAmount(float amount) => Attributes.DimAmount = amount;
        public View FindViewById(int id) => decor.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => decor.FindViewById<T>(id);
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)); }
        public void SetContentView(int layoutResId) { Content.RemoveAllViews(); LayoutInflater.From(Context).Inflate(layoutResId, Content, true); }
        public void SetTitle(string title) { }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, Mask = 255 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;
        MotionEvent() { }
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { Action = action, x = x, y = y, DownTime = downTime, EventTime = eventTime };
        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float GetX() => x;
        public float GetY() => y;
        public float RawX => x;
        public float RawY => y;
        public int PointerCount => 1;
        public void Recycle() { }
    }

    public enum Keycode { Back = 4, Enter = 66, Search = 84, Del = 67 }
    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
        }

        readonly IOnGestureListener listener;
        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }

        /// <summary>A down followed by an up is a single tap.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            if (e == null) return false;
            if (e.Action == MotionEventActions.Down) return listener.OnDown(e);
            if (e.Action == MotionEventActions.Up)
            {
                bool r = listener.OnSingleTapUp(e);
                if (listener is SimpleOnGestureListener s) r |= s.OnSingleTapConfirmed(e);
                return r;
            }
            return false;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        protected LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context ?? Host.AppContext);
        public static LayoutInflater FromContext(Context context) => From(context);
        public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }
}

namespace Android.Views
{
    public class ScaleGestureDetector : Java.Lang.Object
    {
        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }

        readonly IOnScaleGestureListener listener;
        public ScaleGestureDetector(Android.Content.Context context, IOnScaleGestureListener listener) { this.listener = listener; }
        /// <summary>One finger never pinches: the scale factor stays 1.</summary>
        public float ScaleFactor => 1f;
        public bool IsInProgress => false;
        public bool OnTouchEvent(MotionEvent e) => true;
    }
}
