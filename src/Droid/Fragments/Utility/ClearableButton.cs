/*
 * Button that shows a clear icon at its right edge while it has text, and empties its text when
 * the icon is tapped. When built from XML, it reads the icon from the
 * ClearableAutoCompleteTextView styleable and registers itself as its own touch listener and text
 * watcher. Text callbacks toggle the icon and then go to an optional outer watcher.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
namespace RailApp.Droid.Fragments.Utility
{
    [Android.Runtime.Register("com.renmeria.hotfoot.railapp.droid.fragments.utility.ClearableButton")]
    class ClearableButton : Button, Android.Text.ITextWatcher, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Outer watcher set through setTextChangeListener; when it is null, callbacks stop at this
        /// view.
        /// </summary>
        Android.Text.ITextWatcher textWatcher;
        Drawable clearButton;
        /// <summary>
        /// Self reference read by OnTouch; each public constructor sets it.
        /// </summary>
        ClearableButton _this;
        /** Constructors **/

        protected ClearableButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ClearableButton(Context context) : base(context)
        {
            _this = this;
        }

        public ClearableButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            getFromAttributes(attrs);
            _this = this;
        }

        public ClearableButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            getFromAttributes(attrs);
            _this = this;
        }

        /** Private Methods **/
        private void getFromAttributes(IAttributeSet attrs)
        {
            try
            {
                if (attrs != null)
                {
                    Android.Content.Res.TypedArray typedArray = Application.Context.ObtainStyledAttributes(attrs, Resource.Styleable.ClearableAutoCompleteTextView);
                    // Reads the first attribute only; if it is unset the resource id is 0, the
                    // lookup throws, and the empty catch leaves the button without icon or
                    // listeners.
                    var resourceId = typedArray.GetResourceId(0, 0);
                    clearButton = Application.Context.Resources.GetDrawable(resourceId);
                    setClearButton(clearButton);
                    typedArray.Recycle();
                }
            }
            catch (Exception)
            {
            }
        }
        private void setClearButton(Drawable clearButton)
        {
            this.clearButton = clearButton;
            SetOnTouchListener(this);
            AddTextChangedListener(this);
        }

        /// <summary>
        /// Returns false in every case, so the button's normal press handling still runs after this
        /// check.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (_this.GetCompoundDrawables()[2] == null)
            {
                return false;
            }
            if (e.Action != MotionEventActions.Up)
            {
                return false;
            }
            // The tap area is the icon's intrinsic width inside the right padding, e.g. width 300,
            // padding 12 and icon 40 clear on a release beyond x = 248.
            if (e.GetX() > _this.Width - _this.PaddingRight - clearButton.IntrinsicWidth)
            {
                _this.Text = "";
                _this.SetCompoundDrawables(null, null, null, null);
            }
            return false;
        }

        public void setTextChangeListener(Android.Text.ITextWatcher textWatcher)
        {
            this.textWatcher = textWatcher;
        }

        void Android.Text.ITextWatcher.AfterTextChanged(Android.Text.IEditable s)
        {
            if (textWatcher != null)
            {
                textWatcher.AfterTextChanged(s);
            }
        }

        void Android.Text.ITextWatcher.BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            if (textWatcher != null)
            {
                textWatcher.BeforeTextChanged(s, start, count, after);
            }
        }

        void Android.Text.ITextWatcher.OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // Non-empty text shows the icon at intrinsic size; empty text removes every compound
            // drawable, which also makes the touch check above return early.
            if (s.Length() > 0)
            {
                SetCompoundDrawablesWithIntrinsicBounds(null, null, clearButton, null);
            }
            else
            {
                SetCompoundDrawables(null, null, null, null);
            }
            if (textWatcher != null)
            {
                textWatcher.OnTextChanged(s, start, before, count);
            }
        }
    }
}
