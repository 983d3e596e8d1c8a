/*
 * Auto-complete text field that shows a clear icon at its right edge while it holds text, and
 * empties itself when the icon is tapped. When built from XML, it reads the icon from the
 * ClearableAutoCompleteTextView styleable and registers itself as its own touch listener and text
 * watcher. Text callbacks first toggle the icon and are then passed on to the outer watcher given
 * to setTextChangeListener, if there is one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Android.Views.View;

namespace RailApp.Droid.Fragments.Utility
{
    [Register("com.renmeria.hotfoot.railapp.droid.fragments.utility.ClearableAutoCompleteTextView")]
    class ClearableAutoCompleteTextView : AutoCompleteTextView, ITextWatcher, IOnTouchListener
    {
        /// <summary>
        /// Optional outer watcher; every text callback reaches it after the view's own handling.
        /// </summary>
        ITextWatcher textWatcher;
        Drawable clearButton;
        ClearableAutoCompleteTextView _this;
        /** Constructors **/

        protected ClearableAutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ClearableAutoCompleteTextView(Context context) : base(context)
        {
            _this = this;
        }

        public ClearableAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Only constructors that receive attributes load the icon and register the listeners.
            getFromAttributes(attrs);
            _this = this;
        }

        public ClearableAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            getFromAttributes(attrs);
            _this = this;
        }

        public ClearableAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }
        public ClearableAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, Resources.Theme popupTheme) : base(context, attrs, defStyleAttr, defStyleRes, popupTheme)
        {
        }
        /** Private Methods **/
        private void getFromAttributes(IAttributeSet attrs)
        {
            try
            {
                if (attrs != null)
                {
                    TypedArray typedArray = Application.Context.ObtainStyledAttributes(attrs, Resource.Styleable.ClearableAutoCompleteTextView);
                    // Only the styleable's first attribute is read; when it is unset the id is 0,
                    // the drawable lookup throws, and the empty catch leaves the view with no icon
                    // and no listeners.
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
        /// Clears the text when a touch lifts inside the icon's width, measured in from the right
        /// padding: for a 400 px view with 16 px padding and a 48 px icon, a release at x above 336
        /// clears. It returns false in every case, so the view's own touch handling still runs.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Index 2 is the right-hand drawable; it is absent while the field is empty, so there
            // is nothing to clear.
            if (_this.GetCompoundDrawables()[2] == null)
            {
                return false;
            }
            if (e.Action != MotionEventActions.Up)
            {
                return false;
            }
            if (e.GetX() > _this.Width - _this.PaddingRight - clearButton.IntrinsicWidth)
            {
                _this.Text = "";
                _this.SetCompoundDrawables(null, null, null, null);
            }
            return false;
        }

        public void setTextChangeListener(ITextWatcher textWatcher)
        {
            this.textWatcher = textWatcher;
        }

        void ITextWatcher.AfterTextChanged(IEditable s)
        {
            if (textWatcher != null)
            {
                textWatcher.AfterTextChanged(s);
            }
        }

        void ITextWatcher.BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            if (textWatcher != null)
            {
                textWatcher.BeforeTextChanged(s, start, count, after);
            }
        }

        void ITextWatcher.OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // Intrinsic bounds give the icon its natural width, which OnTouch uses to size the tap
            // area.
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
