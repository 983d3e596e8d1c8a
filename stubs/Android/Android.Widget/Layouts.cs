// Stand-in for Mono.Android's layout containers and simple widgets (LinearLayout, FrameLayout, RelativeLayout,
// ScrollView, ImageView, ProgressBar, SeekBar, RatingBar, DatePicker) and Toast (recorded for the screen print).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            if (a.GetRaw("orientation", true) == "vertical") Orientation = Orientation.Vertical;
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public float WeightSum { get; set; }
        public void SetGravity(GravityFlags gravity) { }
        public void SetHorizontalGravity(GravityFlags gravity) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams ConvertParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }

        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public GravityFlags ForegroundGravity { get; set; }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        internal override ViewGroup.LayoutParams ConvertParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
        AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int subject) { }
            public void RemoveRule(LayoutRules verb) { }
        }

        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams ConvertParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool FullScroll(FocusSearchDirection direction) => true;
        public void SmoothScrollTo(int x, int y) { }
        public bool FillViewport { get; set; }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool FullScroll(FocusSearchDirection direction) => true;
        public void SmoothScrollTo(int x, int y) { }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }
        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public enum ScaleType { Center, CenterCrop, CenterInside, FitCenter, FitEnd, FitStart, FitXy, Matrix }

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            var r = AppResources.ParseRef(a.GetRaw("src", true) ?? a.GetRaw("srcCompat", false));
            if (r != null && (r.Value.kind == "drawable" || r.Value.kind == "mipmap")) ImageResource = AppResources.IdOf(r.Value.kind, r.Value.name);
        }

        /// <summary>What the view shows: a drawable resource id, or the URL Picasso loaded into it.</summary>
        internal int ImageResource;
        internal string ImageUrl;
        public Drawable Drawable { get; private set; }
        public void SetImageResource(int resId) { ImageResource = resId; ImageUrl = null; Drawable = resId == 0 ? null : Drawable.FromResource(resId); }
        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageResource = drawable?.ResourceId ?? 0; ImageUrl = null; }
        public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); ImageResource = 0; ImageUrl = null; }
        public void SetImageURI(Android.Net.Uri uri) { ImageUrl = uri?.ToString(); }
        public void SetScaleType(ScaleType scaleType) { }
        public void SetColorFilter(Color color) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void ClearColorFilter() { }
        public bool AdjustViewBounds { get; set; }
        public void SetAdjustViewBounds(bool adjust) => AdjustViewBounds = adjust;
        public int ImageAlpha { get; set; } = 255;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        int progress;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            if (int.TryParse(a.GetRaw("max", true), out var m)) Max = m;
            if (int.TryParse(a.GetRaw("progress", true), out var p)) progress = p;
            if (a.GetRaw("indeterminate", true) == "false") Indeterminate = false;
        }
        public virtual int Progress { get => progress; set { progress = Math.Max(0, Math.Min(value, Max)); OnProgressSet(false); } }
        internal virtual void OnProgressSet(bool fromUser) { }
        public int Max { get; set; } = 100;
        public int SecondaryProgress { get; set; }
        public bool Indeterminate { get; set; } = true;
        public void IncrementProgressBy(int diff) => Progress += diff;
        public void SetProgress(int p, bool animate) => Progress = p;
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { Indeterminate = false; }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { Indeterminate = false; }
    }

    public class SeekBar : AbsSeekBar
    {
        public interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
        IOnSeekBarChangeListener listener;
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        internal override void OnProgressSet(bool fromUser)
        {
            listener?.OnProgressChanged(this, Progress, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }
    }

    public class RatingBar : AbsSeekBar
    {
        public interface IOnRatingBarChangeListener { void OnRatingChanged(RatingBar ratingBar, float rating, bool fromUser); }
        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser) { RatingBar = ratingBar; Rating = rating; FromUser = fromUser; }
            public RatingBar RatingBar { get; }
            public float Rating { get; }
            public bool FromUser { get; }
        }
        float rating;
        IOnRatingBarChangeListener listener;
        public RatingBar(Context context) : base(context) { }
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RatingBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            if (int.TryParse(a.GetRaw("numStars", true), out var n)) NumStars = n;
            if (float.TryParse(a.GetRaw("rating", true), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var r)) rating = r;
        }
        public int NumStars { get; set; } = 5;
        public float StepSize { get; set; } = 0.5f;
        public bool IsIndicator { get; set; }
        public float Rating { get => rating; set => SetRating(value, false); }
        internal void SetRating(float value, bool fromUser)
        {
            rating = Math.Max(0, Math.Min(value, NumStars));
            listener?.OnRatingChanged(this, rating, fromUser);
            RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, rating, fromUser));
        }
        public IOnRatingBarChangeListener OnRatingBarChangeListener { get => listener; set => listener = value; }
        public void SetOnRatingBarChangeListener(IOnRatingBarChangeListener l) => listener = l;
        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { var d = DateTime.Today; Year = d.Year; Month = d.Month - 1; DayOfMonth = d.Day; }
        public DatePicker(Context context, IAttributeSet attrs) : this(context) { }
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
        public bool CalendarViewShown { get; set; }
        public bool SpinnersShown { get; set; }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;
        public Toast(Context context) { }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text, Duration = duration };
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public void SetText(string s) => text = s;
        public void SetText(int resId) => text = Host.AppContext.GetString(resId);
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show()
        {
            string t = text;
            if (t == null && View != null) t = AndroidStandIn.ScreenPrinter.TextOf(View);
            Host.RecordToast(t ?? "");
        }
        public void Cancel() { }
    }

    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow() { }
        public PopupWindow(View contentView, int width, int height) { ContentView = contentView; }
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; }
        public View ContentView { get; set; }
        public bool IsShowing { get; private set; }
        public bool Focusable { get; set; }
        public bool OutsideTouchable { get; set; }
        public void SetBackgroundDrawable(Drawable background) { }
        public void ShowAsDropDown(View anchor) { IsShowing = true; }
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) { IsShowing = true; }
        public void Dismiss() { IsShowing = false; }
    }
}
