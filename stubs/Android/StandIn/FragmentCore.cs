// Stand-in runtime part: the fragment machinery shared by Android.App.Fragment and the support Fragment —
// transactions (add/replace/remove/hide/show/attach/detach), the back stack, and moving each fragment through
// its lifecycle (OnAttach..OnResume and back) as its host (activity or parent fragment) moves.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace AndroidStandIn
{
    internal static class FragmentState
    {
        internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
    }

    internal interface IFragmentCore
    {
        FragmentCoreData Core { get; }
        void CoreAttach(Context context);
        void CoreCreate();
        View CoreCreateView(LayoutInflater inflater, ViewGroup container);
        void CoreViewCreated(View view);
        void CoreActivityCreated();
        void CoreStart();
        void CoreResume();
        void CorePause();
        void CoreStop();
        void CoreDestroyView();
        void CoreDestroy();
        void CoreDetach();
        void CoreHiddenChanged(bool hidden);
        void CoreCreateOptionsMenu(IMenu menu, MenuInflater inflater);
        void CorePrepareOptionsMenu(IMenu menu);
        bool CoreOptionsItemSelected(IMenuItem item);
    }

    internal sealed class FragmentCoreData
    {
        internal int State;
        internal int ContainerId;
        internal ViewGroup ContainerView;
        internal string Tag;
        internal bool Hidden, Detached, Removing;
        internal FragmentManagerCore Manager;
        internal FragmentManagerCore Child;
        internal View View;
        internal bool Added;
        internal bool HasOptionsMenu, MenuVisible = true;
        internal bool UserVisibleHint = true;
    }

    internal enum OpKind { Add, Replace, Remove, Hide, Show, Detach, Attach }

    internal sealed class FragmentOp
    {
        internal OpKind Kind;
        internal IFragmentCore Fragment;
        internal int ContainerId;
        internal ViewGroup ContainerView;
        internal string Tag;
        internal List<IFragmentCore> Replaced = new List<IFragmentCore>();
    }

    internal sealed class BackStackRecord
    {
        internal readonly List<FragmentOp> Ops = new List<FragmentOp>();
        internal bool AddToBackStack;
        internal string Name;
        internal int Id = -1;
        internal bool Committed;
    }

    internal sealed class FragmentManagerCore
    {
        readonly Func<Context> context;
        readonly Func<int, View> findView;
        internal readonly List<IFragmentCore> Added = new List<IFragmentCore>();
        internal readonly List<BackStackRecord> BackStack = new List<BackStackRecord>();
        readonly List<BackStackRecord> pending = new List<BackStackRecord>();
        internal int HostState;
        internal object Owner;
        int nextId;
        bool executing;
        internal event Action BackStackChanged;

        internal FragmentManagerCore(Func<Context> context, Func<int, View> findView)
        {
            this.context = context;
            this.findView = findView;
        }

        internal int Commit(BackStackRecord r)
        {
            if (r.Committed) throw new Java.Lang.IllegalStateException("commit already called");
            r.Committed = true;
            if (r.AddToBackStack) r.Id = nextId++;
            lock (pending) pending.Add(r);
            Host.Post(() => ExecutePending());
            return r.Id;
        }

        internal void CommitNow(BackStackRecord r)
        {
            if (r.AddToBackStack) throw new Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
            r.Committed = true;
            ExecutePending();
            Run(r);
        }

        internal bool ExecutePending()
        {
            if (executing) return false;
            bool any = false;
            while (true)
            {
                BackStackRecord r;
                lock (pending) { if (pending.Count == 0) break; r = pending[0]; pending.RemoveAt(0); }
                any = true;
                Run(r);
            }
            return any;
        }

        void Run(BackStackRecord r)
        {
            executing = true;
            try
            {
                foreach (var op in r.Ops) Forward(op, r.AddToBackStack);
                if (r.AddToBackStack) { BackStack.Add(r); BackStackChanged?.Invoke(); }
            }
            finally { executing = false; }
            Host.InvalidateMenu();
        }

        void Forward(FragmentOp op, bool keep)
        {
            var f = op.Fragment;
            switch (op.Kind)
            {
                case OpKind.Add:
                    AddFragment(f, op.ContainerId, op.ContainerView, op.Tag);
                    break;
                case OpKind.Replace:
                    op.Replaced.Clear();
                    foreach (var old in Added.Where(o => o != f && o.Core.ContainerId == op.ContainerId && (op.ContainerView == null || o.Core.ContainerView == op.ContainerView)).ToList())
                    {
                        op.Replaced.Add(old);
                        RemoveFragment(old, keep);
                    }
                    AddFragment(f, op.ContainerId, op.ContainerView, op.Tag);
                    break;
                case OpKind.Remove:
                    RemoveFragment(f, keep);
                    break;
                case OpKind.Hide: SetHidden(f, true); break;
                case OpKind.Show: SetHidden(f, false); break;
                case OpKind.Detach:
                    if (!f.Core.Detached) { f.Core.Detached = true; MoveToState(f, Math.Min(f.Core.State, FragmentState.Created)); }
                    break;
                case OpKind.Attach:
                    if (f.Core.Detached) { f.Core.Detached = false; MoveToState(f, HostState); }
                    break;
            }
        }

        void Reverse(FragmentOp op)
        {
            var f = op.Fragment;
            switch (op.Kind)
            {
                case OpKind.Add:
                    RemoveFragment(f, false);
                    break;
                case OpKind.Replace:
                    RemoveFragment(f, false);
                    foreach (var old in op.Replaced) AddFragment(old, old.Core.ContainerId, old.Core.ContainerView, old.Core.Tag);
                    break;
                case OpKind.Remove:
                    AddFragment(f, f.Core.ContainerId, f.Core.ContainerView, f.Core.Tag);
                    break;
                case OpKind.Hide: SetHidden(f, false); break;
                case OpKind.Show: SetHidden(f, true); break;
                case OpKind.Detach: f.Core.Detached = false; MoveToState(f, HostState); break;
                case OpKind.Attach: f.Core.Detached = true; MoveToState(f, Math.Min(f.Core.State, FragmentState.Created)); break;
            }
        }

        void AddFragment(IFragmentCore f, int containerId, ViewGroup containerView, string tag)
        {
            if (Added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
            f.Core.ContainerId = containerId;
            f.Core.ContainerView = containerView;
            if (tag != null) f.Core.Tag = tag;
            f.Core.Manager = this;
            f.Core.Added = true;
            f.Core.Removing = false;
            f.Core.Detached = false;
            Added.Add(f);
            MoveToState(f, HostState);
        }

        void RemoveFragment(IFragmentCore f, bool keepInstance)
        {
            if (!Added.Remove(f)) return;
            f.Core.Added = false;
            f.Core.Removing = true;
            MoveToState(f, keepInstance ? Math.Min(f.Core.State, FragmentState.Created) : FragmentState.Initializing);
        }

        void SetHidden(IFragmentCore f, bool hidden)
        {
            if (f.Core.Hidden == hidden) return;
            f.Core.Hidden = hidden;
            if (f.Core.View != null) f.Core.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.CoreHiddenChanged(hidden);
        }

        internal void DispatchState(int state)
        {
            HostState = state;
            var list = Added.ToList();
            if (state < HostStatePrevious) list.Reverse();
            HostStatePrevious = state;
            foreach (var f in list)
                if (Added.Contains(f)) MoveToState(f, f.Core.Detached ? Math.Min(state, FragmentState.Created) : state);
        }
        int HostStatePrevious;

        internal void MoveToState(IFragmentCore f, int target)
        {
            var c = f.Core;
            if (!c.Added && target > FragmentState.Created && !c.Removing) target = FragmentState.Created;
            while (c.State < target)
            {
                switch (c.State)
                {
                    case FragmentState.Initializing:
                        f.CoreAttach(context());
                        f.CoreCreate();
                        c.State = FragmentState.Created;
                        c.Child?.DispatchState(FragmentState.Created);
                        break;
                    case FragmentState.Created:
                        if (c.Detached) return;
                        ViewGroup container = null;
                        if (c.ContainerView != null) container = c.ContainerView;
                        else if (c.ContainerId != 0)
                        {
                            container = findView(c.ContainerId) as ViewGroup;
                            if (container == null)
                                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + c.ContainerId.ToString("x") + " (" + (AppResources.NameOf(c.ContainerId) ?? "unknown") + ") for fragment " + f.GetType().Name);
                        }
                        var view = f.CoreCreateView(LayoutInflater.From(context()), container);
                        c.View = view;
                        if (view != null)
                        {
                            if (container != null)
                            {
                                if (view.Parent is ViewGroup p) p.RemoveView(view);
                                container.AddView(view);
                            }
                            if (c.Hidden) view.Visibility = ViewStates.Gone;
                            f.CoreViewCreated(view);
                        }
                        f.CoreActivityCreated();
                        c.State = FragmentState.ActivityCreated;
                        c.Child?.DispatchState(FragmentState.ActivityCreated);
                        break;
                    case FragmentState.ActivityCreated:
                        f.CoreStart();
                        c.State = FragmentState.Started;
                        c.Child?.DispatchState(FragmentState.Started);
                        break;
                    case FragmentState.Started:
                        f.CoreResume();
                        c.State = FragmentState.Resumed;
                        c.Child?.DispatchState(FragmentState.Resumed);
                        break;
                }
            }
            while (c.State > target)
            {
                switch (c.State)
                {
                    case FragmentState.Resumed:
                        c.Child?.DispatchState(FragmentState.Started);
                        f.CorePause();
                        c.State = FragmentState.Started;
                        break;
                    case FragmentState.Started:
                        c.Child?.DispatchState(FragmentState.ActivityCreated);
                        f.CoreStop();
                        c.State = FragmentState.ActivityCreated;
                        break;
                    case FragmentState.ActivityCreated:
                        c.Child?.DispatchState(FragmentState.Created);
                        f.CoreDestroyView();
                        if (c.View?.Parent is ViewGroup parent) parent.RemoveView(c.View);
                        c.View = null;
                        c.State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        c.Child?.DispatchState(FragmentState.Initializing);
                        f.CoreDestroy();
                        f.CoreDetach();
                        c.State = FragmentState.Initializing;
                        c.Manager = null;
                        break;
                }
            }
        }

        internal bool PopBackStackImmediate(string name, int id, bool inclusive)
        {
            ExecutePending();
            if (BackStack.Count == 0) return false;
            int index = BackStack.Count - 1;
            if (name != null || id >= 0)
            {
                index = BackStack.FindLastIndex(r => name != null ? r.Name == name : r.Id == id);
                if (index < 0) return false;
                if (!inclusive) index++;
                if (index >= BackStack.Count) return false;
            }
            else if (inclusive) index = 0;
            while (BackStack.Count > index)
            {
                var r = BackStack[BackStack.Count - 1];
                BackStack.RemoveAt(BackStack.Count - 1);
                executing = true;
                try { for (int i = r.Ops.Count - 1; i >= 0; i--) Reverse(r.Ops[i]); }
                finally { executing = false; }
            }
            BackStackChanged?.Invoke();
            Host.InvalidateMenu();
            return true;
        }

        internal void PopBackStack(string name, int id, bool inclusive) => Host.Post(() => PopBackStackImmediate(name, id, inclusive));

        internal IFragmentCore FindByTag(string tag) =>
            Added.LastOrDefault(f => f.Core.Tag == tag) ?? BackStack.SelectMany(r => r.Ops).Select(o => o.Fragment).LastOrDefault(f => f.Core.Tag == tag && f.Core.State > 0);

        internal IFragmentCore FindById(int id) => Added.LastOrDefault(f => f.Core.ContainerId == id);

        /// <summary>Fragments shown now, with their children, for menus and the screen.</summary>
        internal IEnumerable<IFragmentCore> Active()
        {
            foreach (var f in Added.ToList())
            {
                if (f.Core.Hidden || f.Core.Detached || f.Core.State < FragmentState.Created) continue;
                yield return f;
                if (f.Core.Child != null) foreach (var c in f.Core.Child.Active()) yield return c;
            }
        }
    }
}
