/*
 * ImageView that the user can zoom with two fingers. A ScaleGestureDetector reads the pinch, and
 * the view scales itself by the detector's factor, kept between the normal size and four times
 * that size.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace RailApp.Droid.Fragments.Utility
{
    public class TouchImageView : ImageView
    {
        private const float MinZoom = 1f;
        private const float MaxZoom = 4f;
        private float zoom = MinZoom;
        private ScaleGestureDetector scaleDetector;

        public TouchImageView(Context context) : base(context)
        {
            Initialize(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            scaleDetector = new ScaleGestureDetector(context, new ScaleListener(this));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            scaleDetector.OnTouchEvent(e);
            return true;
        }

        private void SetZoom(float value)
        {
            zoom = System.Math.Max(MinZoom, System.Math.Min(MaxZoom, value));
            ScaleX = zoom;
            ScaleY = zoom;
        }

        private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private TouchImageView view;

            public ScaleListener(TouchImageView view)
            {
                this.view = view;
            }

            public override bool OnScale(ScaleGestureDetector detector)
            {
                view.SetZoom(view.zoom * detector.ScaleFactor);
                return true;
            }
        }
    }
}
