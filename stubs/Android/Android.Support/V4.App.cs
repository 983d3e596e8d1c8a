// Stand-in for Xamarin.Android.Support v4 app types: the support Fragment/DialogFragment/FragmentManager run by the
// stand-in fragment machinery, FragmentActivity, FragmentPagerAdapter, JobIntentService, NotificationCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;
    public class Fragment : Java.Lang.Object, IFragmentCore
    {
        readonly FragmentCoreData core = new FragmentCoreData();
        FragmentCoreData IFragmentCore.Core => core;
        FragmentActivity activity;
        Context context;
        Fragment parent;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public FragmentActivity Activity => activity;
        public Context Context => context;
        public Bundle Arguments { get; set; }
        public View View => core.View;
        public bool IsAdded => core.Added && context != null;
        public bool IsVisible => IsAdded && !core.Hidden && core.View != null && core.View.IsShown;
        public bool IsHidden => core.Hidden;
        public bool IsResumed => core.State == FragmentState.Resumed;
        public bool IsDetached => core.Detached;
        public bool IsRemoving => core.Removing;
        public bool IsInLayout => false;
        public string Tag => core.Tag;
        public int Id => core.ContainerId;
        public Fragment ParentFragment => parent;
        public Fragment TargetFragment { get; private set; }
        public void SetTargetFragment(Fragment fragment, int requestCode) => TargetFragment = fragment;
        public Android.Content.Res.Resources Resources => (context ?? Host.AppContext).Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.From(context ?? Host.AppContext);
        public FragmentManager FragmentManager => core.Manager == null ? null : Android.Support.V4.App.FragmentManager.Wrap(core.Manager);
        public FragmentManager ChildFragmentManager => Android.Support.V4.App.FragmentManager.Wrap(ChildCore);
        internal FragmentManagerCore ChildCore => core.Child ??= new FragmentManagerCore(() => context, id => core.View?.FindViewById(id)) { HostState = core.State, Owner = this };
        public bool HasOptionsMenu { get => core.HasOptionsMenu; set { core.HasOptionsMenu = value; Host.InvalidateMenu(); } }
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public bool IsMenuVisible => core.MenuVisible;
        public virtual bool UserVisibleHint { get => core.UserVisibleHint; set => core.UserVisibleHint = value; }
        public virtual void SetMenuVisibility(bool menuVisible) { core.MenuVisible = menuVisible; Host.InvalidateMenu(); }
        public bool RetainInstance { get; set; }
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetText(resId);
        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);
        public void StartActivity(Intent intent) => (context ?? Host.AppContext).StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(activity ?? context ?? Host.AppContext, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray()));
        public FragmentActivity RequireActivity() => activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");

        public virtual void OnAttach(Context context) { }
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnLowMemory() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnDestroyOptionsMenu() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        void IFragmentCore.CoreAttach(Context ctx)
        {
            context = ctx;
            activity = ctx as FragmentActivity;
            parent = Host.ParentFragmentOf(core.Manager) as Fragment;
            OnAttach(ctx);
            if (ctx is Android.App.Activity a) OnAttach(a);
        }
        void IFragmentCore.CoreCreate() => OnCreate(null);
        View IFragmentCore.CoreCreateView(LayoutInflater inflater, ViewGroup container) => CreateViewCore(inflater, container);
        internal virtual View CreateViewCore(LayoutInflater inflater, ViewGroup container) => OnCreateView(inflater, container, null);
        void IFragmentCore.CoreViewCreated(View view) => OnViewCreated(view, null);
        void IFragmentCore.CoreActivityCreated() { OnActivityCreated(null); OnViewStateRestored(null); }
        void IFragmentCore.CoreStart() => OnStart();
        void IFragmentCore.CoreResume() => OnResume();
        void IFragmentCore.CorePause() => OnPause();
        void IFragmentCore.CoreStop() => OnStop();
        void IFragmentCore.CoreDestroyView() => OnDestroyView();
        void IFragmentCore.CoreDestroy() => OnDestroy();
        void IFragmentCore.CoreDetach() { OnDetach(); context = null; activity = null; }
        void IFragmentCore.CoreHiddenChanged(bool hidden) => OnHiddenChanged(hidden);
        void IFragmentCore.CoreCreateOptionsMenu(IMenu menu, MenuInflater inflater) => OnCreateOptionsMenu(menu, inflater);
        void IFragmentCore.CorePrepareOptionsMenu(IMenu menu) => OnPrepareOptionsMenu(menu);
        bool IFragmentCore.CoreOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);
    }

    public class DialogFragment : Fragment, IDialogInterface
    {
        public const int StyleNormal = 0, StyleNoTitle = 1, StyleNoFrame = 2, StyleNoInput = 3;
        Android.App.Dialog dialog;
        bool dismissed;

        public DialogFragment() { }
        public Android.App.Dialog Dialog => dialog;
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public int Theme { get; private set; }
        public void SetStyle(int style, int theme) => Theme = theme;
        public void SetStyle(Android.App.DialogFragmentStyle style, int theme) => Theme = theme;

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);
        public virtual void OnDismiss(IDialogInterface dialog) { if (!dismissed) DismissInternal(); }
        public virtual void OnCancel(IDialogInterface dialog) { }
        void IDialogInterface.Cancel() => Dismiss();
        void IDialogInterface.Dismiss() => Dismiss();

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }
        public virtual int Show(FragmentTransaction transaction, string tag) { dismissed = false; return transaction.Add(this, tag).Commit(); }
        public void ShowNow(FragmentManager manager, string tag) { dismissed = false; manager.BeginTransaction().Add(this, tag).CommitNow(); }

        public virtual void Dismiss() => DismissInternal();
        public virtual void DismissAllowingStateLoss() => DismissInternal();

        void DismissInternal()
        {
            if (dismissed) return;
            dismissed = true;
            dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        internal override View CreateViewCore(LayoutInflater inflater, ViewGroup container)
        {
            if (ShowsDialog)
            {
                dialog = OnCreateDialog(null);
                if (dialog != null)
                {
                    dialog.SetCancelable(Cancelable);
                    dialog.OnDismissInternal = () => OnDismiss(dialog);
                }
            }
            var v = OnCreateView(inflater, container, null);
            if (v != null && dialog != null) dialog.SetContentView(v);
            return v;
        }

        public override void OnStart() { base.OnStart(); if (!dismissed) dialog?.Show(); }
        public override void OnStop() { base.OnStop(); dialog?.Hide(); }
        public override void OnDestroyView() { base.OnDestroyView(); if (dialog != null) { dialog.OnDismissInternal = null; dialog.Dismiss(); dialog = null; } }
    }

    public class ListFragment : Fragment { }

    public interface IBackStackEntry { string Name { get; } int Id { get; } }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public interface IOnBackStackChangedListener { void OnBackStackChanged(); }
        public const int PopBackStackInclusive = 1;
        internal FragmentManager() { }
        internal static FragmentManager Wrap(FragmentManagerCore core) => new FragmentManagerImpl(core);
        public abstract int BackStackEntryCount { get; }
        public abstract FragmentTransaction BeginTransaction();
        public abstract bool ExecutePendingTransactions();
        public abstract void PopBackStack();
        public abstract void PopBackStack(string name, int flags);
        public abstract void PopBackStack(int id, int flags);
        public abstract bool PopBackStackImmediate();
        public abstract bool PopBackStackImmediate(string name, int flags);
        public abstract Fragment FindFragmentByTag(string tag);
        public abstract Fragment FindFragmentById(int id);
        public abstract IList<Fragment> Fragments { get; }
        public abstract IBackStackEntry GetBackStackEntryAt(int index);
        public abstract void AddOnBackStackChangedListener(IOnBackStackChangedListener listener);
        public abstract void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener);
        public abstract bool IsDestroyed { get; }
        public abstract bool IsStateSaved { get; }
        public event EventHandler BackStackChanged { add => Core.BackStackChanged += () => value(this, EventArgs.Empty); remove { } }
        internal abstract FragmentManagerCore Core { get; }
        public override bool Equals(object obj) => obj is FragmentManager m && m.Core == Core;
        public override int GetHashCode() => Core.GetHashCode();
    }

    internal sealed class FragmentManagerImpl : FragmentManager
    {
        readonly FragmentManagerCore core;
        internal FragmentManagerImpl(FragmentManagerCore core) { this.core = core; }
        internal override FragmentManagerCore Core => core;
        sealed class Entry : Java.Lang.Object, IBackStackEntry { public string Name { get; set; } public int Id { get; set; } }
        public override int BackStackEntryCount => core.BackStack.Count;
        public override FragmentTransaction BeginTransaction() => new FragmentTransaction(core);
        public override bool ExecutePendingTransactions() => core.ExecutePending();
        public override void PopBackStack() => core.PopBackStack(null, -1, false);
        public override void PopBackStack(string name, int flags) => core.PopBackStack(name, -1, (flags & PopBackStackInclusive) != 0);
        public override void PopBackStack(int id, int flags) => core.PopBackStack(null, id, (flags & PopBackStackInclusive) != 0);
        public override bool PopBackStackImmediate() => core.PopBackStackImmediate(null, -1, false);
        public override bool PopBackStackImmediate(string name, int flags) => core.PopBackStackImmediate(name, -1, (flags & PopBackStackInclusive) != 0);
        public override Fragment FindFragmentByTag(string tag) => core.FindByTag(tag) as Fragment;
        public override Fragment FindFragmentById(int id) => core.FindById(id) as Fragment;
        public override IList<Fragment> Fragments => core.Added.OfType<Fragment>().ToList();
        public override IBackStackEntry GetBackStackEntryAt(int index) => new Entry { Name = core.BackStack[index].Name, Id = core.BackStack[index].Id };
        public override void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => core.BackStackChanged += listener.OnBackStackChanged;
        public override void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => core.BackStackChanged -= listener.OnBackStackChanged;
        public override bool IsDestroyed => false;
        public override bool IsStateSaved => false;
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitFragmentOpen = 4097, TransitFragmentClose = 8194, TransitFragmentFade = 4099;
        readonly FragmentManagerCore core;
        readonly BackStackRecord record = new BackStackRecord();
        internal FragmentTransaction(FragmentManagerCore core) { this.core = core; }
        FragmentTransaction Op(OpKind kind, Fragment f, int container = 0, string tag = null, ViewGroup containerView = null)
        {
            record.Ops.Add(new FragmentOp { Kind = kind, Fragment = f, ContainerId = container, Tag = tag, ContainerView = containerView });
            return this;
        }
        internal FragmentTransaction AddInto(ViewGroup container, Fragment fragment, string tag) => Op(OpKind.Add, fragment, container.Id, tag, container);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(OpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(OpKind.Replace, fragment, containerViewId);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Replace, fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op(OpKind.Remove, fragment);
        public FragmentTransaction Hide(Fragment fragment) => Op(OpKind.Hide, fragment);
        public FragmentTransaction Show(Fragment fragment) => Op(OpKind.Show, fragment);
        public FragmentTransaction Detach(Fragment fragment) => Op(OpKind.Detach, fragment);
        public FragmentTransaction Attach(Fragment fragment) => Op(OpKind.Attach, fragment);
        public FragmentTransaction AddToBackStack(string name) { record.AddToBackStack = true; record.Name = name; return this; }
        public FragmentTransaction DisallowAddToBackStack() => this;
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;
        public bool IsEmpty => record.Ops.Count == 0;
        public int Commit() => core.Commit(record);
        public int CommitAllowingStateLoss() => core.Commit(record);
        public void CommitNow() => core.CommitNow(record);
        public void CommitNowAllowingStateLoss() => core.CommitNow(record);
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManagerCore support;

        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        internal FragmentManagerCore SupportCore => support ??= new FragmentManagerCore(() => this, id => FindViewById(id)) { HostState = Math.Max(0, LifecycleState) };
        public FragmentManager SupportFragmentManager => Android.Support.V4.App.FragmentManager.Wrap(SupportCore);

        internal override void DispatchFragments(int state)
        {
            base.DispatchFragments(state);
            support?.DispatchState(state);
        }

        internal override IEnumerable<IFragmentCore> MenuFragments() => base.MenuFragments().Concat(support?.Active() ?? Enumerable.Empty<IFragmentCore>());

        /// <summary>Back pops the fragment back stack first, as FragmentActivity does.</summary>
        public override void OnBackPressed()
        {
            if (support != null && support.PopBackStackImmediate(null, -1, false)) return;
            base.OnBackPressed();
        }

        public virtual void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
    }

    public abstract class JobIntentService : Android.App.Service
    {
        protected JobIntentService() { }
        protected abstract void OnHandleWork(Intent intent);
        public override IBinder OnBind(Intent intent) => null;
        public static void EnqueueWork(Context context, Type cls, int jobId, Intent work) =>
            Host.StartService(context, new Intent(work).SetClass(context, cls));
        internal override void Deliver(Intent intent)
        {
            OnCreate();
            Host.RunInBackground(() => { try { OnHandleWork(intent); } finally { Host.Post(OnDestroy); } });
        }
    }

    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;
        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityDefault = 0, PriorityHigh = 1, PriorityMax = 2, PriorityLow = -1;
        public const int DefaultAll = -1, DefaultSound = 1, DefaultVibrate = 2;

        public abstract class Style : Java.Lang.Object { internal abstract void Apply(Android.App.Notification n); }

        public class BigTextStyle : Style
        {
            string big;
            public BigTextStyle() { }
            public BigTextStyle(Builder builder) { }
            public BigTextStyle BigText(string cs) { big = cs; return this; }
            public BigTextStyle BigText(Java.Lang.ICharSequence cs) { big = cs?.ToString(); return this; }
            public BigTextStyle SetBigContentTitle(string title) => this;
            public BigTextStyle SetSummaryText(string text) => this;
            internal override void Apply(Android.App.Notification n) => n.BigText = big;
        }

        public interface IExtender { }

        public class WearableExtender : Java.Lang.Object, IExtender
        {
            public WearableExtender() { }
            public WearableExtender SetBackground(Android.Graphics.Bitmap background) => this;
            public WearableExtender SetHintHideIcon(bool hint) => this;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, text;
            Style style;
            Android.App.PendingIntent content;
            bool autoCancel;
            public Builder(Context context) { this.context = context; }
            public Builder(Context context, string channelId) { this.context = context; }
            public Builder SetContentTitle(string t) { title = t; return this; }
            public Builder SetContentTitle(Java.Lang.ICharSequence t) { title = t?.ToString(); return this; }
            public Builder SetContentText(string t) { text = t; return this; }
            public Builder SetContentText(Java.Lang.ICharSequence t) { text = t?.ToString(); return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetAutoCancel(bool a) { autoCancel = a; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { content = intent; return this; }
            public Builder SetDefaults(int defaults) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetTicker(string ticker) => this;
            public Builder SetChannelId(string channelId) => this;
            public Builder SetCategory(string category) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetStyle(Style s) { style = s; return this; }
            public Builder Extend(IExtender extender) => this;
            public Android.App.Notification Build()
            {
                var n = new Android.App.Notification { Title = title, Text = text, ContentIntentInternal = content, AutoCancelInternal = autoCancel };
                style?.Apply(n);
                return n;
            }
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Android.App.Notification notification) => Host.Notify(null, id, notification);
        public void Notify(string tag, int id, Android.App.Notification notification) => Host.Notify(tag, id, notification);
        public void Cancel(int id) => Host.CancelNotification(null, id);
        public void CancelAll() => Host.CancelNotification(null, null);
        public bool AreNotificationsEnabled() => true;
    }
}
