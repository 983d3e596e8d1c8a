// Stand-in for Mono.Android's dialogs (Dialog, AlertDialog and its Builder, DatePickerDialog, ProgressDialog):
// a shown dialog is listed on the device screen with its title, message, content view and buttons; the host
// taps a button by its text.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly Window window;
        event EventHandler dismissEvent, cancelEvent;

        public Dialog(Context context) { Context = context; window = new Window(context); }
        public Dialog(Context context, int themeResId) : this(context) { }
        protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context) { Cancelable = cancelable; if (cancelHandler != null) cancelEvent += cancelHandler; }

        public Context Context { get; }
        public Window Window => window;
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        internal string TitleText { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public View CurrentFocus => window.CurrentFocus;

        /// <summary>Buttons the host can tap: (which, text, action).</summary>
        internal readonly List<(int which, string text, Action action)> Buttons = new List<(int, string, Action)>();

        public void SetTitle(string title) => TitleText = title;
        public void SetTitle(int titleId) => TitleText = Context.GetString(titleId);
        public void SetTitle(Java.Lang.ICharSequence title) => TitleText = title?.ToString();
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public bool RequestWindowFeature(int featureId) => true;
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public virtual void SetContentView(View view) => window.SetContentView(view);
        public virtual void SetContentView(int layoutResID) => window.SetContentView(layoutResID);
        public void SetContentView(View view, ViewGroup.LayoutParams @params) => window.SetContentView(view);
        public View FindViewById(int id) => window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => window.FindViewById<T>(id);

        public event EventHandler DismissEvent { add => dismissEvent += value; remove => dismissEvent -= value; }
        public event EventHandler CancelEvent { add => cancelEvent += value; remove => cancelEvent -= value; }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener l) => dismissListener = l;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener l) => cancelListener = l;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;
        internal Action OnDismissInternal;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        bool created;

        public virtual void Show()
        {
            if (IsShowing) return;
            if (!created) { created = true; OnCreate(null); BeforeFirstShow(); }
            IsShowing = true;
            OnStart();
            Host.ShowDialog(this);
        }

        internal virtual void BeforeFirstShow() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Host.HideDialog(this);
            OnStop();
            dismissListener?.OnDismiss(this);
            dismissEvent?.Invoke(this, EventArgs.Empty);
            OnDismissInternal?.Invoke();
        }

        public void Hide() { IsShowing = false; Host.HideDialog(this); }

        public virtual void Cancel()
        {
            cancelListener?.OnCancel(this);
            cancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }
    }

    public interface IDialogInterfaceOnDismissListener { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnCancelListener { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnClickListener { void OnClick(IDialogInterface dialog, int which); }

    public class AlertDialog : Dialog
    {
        internal string MessageText;
        internal View CustomView;
        internal int IconRes;
        internal string[] Items;
        internal EventHandler<DialogClickEventArgs> ItemsHandler;

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context) { }

        public void SetMessage(string message) => MessageText = message;
        public void SetMessage(Java.Lang.ICharSequence message) => MessageText = message?.ToString();
        public void SetView(View view) => CustomView = view;
        public void SetIcon(int resId) => IconRes = resId;
        public void SetIcon(Android.Graphics.Drawables.Drawable icon) { }

        public Button GetButton(int whichButton)
        {
            var b = Buttons.Find(x => x.which == whichButton);
            if (b.text == null) return null;
            var button = new Button(Context) { Text = b.text };
            button.Click += (s, e) => b.action();
            return button;
        }

        void SetButtonCore(int which, string text, Action<int> handler)
        {
            Buttons.RemoveAll(b => b.which == which);
            Buttons.Add((which, text, () => { handler?.Invoke(which); Dismiss(); }));
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButtonCore(whichButton, text, w => handler?.Invoke(this, new DialogClickEventArgs(w)));
        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => SetButtonCore(whichButton, text, w => listener?.OnClick(this, w));
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Negative, text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Neutral, text, handler);

        internal override void BeforeFirstShow()
        {
            if (CustomView != null && Window.Content.ChildCount == 0) Window.SetContentView(CustomView);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            View view;
            int icon;
            bool cancelable = true;
            string[] items;
            EventHandler<DialogClickEventArgs> itemsHandler;
            readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            EventHandler dismissHandler;

            public Builder(Context context) { this.context = context; }
            public Builder(Context context, int themeResId) { this.context = context; }
            public Context Context => context;
            public Builder SetTitle(string t) { title = t; return this; }
            public Builder SetTitle(int id) { title = context.GetString(id); return this; }
            public Builder SetTitle(Java.Lang.ICharSequence t) { title = t?.ToString(); return this; }
            public Builder SetMessage(string m) { message = m; return this; }
            public Builder SetMessage(int id) { message = context.GetString(id); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence m) { message = m?.ToString(); return this; }
            public Builder SetView(View v) { view = v; return this; }
            public Builder SetView(int layoutResId) { view = LayoutInflater.From(context).Inflate(layoutResId, null); return this; }
            public Builder SetIcon(int id) { icon = id; return this; }
            public Builder SetIcon(Android.Graphics.Drawables.Drawable d) => this;
            public Builder SetCancelable(bool c) { cancelable = c; return this; }
            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> h) { buttons.RemoveAll(b => b.which == which); buttons.Add((which, text, h)); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-3, context.GetString(textId), handler);
            public Builder SetItems(string[] its, EventHandler<DialogClickEventArgs> handler) { items = its; itemsHandler = handler; return this; }
            public Builder SetItems(int arrayId, EventHandler<DialogClickEventArgs> handler) => SetItems(context.Resources.GetStringArray(arrayId), handler);
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { dismissHandler = (s, e) => l.OnDismiss((IDialogInterface)s); return this; }

            public AlertDialog Create()
            {
                var d = new AlertDialog(context) { TitleText = title, MessageText = message, CustomView = view, IconRes = icon, Items = items, ItemsHandler = itemsHandler };
                d.SetCancelable(cancelable);
                foreach (var b in buttons) d.SetButton(b.which, b.text, b.handler);
                if (dismissHandler != null) d.DismissEvent += dismissHandler;
                return d;
            }

            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth) { View = view; Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public DatePicker View { get; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }

        public interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            if (callBack != null) DateSet += callBack;
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => FireDateSet());
            SetButton((int)DialogButtonType.Negative, "Cancel", (s, e) => { });
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
            : this(context, (EventHandler<DateSetEventArgs>)null, year, monthOfYear, dayOfMonth)
        {
            this.listener = listener;
        }

        IOnDateSetListener listener;
        public DatePicker DatePicker { get; }
        public event EventHandler<DateSetEventArgs> DateSet;
        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        void FireDateSet()
        {
            var p = DatePicker;
            listener?.OnDateSet(p, p.Year, p.Month, p.DayOfMonth);
            DateSet?.Invoke(this, new DateSetEventArgs(p, p.Year, p.Month, p.DayOfMonth));
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context) { }
        public class TimeSetEventArgs : EventArgs { public int HourOfDay { get; set; } public int Minute { get; set; } }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public static ProgressDialog Show(Context context, string title, string message) { var d = new ProgressDialog(context); d.TitleText = title; d.MessageText = message; d.Show(); return d; }
    }
}
