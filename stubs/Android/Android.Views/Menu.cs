// Stand-in for Mono.Android's options menu types: IMenu/IMenuItem kept as plain lists, MenuInflater reading the
// app's Resources/menu/*.xml (ids, titles, visibility, action views and action layouts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidStandIn;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        ISubMenu AddSubMenu(string title);
        void Clear();
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        bool HasVisibleItems { get; }
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
        void Close();
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsActionViewExpanded { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        View ActionView { get; }
        Drawable Icon { get; }
        Intent Intent { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
        IMenuItem SetIntent(Intent intent);
        bool ExpandActionView();
        bool CollapseActionView();
    }

    internal sealed class StandInMenu : Java.Lang.Object, ISubMenu
    {
        readonly Context context;
        internal readonly List<StandInMenuItem> Items = new List<StandInMenuItem>();
        internal StandInMenu(Context context, IMenuItem owner = null) { this.context = context; Item = owner; }
        public IMenuItem Item { get; }

        internal StandInMenuItem AddItem(int groupId, int itemId, int order, string title)
        {
            var item = new StandInMenuItem(context, itemId, groupId, order, title);
            Items.Add(item);
            return item;
        }

        public IMenuItem Add(string title) => AddItem(0, 0, 0, title);
        public IMenuItem Add(int titleRes) => AddItem(0, 0, 0, context.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, string title) => AddItem(groupId, itemId, order, title);
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => AddItem(groupId, itemId, order, context.GetString(titleRes));
        public ISubMenu AddSubMenu(string title) { var item = AddItem(0, 0, 0, title); item.Sub = new StandInMenu(context, item); return item.Sub; }
        public void Clear() => Items.Clear();
        public IMenuItem FindItem(int id)
        {
            foreach (var i in Items)
            {
                if (i.ItemId == id) return i;
                var s = i.Sub?.FindItem(id);
                if (s != null) return s;
            }
            return null;
        }
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public bool HasVisibleItems => Items.Any(i => i.IsVisible);
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
        public void RemoveGroup(int groupId) => Items.RemoveAll(i => i.GroupId == groupId);
        public void SetGroupVisible(int group, bool visible) { foreach (var i in Items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
        public void SetGroupEnabled(int group, bool enabled) { foreach (var i in Items.Where(i => i.GroupId == group)) i.SetEnabled(enabled); }
        public void Close() { }
        internal IEnumerable<StandInMenuItem> All() => Items.SelectMany(i => new[] { i }.Concat(i.Sub?.All() ?? Enumerable.Empty<StandInMenuItem>()));
    }

    internal sealed class StandInMenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Context context;
        internal StandInMenu Sub;
        string title;
        internal StandInMenuItem(Context context, int id, int group, int order, string title)
        {
            this.context = context; ItemId = id; GroupId = group; Order = order; this.title = title;
        }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        internal string Title => title;
        internal int IconRes;
        internal ShowAsAction Show;
        public Java.Lang.ICharSequence TitleFormatted => title == null ? null : new Java.Lang.String(title);
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsActionViewExpanded { get; private set; }
        public bool HasSubMenu => Sub != null;
        public ISubMenu SubMenu => Sub;
        public View ActionView { get; private set; }
        public Drawable Icon { get; private set; }
        public Intent Intent { get; private set; }
        internal Android.Support.V4.View.MenuItemCompat.IOnActionExpandListener ExpandListener;
        public IMenuItem SetTitle(string t) { title = t; return this; }
        public IMenuItem SetTitle(int t) { title = context.GetString(t); return this; }
        public IMenuItem SetTitle(Java.Lang.ICharSequence t) { title = t?.ToString(); return this; }
        public IMenuItem SetIcon(int iconRes) { IconRes = iconRes; Icon = iconRes == 0 ? null : Drawable.FromResource(iconRes); return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool c) { IsChecked = c; return this; }
        public IMenuItem SetCheckable(bool c) { IsCheckable = c; return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public IMenuItem SetActionView(int resId) { ActionView = LayoutInflater.From(context).Inflate(resId, null); return this; }
        public void SetShowAsAction(ShowAsAction a) => Show = a;
        public IMenuItem SetShowAsActionFlags(ShowAsAction a) { Show = a; return this; }
        public IMenuItem SetIntent(Intent intent) { Intent = intent; return this; }
        public bool ExpandActionView()
        {
            if (ActionView == null || IsActionViewExpanded) return false;
            if (ExpandListener != null && !ExpandListener.OnMenuItemActionExpand(this)) return false;
            IsActionViewExpanded = true;
            return true;
        }
        public bool CollapseActionView()
        {
            if (!IsActionViewExpanded) return false;
            if (ExpandListener != null && !ExpandListener.OnMenuItemActionCollapse(this)) return false;
            IsActionViewExpanded = false;
            return true;
        }
        public override string ToString() => title ?? "";
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var root = AppResources.LoadXml("menu", menuRes, out _);
            if (menu is StandInMenu m) Fill(root, m, 0);
        }

        void Fill(XElement parent, StandInMenu menu, int groupId)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "group")
                {
                    int gid = AppResources.ResolveId((string)e.Attribute(AppResources.AndroidNs + "id"));
                    Fill(e, menu, gid);
                    if ((string)e.Attribute(AppResources.AndroidNs + "visible") == "false") menu.SetGroupVisible(gid, false);
                    continue;
                }
                if (e.Name.LocalName != "item") continue;
                string A(string name) => (string)e.Attribute(AppResources.AndroidNs + name) ?? e.Attributes().FirstOrDefault(a => a.Name.LocalName == name && a.Name.Namespace != AppResources.AndroidNs)?.Value;
                int id = AppResources.ResolveId(A("id"));
                int.TryParse(A("orderInCategory"), out int order);
                var item = menu.AddItem(groupId, id, order, AppResources.Resolve(A("title")));
                var icon = AppResources.ParseRef(A("icon"));
                if (icon != null) item.IconRes = AppResources.IdOf(icon.Value.kind, icon.Value.name);
                if (A("visible") == "false") item.SetVisible(false);
                if (A("enabled") == "false") item.SetEnabled(false);
                if (A("checkable") == "true") item.SetCheckable(true);
                if (A("checked") == "true") item.SetChecked(true);
                string show = A("showAsAction") ?? "";
                if (show.Contains("always")) item.Show |= ShowAsAction.Always;
                if (show.Contains("ifRoom")) item.Show |= ShowAsAction.IfRoom;
                if (show.Contains("collapseActionView")) item.Show |= ShowAsAction.CollapseActionView;
                string viewClass = A("actionViewClass");
                if (viewClass != null)
                {
                    var type = Inflater.ResolveViewType(viewClass);
                    if (type != null) item.SetActionView(Inflater.Construct(type, context, null));
                }
                string layout = A("actionLayout");
                var lr = AppResources.ParseRef(layout);
                if (lr != null) item.SetActionView(AppResources.IdOf("layout", lr.Value.name));
                var sub = e.Element("menu");
                if (sub != null) { item.Sub = new StandInMenu(context, item); Fill(sub, item.Sub, 0); }
            }
        }
    }
}
