// Stand-in runtime part: prints what the device's screen shows as text, one view per line:
//   [id] Type "text" (state)
// with list/recycler items as "- #n" lines followed by their views, then open dialogs with their buttons, and
// what happened since the last user action (toasts, intents sent to other apps, notifications, web loads, crashes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace AndroidStandIn
{
    internal static class ScreenPrinter
    {
        internal static string IdName(int id) => id == View.NoId || id == 0 ? null : (AppResources.NameOf(id) ?? ("0x" + id.ToString("x")));

        /// <summary>Views on screen under a root, depth first (hidden views, other pager pages and closed drawers left out).</summary>
        internal static IEnumerable<View> Visible(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            if (Android.Support.Design.Widget.BottomSheetBehavior.IsSheetHidden(v)) yield break;
            yield return v;
            if (v is AutoCompleteTextView actv && actv.IsPopupShowing)
                foreach (var d in actv.DropDownViews) foreach (var x in Visible(d)) yield return x;
            if (v is ViewGroup g)
                foreach (var c in g.Children.ToList())
                    if (g.IsChildShown(c))
                        foreach (var x in Visible(c)) yield return x;
        }

        /// <summary>Texts a view shows (its own or its visible text views'), joined by " | ".</summary>
        internal static string TextOf(View v)
        {
            var texts = Visible(v).OfType<TextView>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
            return texts.Count == 0 ? null : string.Join(" | ", texts);
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";

        internal static string Print()
        {
            var sb = new StringBuilder();
            var a = Host.TopActivity;
            if (a == null) sb.AppendLine("(no activity: the app is closed)");
            else
            {
                sb.AppendLine("activity " + a.GetType().Name);
                var toolbar = a.ActionBarToolbar;
                string title = toolbar != null ? toolbar.Title : (a as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar.Title ?? a.Title;
                if (title != null) sb.AppendLine("title " + Q(title));
                if (a.OptionsMenu != null)
                {
                    var items = a.OptionsMenu.All().Where(i => i.IsVisible).ToList();
                    if (items.Count > 0)
                        sb.AppendLine("menu " + string.Join(" ", items.Select(i => "[" + (IdName(i.ItemId) ?? "?") + "]" + (i.Title != null ? " " + Q(i.Title) : "") + (i.IsEnabled ? "" : " (disabled)") + (i.IsActionViewExpanded ? " (expanded)" : ""))));
                    foreach (var i in items.Where(i => i.ActionView != null && (i.IsActionViewExpanded || (i.Show & ShowAsAction.CollapseActionView) == 0)))
                        PrintTree(sb, i.ActionView, 1);
                }
                PrintTree(sb, a.Window.DecorView, 0);
            }
            List<Dialog> dialogs;
            lock (Host.Gate) dialogs = Host.Dialogs.ToList();
            foreach (var d in dialogs)
            {
                sb.AppendLine("dialog" + (d.TitleText != null ? " " + Q(d.TitleText) : ""));
                if (d is AlertDialog ad)
                {
                    if (ad.MessageText != null) sb.AppendLine("  message " + Q(ad.MessageText));
                    if (ad.Items != null) for (int i = 0; i < ad.Items.Length; i++) sb.AppendLine("  - #" + i + " " + Q(ad.Items[i]));
                    if (d is DatePickerDialog dp) sb.AppendLine("  date " + dp.DatePicker.DateTime.ToString("yyyy-MM-dd"));
                }
                PrintTree(sb, d.Window.DecorView, 1);
                if (d.Buttons.Count > 0) sb.AppendLine("  buttons " + string.Join(" ", d.Buttons.OrderBy(b => b.which).Select(b => "[" + b.text + "]")));
            }
            List<(int seq, string text)> events;
            lock (Host.Gate) events = Host.Events.Where(e => e.seq == Host.Mark).ToList();
            foreach (var e in events) sb.AppendLine(e.text);
            lock (Host.Gate)
                foreach (var n in Host.ActiveNotifications) sb.AppendLine("status-bar notification #" + n.id + ": " + n.n);
            return sb.ToString();
        }

        static void PrintTree(StringBuilder sb, View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (Android.Support.Design.Widget.BottomSheetBehavior.IsSheetHidden(v)) return;
            string line = Line(v);
            int childDepth = depth;
            if (line != null) { sb.Append(' ', depth * 2).AppendLine(line); childDepth = depth + 1; }

            if (v is AbsSpinner spinner)
            {
                var items = spinner.ItemTexts().ToList();
                if (items.Count > 0) sb.Append(' ', childDepth * 2).AppendLine("items " + string.Join(" | ", items.Select(Q)));
                return;
            }
            if (v is Android.Support.Design.Widget.TabLayout tabs)
            {
                var labels = tabs.Tabs.Select((t, i) => (i == tabs.SelectedTabPosition ? "[*" : "[") + t.Label + (i == tabs.SelectedTabPosition ? "*]" : "]"));
                sb.Append(' ', childDepth * 2).AppendLine("tabs " + string.Join(" ", labels));
            }
            if (v is Android.Gms.Maps.MapView map && map.Map != null)
            {
                foreach (var (m, i) in map.Map.Markers.Select((m, i) => (m, i)))
                    sb.Append(' ', childDepth * 2).AppendLine("- marker #" + i + " " + Q(m.Title) + (string.IsNullOrEmpty(m.Snippet) ? "" : " " + Q(m.Snippet)) + " at " + m.Position?.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + m.Position?.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (map.Map.Polylines.Count > 0) sb.Append(' ', childDepth * 2).AppendLine("polylines " + string.Join(" ", map.Map.Polylines.Select(p => p.Points.Count + " points")));
                if (map.Map.InfoWindow != null) PrintTree(sb, map.Map.InfoWindow, childDepth);
            }
            if (v is AutoCompleteTextView actv && actv.IsPopupShowing)
            {
                int i = 0;
                foreach (var item in actv.DropDownViews) PrintItem(sb, item, i++, childDepth);
            }
            if (v is ViewGroup g)
            {
                bool isList = v is AdapterView || v is Android.Support.V7.Widget.RecyclerView;
                int index = 0;
                foreach (var c in g.Children.ToList())
                {
                    if (!g.IsChildShown(c)) { index++; continue; }
                    if (isList) PrintItem(sb, c, index, childDepth);
                    else PrintTree(sb, c, childDepth);
                    index++;
                }
            }
        }

        static void PrintItem(StringBuilder sb, View item, int index, int depth)
        {
            if (item.Visibility != ViewStates.Visible) return;
            sb.Append(' ', depth * 2).AppendLine("- #" + index);
            PrintTree(sb, item, depth + 1);
        }

        static string Line(View v)
        {
            if (v.Id == Android.Resource.Id.Content && v.Parent != null && v.Parent.Parent == null) return null;
            string id = IdName(v.Id);
            string text = null;
            var state = new List<string>();
            switch (v)
            {
                case TextView tv:
                    text = tv.Text;
                    if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(tv.Hint)) state.Add("hint " + Q(tv.Hint));
                    if (tv.Error != null) state.Add("error " + Q(tv.Error));
                    if (tv is CompoundButton cb) state.Add(cb.Checked ? "checked" : "unchecked");
                    if (tv is CheckedTextView ct) state.Add(ct.Checked ? "checked" : "unchecked");
                    break;
                case ImageView iv:
                    if (iv.ImageUrl != null) state.Add("image " + iv.ImageUrl);
                    else if (iv.ImageResource != 0) state.Add("image @" + (AppResources.NameOf(iv.ImageResource) ?? iv.ImageResource.ToString()));
                    break;
                case RatingBar rb:
                    state.Add("rating " + rb.Rating.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case ProgressBar pb:
                    if (!pb.Indeterminate) state.Add("progress " + pb.Progress + "/" + pb.Max);
                    break;
                case Org.Adw.Library.Widgets.Discreteseekbar.DiscreteSeekBar dsb:
                    state.Add("progress " + dsb.Progress + "/" + dsb.Max);
                    break;
                case Android.Webkit.WebView wv:
                    if (wv.Url != null) state.Add("url " + wv.Url);
                    break;
                case Android.Support.V7.Widget.Toolbar tb:
                    text = tb.Title;
                    break;
                case Android.Support.V7.Widget.SearchView sv:
                    if (!string.IsNullOrEmpty(sv.Query)) text = sv.Query;
                    break;
                case Spinner sp:
                    if (sp.SelectedItemPosition >= 0) state.Add("selected #" + sp.SelectedItemPosition);
                    break;
                case AdapterView av:
                    state.Add(av.Count + " items");
                    break;
                case Android.Support.V7.Widget.RecyclerView rv:
                    state.Add((rv.GetAdapter()?.ItemCount ?? 0) + " items");
                    break;
                case Android.Support.V4.View.ViewPager vp:
                    state.Add("page " + vp.CurrentItem + "/" + vp.PageCount);
                    break;
            }
            if (v.backgroundResource != 0) state.Add("background @" + (AppResources.NameOf(v.backgroundResource) ?? v.backgroundResource.ToString()));
            if (!v.Enabled) state.Add("disabled");
            if (v.IsFocused) state.Add("focused");
            bool interesting = id != null || !string.IsNullOrEmpty(text) || state.Any(s => s.StartsWith("image ") || s.StartsWith("checked") || s.StartsWith("unchecked") || s.StartsWith("url ") || s.StartsWith("hint "))
                || v is AdapterView || v is Android.Support.V7.Widget.RecyclerView || v is ProgressBar || v is Android.Webkit.WebView || v is Android.Gms.Maps.MapView || v is Android.Support.Design.Widget.TabLayout;
            if (!interesting) return null;
            var sb = new StringBuilder();
            if (id != null) sb.Append('[').Append(id).Append("] ");
            sb.Append(v.GetType().Name);
            if (!string.IsNullOrEmpty(text)) sb.Append(' ').Append(Q(text));
            if (state.Count > 0) sb.Append(" (").Append(string.Join(", ", state)).Append(')');
            return sb.ToString();
        }
    }
}
