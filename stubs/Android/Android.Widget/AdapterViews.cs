// Stand-in for Mono.Android's adapter views (ListView, GridView, Spinner, AutoCompleteTextView): after the adapter
// is set or changes, a layout pass on the UI thread asks the adapter for a view of each item (GetView), as
// Android does when the list is shown. Item clicks and selections are fired by the device host (Pick).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup, ILayoutPass
    {
        public const int InvalidPosition = -1;

        public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }
        public interface IOnItemLongClickListener { bool OnItemLongClick(AdapterView parent, View view, int position, long id); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public View EmptyView { get; set; }

        internal abstract IAdapter RawAdapter { get; }
        public int Count => RawAdapter?.Count ?? 0;
        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter == null || position < 0 || position >= RawAdapter.Count ? null : RawAdapter.GetItem(position);
        public long GetItemIdAtPosition(int position) => RawAdapter == null || position < 0 || position >= RawAdapter.Count ? long.MinValue : RawAdapter.GetItemId(position);
        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;
        public Java.Lang.Object SelectedItem => GetItemAtPosition(SelectedItemPosition);
        public virtual View SelectedView => null;
        public abstract void SetSelection(int position);
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Math.Max(0, Count - 1);
        public int GetPositionForView(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
                if (v.Parent == this) return IndexOfChild(v);
            return InvalidPosition;
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool handled = false;
            if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); handled = true; }
            if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); handled = true; }
            return handled;
        }

        internal void FireItemSelected(View view, int position)
        {
            if (position < 0)
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                return;
            }
            long id = GetItemIdAtPosition(position);
            OnItemSelectedListener?.OnItemSelected(this, view, position, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }

        // ---- the layout pass ----
        sealed class Observer : Android.Database.DataSetObserver
        {
            readonly AdapterView owner;
            public Observer(AdapterView owner) { this.owner = owner; }
            public override void OnChanged() => Host.RequestLayout(owner);
            public override void OnInvalidated() => Host.RequestLayout(owner);
        }
        Observer observer;
        IAdapter observed;

        internal void Observe(IAdapter adapter)
        {
            if (observed != null && observer != null) observed.UnregisterDataSetObserver(observer);
            observed = adapter;
            observer ??= new Observer(this);
            adapter?.RegisterDataSetObserver(observer);
            Host.RequestLayout(this);
        }

        /// <summary>Makes one view per item (up to a bound), as the list shows them.</summary>
        void ILayoutPass.PerformLayoutPass() => DoLayout();
        internal virtual void DoLayout()
        {
            RemoveAllViews();
            var a = RawAdapter;
            if (a == null) return;
            int n = Math.Min(a.Count, Host.MaxItemViews);
            for (int i = 0; i < n; i++)
            {
                var v = a.GetView(i, null, this);
                if (v == null) continue;
                if (v.Parent is ViewGroup old) old.RemoveView(v);
                AddView(v);
            }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public abstract T Adapter { get; set; }
        internal override IAdapter RawAdapter => Adapter;
    }

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IListAdapter adapter;
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override IListAdapter Adapter { get => adapter; set { adapter = value; Observe(value); } }
        public override void SetSelection(int position) { SelectedItemPosition = position; }
        public ChoiceMode ChoiceMode { get; set; }
        public int CheckedItemPosition { get; private set; } = InvalidPosition;
        public void SetItemChecked(int position, bool value) { if (value) CheckedItemPosition = position; else if (CheckedItemPosition == position) CheckedItemPosition = InvalidPosition; }
        public bool TextFilterEnabled { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbarEnabled { get; set; }
        public void SmoothScrollToPosition(int position) { }
        public void SetSelectionFromTop(int position, int y) => SetSelection(position);
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) CheckedItemPosition = position;
            return base.PerformItemClick(view, position, id);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            var r = AppResources.ParseRef(a.GetRaw("entries", true));
            if (r != null) Adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleListItem1, AppResources.GetStringArrayByName(r.Value.name) ?? new string[0]);
        }
        public int DividerHeight { get; set; } = 1;
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public void AddHeaderView(View v) { }
        public void AddFooterView(View v) { }
        public int HeaderViewsCount => 0;
        public int FooterViewsCount => 0;
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int NumColumns { get; set; } = 1;
        public void SetNumColumns(int n) => NumColumns = n;
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter adapter;
        int shownSelection = -2;
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override void ApplyAttributes(XmlAttributeSet a)
        {
            base.ApplyAttributes(a);
            var r = AppResources.ParseRef(a.GetRaw("entries", true));
            if (r != null) Adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleSpinnerItem, AppResources.GetStringArrayByName(r.Value.name) ?? new string[0]);
        }

        public override ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : InvalidPosition;
                shownSelection = -2;
                Observe(value);
            }
        }

        public override void SetSelection(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count) return;
            SelectedItemPosition = position;
            Host.RequestLayout(this);
        }
        public void SetSelection(int position, bool animate) => SetSelection(position);
        public override View SelectedView => ChildCount > 0 ? GetChildAt(0) : null;

        /// <summary>Shows the selected item's view; a new selection is reported to the listener, as Android does after layout.</summary>
        internal override void DoLayout()
        {
            RemoveAllViews();
            if (adapter == null) return;
            if (SelectedItemPosition >= adapter.Count) SelectedItemPosition = adapter.Count - 1;
            if (SelectedItemPosition < 0 && adapter.Count > 0) SelectedItemPosition = 0;
            View v = null;
            if (SelectedItemPosition >= 0)
            {
                v = adapter.GetView(SelectedItemPosition, null, this);
                if (v != null) { if (v.Parent is ViewGroup old) old.RemoveView(v); AddView(v); }
            }
            if (shownSelection != SelectedItemPosition)
            {
                shownSelection = SelectedItemPosition;
                FireItemSelected(v, SelectedItemPosition);
            }
        }

        /// <summary>Texts of the drop-down items (for the screen print).</summary>
        internal IEnumerable<string> ItemTexts()
        {
            if (adapter == null) yield break;
            int n = Math.Min(adapter.Count, Host.MaxItemViews);
            for (int i = 0; i < n; i++)
            {
                View v = null;
                try { v = adapter.GetDropDownView(i, null, this); } catch (Exception) { }
                yield return v == null ? adapter.GetItem(i)?.ToString() : ScreenPrinter.TextOf(v);
            }
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public string Prompt { get; set; }
        public int DropDownWidth { get; set; }
        public void SetPopupBackgroundResource(int resId) { }
        internal override void Tap() { PerformClick(); }
    }

    public class AutoCompleteTextView : EditText, ILayoutPass
    {
        IListAdapter adapter;
        bool blockCompletion;
        readonly List<View> dropDown = new List<View>();

        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, Android.Content.Res.Resources.Theme popupTheme) : base(context, attrs) { }
        protected AutoCompleteTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        sealed class Observer : Android.Database.DataSetObserver
        {
            readonly AutoCompleteTextView owner;
            public Observer(AutoCompleteTextView owner) { this.owner = owner; }
            public override void OnChanged() { if (owner.IsPopupShowing || owner.pendingShow) Host.RequestLayout(owner); }
        }
        Observer observer;
        bool pendingShow;

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null && observer != null) adapter.UnregisterDataSetObserver(observer);
                adapter = value;
                observer ??= new Observer(this);
                adapter?.RegisterDataSetObserver(observer);
                // as on Android, a drop-down on screen shows the new adapter's rows
                if (IsPopupShowing) Host.RequestLayout(this);
            }
        }

        public void SetAdapter<T>(T adapter) where T : IListAdapter, IFilterable => Adapter = adapter;

        public int Threshold { get; set; } = 2;
        public int DropDownHeight { get; set; }
        public int DropDownWidth { get; set; }
        public int ListSelection { get; set; }
        public bool IsPopupShowing { get; private set; }
        public AdapterView.IOnItemClickListener OnItemClickListener { get; set; }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;
        public void SetOnItemClickListener(AdapterView.IOnItemClickListener l) => OnItemClickListener = l;
        internal IReadOnlyList<View> DropDownViews => dropDown;

        public virtual bool EnoughToFilter() => (Text?.Length ?? 0) >= Threshold;

        internal override void OnTextSet(string oldText, string newText)
        {
            if (blockCompletion) return;
            if (EnoughToFilter())
            {
                if (adapter is IFilterable f && f.Filter != null)
                {
                    pendingShow = true;
                    f.Filter.InvokeFilter(new Java.Lang.String(newText), new FilterDone(this));
                }
            }
            else DismissDropDown();
        }

        sealed class FilterDone : Java.Lang.Object, Filter.IFilterListener
        {
            readonly AutoCompleteTextView owner;
            public FilterDone(AutoCompleteTextView owner) { this.owner = owner; }
            public void OnFilterComplete(int count)
            {
                owner.pendingShow = false;
                if (count > 0 && owner.EnoughToFilter() && owner.IsFocused) owner.ShowDropDown(); else owner.DismissDropDown();
            }
        }

        public void ShowDropDown() { IsPopupShowing = true; Host.RequestLayout(this); }
        public void DismissDropDown() { IsPopupShowing = false; dropDown.Clear(); }
        public void PerformCompletion() { if (IsPopupShowing && adapter != null && adapter.Count > 0) PerformCompletion(0); }

        void ILayoutPass.PerformLayoutPass() => DoLayout();
        internal void DoLayout()
        {
            dropDown.Clear();
            if (!IsPopupShowing || adapter == null) return;
            int n = Math.Min(adapter.Count, Host.MaxItemViews);
            for (int i = 0; i < n; i++)
            {
                var v = adapter.GetView(i, null, null);
                if (v != null) dropDown.Add(v);
            }
        }

        /// <summary>The user picks a drop-down row: the text becomes the item's text, then ItemClick fires.</summary>
        internal void PerformCompletion(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count) throw new ArgumentOutOfRangeException(nameof(position), "no drop-down item " + position);
            var item = adapter.GetItem(position);
            View view = position < dropDown.Count ? dropDown[position] : null;
            blockCompletion = true;
            try
            {
                string text = adapter is IFilterable f && f.Filter != null ? f.Filter.ConvertResultToString(item) : item?.ToString();
                Text = text ?? "";
            }
            finally { blockCompletion = false; }
            long id = adapter.GetItemId(position);
            OnItemClickListener?.OnItemClick(null, view, position, id);
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, view, position, id));
            DismissDropDown();
        }
    }

    public class MultiAutoCompleteTextView : AutoCompleteTextView
    {
        public MultiAutoCompleteTextView(Context context) : base(context) { }
        public MultiAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
