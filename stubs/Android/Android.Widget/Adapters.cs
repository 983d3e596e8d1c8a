// Stand-in for Mono.Android's list adapters (BaseAdapter, ArrayAdapter) and Filter. Adapters tell the views
// showing them when their data changed; a Filter runs PerformFiltering on a worker thread and PublishResults on
// the UI thread, as on Android.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using AndroidStandIn;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Widget
{
    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Android.Database.DataSetObserver> observers = new List<Android.Database.DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual void RegisterDataSetObserver(Android.Database.DataSetObserver observer) { if (!observers.Contains(observer)) observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in observers.ToList()) o.OnInvalidated(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Host.ToJava(this[position]);
    }

    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        internal readonly List<object> items;
        List<object> original;
        readonly Context context;
        readonly int resource, textViewResourceId;
        int dropDownResource;
        bool notifyOnChange = true;
        Filter filter;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, (IList)null) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, (IList)null) { }
        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : this(context, resource, 0, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            this.context = context; this.resource = resource; this.textViewResourceId = textViewResourceId; dropDownResource = resource;
            items = objects == null ? new List<object>() : objects.Cast<object>().ToList();
        }

        public Context Context => context;
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => Host.ToJava(items[position]);
        internal object RawItem(int position) => items[position];
        public override long GetItemId(int position) => position;
        public void SetNotifyOnChange(bool notify) => notifyOnChange = notify;
        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        void Changed() { if (notifyOnChange) NotifyDataSetChanged(); }
        internal void AddRaw(object item) { (original ?? items).Add(item); if (original != null) items.Add(item); Changed(); }
        internal void InsertRaw(object item, int index) { (original ?? items).Insert(index, item); Changed(); }
        internal void RemoveRaw(object item) { original?.Remove(item); items.Remove(item); Changed(); }
        public void Clear() { original?.Clear(); items.Clear(); Changed(); }
        public void Add(Java.Lang.Object item) => AddRaw(item);
        public void AddAll(ICollection collection) { foreach (var o in collection) (original ?? items).Add(o); if (original != null) items.AddRange(collection.Cast<object>()); Changed(); }
        public void Insert(Java.Lang.Object item, int index) => InsertRaw(item, index);
        public void Remove(Java.Lang.Object item) => RemoveRaw(item);
        public int GetPosition(Java.Lang.Object item) => items.FindIndex(i => Equals(Host.ToJava(i), item) || Equals(i?.ToString(), item?.ToString()));

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateView(position, convertView, parent, resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateView(position, convertView, parent, dropDownResource);

        View CreateView(int position, View convertView, ViewGroup parent, int layout)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
            TextView text;
            if (textViewResourceId == 0)
                text = view as TextView ?? throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            else
                text = view.FindViewById<TextView>(textViewResourceId) ?? throw new Java.Lang.IllegalStateException("ArrayAdapter: no TextView with the given id in the item layout");
            var item = items[position];
            text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString() ?? "";
            return view;
        }

        public virtual Filter Filter => filter ??= new ArrayFilter(this);

        /// <summary>Android's prefix filter: an item matches when its text, or a word of it, starts with the constraint.</summary>
        sealed class ArrayFilter : Filter
        {
            readonly ArrayAdapter adapter;
            public ArrayFilter(ArrayAdapter adapter) { this.adapter = adapter; }
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                List<object> source;
                lock (adapter.items) { adapter.original ??= new List<object>(adapter.items); source = adapter.original.ToList(); }
                var results = new FilterResults();
                string prefix = constraint?.ToString().ToLowerInvariant() ?? "";
                var matched = prefix.Length == 0 ? source : source.Where(o =>
                {
                    string t = (o?.ToString() ?? "").ToLowerInvariant();
                    return t.StartsWith(prefix) || t.Split(' ').Any(w => w.StartsWith(prefix));
                }).ToList();
                results.Values = new JavaHolder(matched);
                results.Count = matched.Count;
                return results;
            }
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                var list = ((JavaHolder)results.Values).Value;
                adapter.items.Clear();
                adapter.items.AddRange(list);
                if (results.Count > 0) adapter.NotifyDataSetChanged(); else adapter.NotifyDataSetInvalidated();
            }
        }

        sealed class JavaHolder : Java.Lang.Object
        {
            public JavaHolder(List<object> value) { Value = value; }
            public List<object> Value { get; }
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects?.ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects?.ToList()) { }

        public new T GetItem(int position) => (T)RawItem(position);
        public void Add(T item) => AddRaw(item);
        public void AddAll(IEnumerable<T> collection) { foreach (var i in collection) AddRaw(i); }
        public void Insert(T item, int index) => InsertRaw(item, index);
        public void Remove(T item) => RemoveRaw(item);
        public int GetPosition(T item) => items.IndexOf(item);
        public void Sort(IComparer<T> comparer) { items.Sort((a, b) => comparer.Compare((T)a, (T)b)); NotifyDataSetChanged(); }
    }

    public abstract class Filter : Java.Lang.Object
    {
        public interface IFilterListener { void OnFilterComplete(int count); }

        public class FilterResults : Java.Lang.Object
        {
            public FilterResults() { }
            public int Count { get; set; }
            public Java.Lang.Object Values { get; set; }
        }

        int generation;

        protected Filter() { }
        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);
        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);
        public virtual Java.Lang.ICharSequence ConvertResultToStringFormatted(Java.Lang.Object resultValue) => resultValue == null ? new Java.Lang.String("") : new Java.Lang.String(resultValue.ToString());
        public string ConvertResultToString(Java.Lang.Object resultValue) => ConvertResultToStringFormatted(resultValue)?.ToString();

        public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint), null);
        public void InvokeFilter(Java.Lang.ICharSequence constraint) => InvokeFilter(constraint, null);

        /// <summary>Filters on a worker thread, then publishes on the UI thread (only the latest request publishes).</summary>
        public void InvokeFilter(Java.Lang.ICharSequence constraint, IFilterListener listener)
        {
            int g = System.Threading.Interlocked.Increment(ref generation);
            Task.Run(() =>
            {
                FilterResults results;
                try { results = PerformFiltering(constraint); }
                catch (Exception e) { Host.ReportCrash(e); results = null; }
                Host.Post(() =>
                {
                    if (g != generation) return;
                    PublishResults(constraint, results ?? new FilterResults());
                    listener?.OnFilterComplete(results?.Count ?? 0);
                });
            });
        }
    }
}
