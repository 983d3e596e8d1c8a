// Stand-in for Mono.Android's text widgets (TextView, EditText, Button, CheckBox, RadioButton, RadioGroup,
// CheckedTextView, Switch): they keep text, hint, checked state and listeners, and fire text watchers and
// checked-change events as Android does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidStandIn;

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public interface IOnEditorActionListener { bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e); }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        string text = "";
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        readonly Drawable[] compound = new Drawable[4];
        IOnEditorActionListener editorListener;
        IEditable editable;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            string t = a.GetRaw("text", true);
            if (t != null) text = AppResources.Resolve(t) ?? "";
            string h = a.GetRaw("hint", true);
            if (h != null) Hint = AppResources.Resolve(h);
            string it = a.GetRaw("inputType", true);
            if (it != null && (it.Contains("number") || it.Contains("phone"))) InputType = InputTypes.ClassNumber;
            string ime = a.GetRaw("imeOptions", true);
            if (ime != null && Enum.TryParse<ImeAction>(ime.Replace("action", ""), true, out var act)) ImeOptions = act;
        }

        public virtual string Text
        {
            get => text;
            set => SetTextInternal(value ?? "");
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => SetTextInternal(value?.ToString() ?? "");
        }

        public IEditable EditableText => editable ??= new StandInEditable(this);

        internal void SetTextInternal(string value)
        {
            string old = text;
            var watchersNow = watchers.ToList();
            bool events = watchersNow.Count > 0 || textChanged != null || beforeTextChanged != null || afterTextChanged != null;
            if (events)
            {
                var before = new Java.Lang.String(old);
                foreach (var w in watchersNow) w.BeforeTextChanged(before, 0, old.Length, value.Length);
                beforeTextChanged?.Invoke(this, new TextChangedEventArgs(before, 0, old.Length, value.Length));
            }
            text = value;
            if (events)
            {
                var now = new Java.Lang.String(value);
                foreach (var w in watchersNow) w.OnTextChanged(now, 0, old.Length, value.Length);
                textChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, value.Length));
                foreach (var w in watchersNow) w.AfterTextChanged(EditableText);
                afterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(EditableText));
            }
            OnTextSet(old, value);
        }

        internal virtual void OnTextSet(string oldText, string newText) { }

        public void SetText(string t, BufferType type) => Text = t;
        public void SetText(Java.Lang.ICharSequence t, BufferType type) => TextFormatted = t;
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(char[] t, int start, int len) => Text = new string(t, start, len);
        public void Append(string t) => Text = text + t;
        public int Length() => text.Length;

        public string Hint { get; set; }
        public Java.Lang.ICharSequence HintFormatted { get => Hint == null ? null : new Java.Lang.String(Hint); set => Hint = value?.ToString(); }
        public void SetHint(int resid) => Hint = Context.GetString(resid);
        public string Error { get; set; }
        public void SetError(string error, Drawable icon) => Error = error;

        public Color CurrentTextColor { get; private set; } = Color.Black;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextColor(Android.Content.Res.ColorStateList colors) { }
        public void SetHintTextColor(Color color) { }
        public void SetLinkTextColor(Color color) { }
        public float TextSize { get; set; } = 14f;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public Typeface Typeface { get; set; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public void SetRawInputType(InputTypes type) => InputType = type;
        public ImeAction ImeOptions { get; set; }
        public int MaxLines { get; set; }
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetLines(int lines) { }
        public void SetSingleLine() { }
        public void SetSingleLine(bool singleLine) { }
        public void SetMaxEms(int ems) { }
        public void SetAllCaps(bool allCaps) { }
        public void SetLineSpacing(float add, float mult) { }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public int LineCount => string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length;
        Android.Text.Method.LinkMovementMethod movementMethod;
        /// <summary>Setting a movement method makes the view clickable and focusable, as on Android.</summary>
        public Android.Text.Method.LinkMovementMethod MovementMethod { get => movementMethod; set { movementMethod = value; if (value != null) { Clickable = true; Focusable = true; } } }
        /// <summary>The URLs of the links Linkify made in the text; a tap opens the first one (ACTION_VIEW), as a URLSpan does.</summary>
        internal List<string> LinkUrls { get; } = new List<string>();

        internal override void Tap()
        {
            if (movementMethod != null && LinkUrls.Count > 0) { Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(LinkUrls[0]))); return; }
            base.Tap();
        }
        public int CompoundDrawablePadding { get; set; }
        public bool Selectable { get; set; }
        public void SetTextIsSelectable(bool selectable) => Selectable = selectable;
        public void SetTextAppearance(Context context, int resId) { }
        public void SetTextAppearance(int resId) { }

        public Drawable[] GetCompoundDrawables() => (Drawable[])compound.Clone();
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            compound[0] = left; compound[1] = top; compound[2] = right; compound[3] = bottom;
        }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(left, top, right, bottom);
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) =>
            SetCompoundDrawables(D(left), D(top), D(right), D(bottom));
        static Drawable D(int id) => id == 0 ? null : Drawable.FromResource(id);

        public void AddTextChangedListener(ITextWatcher watcher) { if (watcher != null) watchers.Add(watcher); }
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        event EventHandler<TextChangedEventArgs> textChanged, beforeTextChanged;
        event EventHandler<AfterTextChangedEventArgs> afterTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged { add => textChanged += value; remove => textChanged -= value; }
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged { add => beforeTextChanged += value; remove => beforeTextChanged -= value; }
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged { add => afterTextChanged += value; remove => afterTextChanged -= value; }

        event EventHandler<EditorActionEventArgs> editorAction;
        public void SetOnEditorActionListener(IOnEditorActionListener l) { editorListener = l; editorAction = null; }
        public event EventHandler<EditorActionEventArgs> EditorAction { add { editorListener = null; editorAction += value; } remove => editorAction -= value; }

        /// <summary>The keyboard's action key (Done/Search/Go...).</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (editorListener != null && editorListener.OnEditorAction(this, actionCode, null)) return;
            if (editorAction != null) { var e = new EditorActionEventArgs(true, actionCode, null); editorAction(this, e); if (e.Handled) return; }
            if (actionCode == ImeAction.Done) InputMethodManager.Instance.KeyboardShown = false;
        }

        internal bool IsEditable => this is EditText;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { FocusableInTouchMode = true; }
        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { FocusableInTouchMode = true; }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() { SelectionStart = 0; SelectionEnd = Text.Length; }
        internal override void Tap()
        {
            base.Tap();
            RequestFocus();
            InputMethodManager.Instance.KeyboardShown = true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        bool isChecked;
        IOnCheckedChangeListener listener;
        event EventHandler<CheckedChangeEventArgs> checkedChange;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            if (a.GetRaw("checked", true) == "true") isChecked = true;
        }

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnCheckedSet(value);
                listener?.OnCheckedChanged(this, value);
                checkedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal virtual void OnCheckedSet(bool value) { }
        public virtual void Toggle() => Checked = !Checked;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { listener = l; checkedChange = null; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange { add { listener = null; checkedChange += value; } remove => checkedChange -= value; }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }
    }

    public interface ICheckable
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected CheckBox(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected RadioButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A radio button is checked by a tap, never unchecked.</summary>
        public override void Toggle() { if (!Checked) Checked = true; }

        internal override void OnCheckedSet(bool value)
        {
            if (value && Parent is RadioGroup g) g.ChildChecked(this);
        }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        bool isChecked;
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            if (a.GetRaw("checked", true) == "true") isChecked = true;
        }
        public bool Checked { get => isChecked; set => isChecked = value; }
        public void Toggle() => isChecked = !isChecked;
        public void SetCheckMarkDrawable(int resId) { }
        public void SetCheckMarkDrawable(Drawable d) { }
    }

    public class RadioGroup : LinearLayout
    {
        public interface IOnCheckedChangeListener { void OnCheckedChanged(RadioGroup group, int checkedId); }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }

        IOnCheckedChangeListener listener;
        event EventHandler<CheckedChangeEventArgs> checkedChange;
        bool updating;

        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { listener = l; checkedChange = null; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange { add { listener = null; checkedChange += value; } remove => checkedChange -= value; }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child is RadioButton rb && rb.Checked) ChildChecked(rb);
        }

        public void Check(int id)
        {
            if (id != NoId && id == CheckedRadioButtonId) return;
            if (id == NoId) { ClearCheck(); return; }
            var rb = Children.OfType<RadioButton>().FirstOrDefault(b => b.Id == id);
            if (rb != null) rb.Checked = true; else SetChecked(id);
        }

        public void ClearCheck()
        {
            updating = true;
            foreach (var b in Children.OfType<RadioButton>()) b.Checked = false;
            updating = false;
            SetChecked(NoId);
        }

        internal void ChildChecked(RadioButton button)
        {
            if (updating) return;
            updating = true;
            foreach (var b in Children.OfType<RadioButton>()) if (b != button) b.Checked = false;
            updating = false;
            SetChecked(button.Id);
        }

        void SetChecked(int id)
        {
            if (CheckedRadioButtonId == id) return;
            CheckedRadioButtonId = id;
            listener?.OnCheckedChanged(this, id);
            checkedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }
    }
}
