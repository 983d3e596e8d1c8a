// Stand-in for Mono.Android's framework fragments (Android.App.Fragment, DialogFragment, FragmentManager,
// FragmentTransaction), run by the shared fragment machinery of the device stand-in.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

    public class Fragment : Java.Lang.Object, IFragmentCore
    {
        readonly FragmentCoreData core = new FragmentCoreData();
        FragmentCoreData IFragmentCore.Core => core;
        Activity activity;

        public Fragment() { }

        public Activity Activity => activity;
        public Context Context => activity;
        public Bundle Arguments { get; set; }
        public View View => core.View;
        public bool IsAdded => core.Added && activity != null;
        public bool IsVisible => IsAdded && !core.Hidden && core.View != null;
        public bool IsHidden => core.Hidden;
        public bool IsResumed => core.State == FragmentState.Resumed;
        public bool IsDetached => core.Detached;
        public bool IsRemoving => core.Removing;
        public string Tag => core.Tag;
        public int Id => core.ContainerId;
        public Android.Content.Res.Resources Resources => (activity ?? Host.AppContext).Resources;
        public FragmentManager FragmentManager => core.Manager == null ? null : new FragmentManager(core.Manager);
        public FragmentManager ChildFragmentManager => new FragmentManager(core.Child ??= new FragmentManagerCore(() => activity, id => core.View?.FindViewById(id)) { HostState = core.State, Owner = this });
        public bool HasOptionsMenu { get => core.HasOptionsMenu; set { core.HasOptionsMenu = value; Host.InvalidateMenu(); } }
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public virtual bool UserVisibleHint { get => core.UserVisibleHint; set => core.UserVisibleHint = value; }
        public virtual void SetMenuVisibility(bool menuVisible) => core.MenuVisible = menuVisible;
        public string GetString(int resId) => Resources.GetString(resId);
        public void StartActivity(Intent intent) => activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => activity.StartActivityForResult(intent, requestCode);

        public virtual void OnAttach(Context context) { }
        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        void IFragmentCore.CoreAttach(Context context) { activity = context as Activity; OnAttach(context); if (activity != null) OnAttach(activity); }
        void IFragmentCore.CoreCreate() => OnCreate(null);
        View IFragmentCore.CoreCreateView(LayoutInflater inflater, ViewGroup container) => CreateViewCore(inflater, container);
        internal virtual View CreateViewCore(LayoutInflater inflater, ViewGroup container) => OnCreateView(inflater, container, null);
        void IFragmentCore.CoreViewCreated(View view) => OnViewCreated(view, null);
        void IFragmentCore.CoreActivityCreated() => OnActivityCreated(null);
        void IFragmentCore.CoreStart() => OnStart();
        void IFragmentCore.CoreResume() => OnResume();
        void IFragmentCore.CorePause() => OnPause();
        void IFragmentCore.CoreStop() => OnStop();
        void IFragmentCore.CoreDestroyView() => OnDestroyView();
        void IFragmentCore.CoreDestroy() => OnDestroy();
        void IFragmentCore.CoreDetach() { OnDetach(); activity = null; }
        void IFragmentCore.CoreHiddenChanged(bool hidden) => OnHiddenChanged(hidden);
        void IFragmentCore.CoreCreateOptionsMenu(IMenu menu, MenuInflater inflater) => OnCreateOptionsMenu(menu, inflater);
        void IFragmentCore.CorePrepareOptionsMenu(IMenu menu) => OnPrepareOptionsMenu(menu);
        bool IFragmentCore.CoreOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        public const int StyleNormal = 0, StyleNoTitle = 1, StyleNoFrame = 2, StyleNoInput = 3;
        Dialog dialog;
        bool dismissed;

        public DialogFragment() { }
        public Dialog Dialog => dialog;
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public int Theme { get; private set; }
        public void SetStyle(int style, int theme) => Theme = theme;
        public void SetStyle(DialogFragmentStyle style, int theme) => Theme = theme;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void OnDismiss(IDialogInterface dialog) { if (!dismissed) DismissInternal(); }
        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag) { dismissed = false; return transaction.Add(this, tag).Commit(); }

        public virtual void Dismiss() => DismissInternal();
        public virtual void DismissAllowingStateLoss() => DismissInternal();

        void DismissInternal()
        {
            if (dismissed) return;
            dismissed = true;
            dialog?.Dismiss();
            var m = FragmentManager;
            m?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        internal override View CreateViewCore(LayoutInflater inflater, ViewGroup container)
        {
            dialog = OnCreateDialog(null);
            if (dialog != null)
            {
                dialog.SetCancelable(Cancelable);
                dialog.OnDismissInternal = () => OnDismiss(dialog);
            }
            var v = OnCreateView(inflater, container, null);
            if (v != null && dialog != null) dialog.SetContentView(v);
            return v;
        }

        public override void OnStart() { base.OnStart(); if (!dismissed) dialog?.Show(); }
        public override void OnStop() { base.OnStop(); dialog?.Hide(); }
        public override void OnDestroyView() { base.OnDestroyView(); if (dialog != null) { dialog.OnDismissInternal = null; dialog.Dismiss(); dialog = null; } }
    }

    public interface IBackStackEntry { string Name { get; } int Id { get; } }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentManagerCore Core;
        internal FragmentManager(FragmentManagerCore core) { Core = core; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Core);
        public int BackStackEntryCount => Core.BackStack.Count;
        public bool ExecutePendingTransactions() => Core.ExecutePending();
        public void PopBackStack() => Core.PopBackStack(null, -1, false);
        public bool PopBackStackImmediate() => Core.PopBackStackImmediate(null, -1, false);
        public Fragment FindFragmentByTag(string tag) => Core.FindByTag(tag) as Fragment;
        public Fragment FindFragmentById(int id) => Core.FindById(id) as Fragment;
        public override bool Equals(object obj) => obj is FragmentManager m && m.Core == Core;
        public override int GetHashCode() => Core.GetHashCode();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManagerCore core;
        readonly BackStackRecord record = new BackStackRecord();
        internal FragmentTransaction(FragmentManagerCore core) { this.core = core; }
        FragmentTransaction Op(OpKind kind, Fragment f, int container = 0, string tag = null) { record.Ops.Add(new FragmentOp { Kind = kind, Fragment = f, ContainerId = container, Tag = tag }); return this; }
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
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public int Commit() => core.Commit(record);
        public int CommitAllowingStateLoss() => core.Commit(record);
        public void CommitNow() => core.CommitNow(record);
        public void CommitNowAllowingStateLoss() => core.CommitNow(record);
    }
}
