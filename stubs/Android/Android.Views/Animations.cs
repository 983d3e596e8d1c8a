// Stand-in for Mono.Android's Android.Views.Animations and Android.Views.InputMethods: animations only time
// their listener callbacks (nothing moves); the input method manager tracks whether the keyboard is shown.
using System;
using AndroidStandIn;

namespace Android.Views.Animations
{
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }
    public enum RepeatMode { Restart = 1, Reverse = 2 }

    public interface IInterpolator { }
    public class LinearInterpolator : Java.Lang.Object, IInterpolator { }
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator { }

    public class Animation : Java.Lang.Object
    {
        public interface IAnimationListener
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public const int Infinite = -1;
        IAnimationListener listener;
        int generation;

        public Animation() { }
        public long Duration { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
        public bool FillAfter { get; set; }
        public long StartOffset { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasEnded { get; private set; }
        public bool HasStarted { get; private set; }
        public void SetAnimationListener(IAnimationListener l) => listener = l;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        internal void Run(Android.Views.View view)
        {
            int g = ++generation;
            HasStarted = true; HasEnded = false;
            Host.Post(() =>
            {
                if (g != generation) return;
                listener?.OnAnimationStart(this);
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            });
            if (RepeatCount == Infinite) return;
            Host.PostDelayed(() =>
            {
                if (g != generation) return;
                HasEnded = true;
                listener?.OnAnimationEnd(this);
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            }, StartOffset + Duration * (RepeatCount + 1));
        }

        public void Cancel()
        {
            if (HasStarted && !HasEnded) { HasEnded = true; generation++; listener?.OnAnimationEnd(this); }
        }
        public void Reset() { generation++; HasStarted = false; HasEnded = false; }
    }

    public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { }
        public RotateAnimation(float fromDegrees, float toDegrees, float pivotX, float pivotY) { }
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
    }

    public class AnimationSet : Animation
    {
        public AnimationSet(bool shareInterpolator) { }
        public void AddAnimation(Animation a) { }
    }

    public static class AnimationUtils
    {
        /// <summary>Reads duration/repeat settings from Resources/anim/NAME.xml.</summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id)
        {
            var root = AppResources.LoadXml("anim", id, out _);
            var a = new Animation();
            var ns = AppResources.AndroidNs;
            foreach (var e in new[] { root }.Concat(root.Elements()))
            {
                if (long.TryParse(AppResources.Resolve((string)e.Attribute(ns + "duration")), out var d)) a.Duration = Math.Max(a.Duration, d);
                string rc = (string)e.Attribute(ns + "repeatCount");
                if (rc == "infinite") a.RepeatCount = Animation.Infinite;
                else if (int.TryParse(rc, out var n)) a.RepeatCount = n;
                string rm = (string)e.Attribute(ns + "repeatMode");
                if (rm == "reverse") a.RepeatMode = RepeatMode.Reverse;
            }
            return a;
        }

        static System.Collections.Generic.IEnumerable<T> Concat<T>(this T[] a, System.Collections.Generic.IEnumerable<T> b) => System.Linq.Enumerable.Concat(a, b);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeMaskAction = 255 }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();
        InputMethodManager() { }
        internal bool KeyboardShown;
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { bool was = KeyboardShown; KeyboardShown = false; return was; }
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, int flags) => HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags);
        public bool ShowSoftInput(Android.Views.View view, ShowFlags flags) { KeyboardShown = true; return true; }
        public bool ShowSoftInput(Android.Views.View view, int flags) { KeyboardShown = true; return true; }
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => KeyboardShown = !KeyboardShown;
        public void ToggleSoftInput(int showFlags, int hideFlags) => KeyboardShown = !KeyboardShown;
        public bool IsActive => true;
        public bool IsAcceptingText => KeyboardShown;
    }
}
