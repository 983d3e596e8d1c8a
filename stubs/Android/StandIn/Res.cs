// Stand-in runtime part: finds the app's generated Resource class (a type named Resource with a nested Layout, in
// the launcher activity's assembly) and reads <base>/Resources/<kind>/<name>.xml and values*/*.xml, as aapt would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace AndroidStandIn
{
    internal static class AppResources
    {
        static readonly object gate = new object();
        static Type resourceType;
        static Dictionary<int, (string kind, string name)> byId;
        static Dictionary<string, Dictionary<string, int>> byName;
        static Dictionary<string, Dictionary<string, XElement>> values;
        static string valuesLocale;
        internal static Assembly AppAssembly;
        internal static string BaseDirOverride;

        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        internal static string BaseDir
        {
            get
            {
                if (BaseDirOverride != null) return BaseDirOverride;
                string b = AppContext.BaseDirectory;
                if (!Directory.Exists(Path.Combine(b, "Resources")) && AppAssembly != null && !string.IsNullOrEmpty(AppAssembly.Location))
                {
                    string a = Path.GetDirectoryName(AppAssembly.Location);
                    if (Directory.Exists(Path.Combine(a, "Resources"))) return a;
                }
                return b;
            }
        }

        internal static string ResDir => Path.Combine(BaseDir, "Resources");

        static readonly Dictionary<string, string> kindOfClass = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool",
            ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Font"] = "font", ["Id"] = "id",
            ["Integer"] = "integer", ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals",
            ["Raw"] = "raw", ["String"] = "string", ["Style"] = "style", ["Xml"] = "xml", ["Styleable"] = "styleable"
        };

        internal static void Reset() { lock (gate) { resourceType = null; byId = null; byName = null; values = null; } }

        internal static Type ResourceType { get { Ensure(); return resourceType; } }

        static bool IsResourceClass(Type t) =>
            t.Name == "Resource" && t.IsClass && t.GetNestedType("Layout", BindingFlags.Public | BindingFlags.NonPublic) != null
            && t.GetNestedType("Id", BindingFlags.Public | BindingFlags.NonPublic) != null && t.Assembly != typeof(AppResources).Assembly;

        static Type FindResourceType()
        {
            IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (AppAssembly != null) assemblies = new[] { AppAssembly }.Concat(assemblies.Where(a => a != AppAssembly));
            foreach (var asm in assemblies)
            {
                if (asm.IsDynamic || asm == typeof(AppResources).Assembly) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.Where(IsResourceClass).OrderBy(t => t.Namespace != null && t.Namespace.EndsWith(".Droid") ? 0 : 1).FirstOrDefault();
                if (found != null) return found;
            }
            return null;
        }

        static void Ensure()
        {
            if (byId != null) return;
            lock (gate)
            {
                if (byId != null) return;
                var ids = new Dictionary<int, (string, string)>();
                var names = new Dictionary<string, Dictionary<string, int>>();
                void Add(string kind, string name, int value)
                {
                    if (!names.TryGetValue(kind, out var d)) names[kind] = d = new Dictionary<string, int>();
                    d[name] = value;
                    if (!ids.ContainsKey(value)) ids[value] = (kind, name);
                }
                foreach (var nested in typeof(Android.Resource).GetNestedTypes())
                    if (kindOfClass.TryGetValue(nested.Name, out var kind))
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                            Add(kind, "android:" + AndroidName(f.Name), (int)f.GetValue(null));
                resourceType = FindResourceType();
                if (resourceType != null)
                    foreach (var nested in resourceType.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                        if (kindOfClass.TryGetValue(nested.Name, out var kind) && kind != "styleable")
                            foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                                Add(kind, f.Name, (int)f.GetValue(null));
                byName = names;
                byId = ids;
            }
        }

        /// <summary>Framework C# name (SimpleSpinnerItem, Text1) to the resource name (simple_spinner_item, text1).</summary>
        static string AndroidName(string csName)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < csName.Length; i++)
            {
                char c = csName[i];
                if (i > 0 && char.IsUpper(c)) sb.Append('_');
                sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        internal static (string kind, string name)? Lookup(int id)
        {
            Ensure();
            return byId.TryGetValue(id, out var v) ? v : ((string, string)?)null;
        }

        internal static string NameOf(int id) => Lookup(id)?.name;

        internal static int IdOf(string kind, string name)
        {
            Ensure();
            if (byName.TryGetValue(kind, out var d))
            {
                if (d.TryGetValue(name, out var v)) return v;
                var ci = d.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
                if (ci.Key != null) return ci.Value;
                // aapt turns '.' into '_' in field names
                if (d.TryGetValue(name.Replace('.', '_'), out v)) return v;
            }
            return 0;
        }

        static readonly Dictionary<string, int> dynamicIds = new Dictionary<string, int>();

        /// <summary>Resolves "@+id/x", "@id/x", "@android:id/x" to an int (a new one if the app's Resource lacks it).</summary>
        internal static int ResolveId(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;
            var r = ParseRef(value);
            if (r == null) return int.TryParse(value, out var n) ? n : 0;
            int id = IdOf(r.Value.kind, r.Value.name);
            if (id != 0) return id;
            lock (dynamicIds)
            {
                string key = r.Value.kind + "/" + r.Value.name;
                if (!dynamicIds.TryGetValue(key, out id))
                {
                    id = 0x7f3f0000 + dynamicIds.Count + 1;
                    dynamicIds[key] = id;
                    Ensure();
                    lock (gate) { if (!byId.ContainsKey(id)) byId[id] = (r.Value.kind, r.Value.name); }
                }
                return id;
            }
        }

        /// <summary>"@string/x" → ("string","x"); "@android:id/text1" → ("id","android:text1"); "@+id/x" → ("id","x").</summary>
        internal static (string kind, string name)? ParseRef(string value)
        {
            if (value == null || value.Length < 2 || (value[0] != '@' && value[0] != '?')) return null;
            string v = value.Substring(1).TrimStart('+');
            string prefix = "";
            if (v.StartsWith("android:")) { prefix = "android:"; v = v.Substring(8); }
            else if (v.StartsWith("*android:")) { prefix = "android:"; v = v.Substring(9); }
            int slash = v.IndexOf('/');
            if (slash < 0) return ("attr", prefix + v);
            return (v.Substring(0, slash), prefix + v.Substring(slash + 1));
        }

        // ---------- files ----------

        internal static string FindFile(string kind, string name)
        {
            string dir = ResDir;
            if (!Directory.Exists(dir)) return null;
            foreach (var folder in Directory.GetDirectories(dir).OrderBy(d => Path.GetFileName(d).Length))
            {
                string f = Path.GetFileName(folder);
                if (f != kind && !f.StartsWith(kind + "-")) continue;
                foreach (var ext in new[] { ".xml", ".axml", "" })
                {
                    string p = Path.Combine(folder, name + ext);
                    if (File.Exists(p)) return p;
                }
                var match = Directory.GetFiles(folder).FirstOrDefault(p => string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase));
                if (match != null) return match;
            }
            return null;
        }

        internal static XElement LoadXml(string kind, int id, out string name)
        {
            var r = Lookup(id);
            name = r?.name;
            if (r == null) throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            string path = FindFile(kind, r.Value.name);
            if (path == null) throw new Android.Content.Res.Resources.NotFoundException("Resource " + kind + "/" + r.Value.name + " has no file under " + ResDir);
            return XDocument.Load(path).Root;
        }

        // ---------- values ----------

        static Dictionary<string, Dictionary<string, XElement>> Values
        {
            get
            {
                string locale = Android.Content.Res.Resources.CurrentLanguage;
                lock (gate)
                {
                    if (values != null && valuesLocale == locale) return values;
                    var all = new Dictionary<string, Dictionary<string, XElement>>();
                    string dir = ResDir;
                    var folders = new List<string>();
                    if (Directory.Exists(Path.Combine(dir, "values"))) folders.Add(Path.Combine(dir, "values"));
                    if (!string.IsNullOrEmpty(locale) && Directory.Exists(Path.Combine(dir, "values-" + locale))) folders.Add(Path.Combine(dir, "values-" + locale));
                    foreach (var folder in folders)
                        foreach (var file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            XElement root;
                            try { root = XDocument.Load(file).Root; } catch { continue; }
                            foreach (var e in root.Elements())
                            {
                                string n = (string)e.Attribute("name");
                                if (n == null) continue;
                                string kind = e.Name.LocalName;
                                if (kind == "item" && e.Attribute("type") != null) kind = (string)e.Attribute("type");
                                if (kind == "string-array" || kind == "integer-array") kind = "array";
                                if (!all.TryGetValue(kind, out var d)) all[kind] = d = new Dictionary<string, XElement>();
                                d[n] = e;
                            }
                        }
                    values = all;
                    valuesLocale = locale;
                    return all;
                }
            }
        }

        internal static XElement Value(string kind, string name)
        {
            if (name == null) return null;
            return Values.TryGetValue(kind, out var d) && d.TryGetValue(name, out var e) ? e : null;
        }

        internal static string GetString(int id)
        {
            var r = Lookup(id);
            if (r == null) throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            return GetStringByName(r.Value.name) ?? throw new Android.Content.Res.Resources.NotFoundException("String resource " + r.Value.name + " is not in values/");
        }

        internal static string GetStringByName(string name)
        {
            var e = Value("string", name);
            return e == null ? null : Resolve(Unescape(e));
        }

        internal static string[] GetStringArray(int id)
        {
            var r = Lookup(id);
            if (r == null) throw new Android.Content.Res.Resources.NotFoundException("Array resource ID #0x" + id.ToString("x"));
            return GetStringArrayByName(r.Value.name) ?? throw new Android.Content.Res.Resources.NotFoundException("Array resource " + r.Value.name + " is not in values/");
        }

        internal static string[] GetStringArrayByName(string name)
        {
            var e = Value("array", name);
            return e?.Elements("item").Select(i => Resolve(Unescape(i))).ToArray();
        }

        /// <summary>Text of an attribute or value: resolves @string/x, @color/x, @dimen/x, @integer/x.</summary>
        internal static string Resolve(string text)
        {
            for (int depth = 0; depth < 8 && text != null && text.StartsWith("@") && !text.StartsWith("@+"); depth++)
            {
                var r = ParseRef(text);
                if (r == null) break;
                var (kind, name) = r.Value;
                if (name.StartsWith("android:")) break;
                var e = Value(kind, name);
                if (e == null) break;
                text = kind == "string" ? Unescape(e) : e.Value.Trim();
            }
            return text;
        }

        static string Unescape(XElement e)
        {
            string s = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n is XElement x ? x.Value : ""));
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n switch { 'n' => '\n', 't' => '\t', _ => n });
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        internal static int GetColor(int id)
        {
            var r = Lookup(id);
            if (r == null) throw new Android.Content.Res.Resources.NotFoundException("Color resource ID #0x" + id.ToString("x"));
            if (r.Value.name.StartsWith("android:"))
                return r.Value.name switch { "android:white" => unchecked((int)0xFFFFFFFF), "android:black" => unchecked((int)0xFF000000), _ => 0 };
            var e = Value("color", r.Value.name);
            if (e == null)
            {
                // a color state list file (res/color/x.xml): take its default item
                string f = FindFile("color", r.Value.name);
                if (f != null)
                {
                    var item = XDocument.Load(f).Root.Elements().LastOrDefault();
                    string c = (string)item?.Attribute(AndroidNs + "color");
                    if (c != null) return ParseColor(Resolve(c));
                }
                throw new Android.Content.Res.Resources.NotFoundException("Color resource " + r.Value.name + " is not in values/");
            }
            return ParseColor(Resolve(e.Value.Trim()));
        }

        internal static int ParseColor(string text)
        {
            if (string.IsNullOrEmpty(text) || text[0] != '#') throw new Java.Lang.IllegalArgumentException("Unknown color: " + text);
            string h = text.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if (h.Length == 6) h = "FF" + h;
            if (h.Length != 8) throw new Java.Lang.IllegalArgumentException("Unknown color: " + text);
            return unchecked((int)uint.Parse(h, NumberStyles.HexNumber));
        }

        internal static float GetDimension(int id)
        {
            var r = Lookup(id);
            var e = r == null ? null : Value("dimen", r.Value.name);
            if (e == null) throw new Android.Content.Res.Resources.NotFoundException("Dimension resource ID #0x" + id.ToString("x"));
            return ParseDimension(Resolve(e.Value.Trim()));
        }

        internal static float ParseDimension(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            string num = new string(text.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            float.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out var v);
            float density = Android.Util.DisplayMetrics.DeviceDensity;
            string unit = text.Substring(num.Length);
            return unit switch { "dp" or "dip" or "sp" => v * density, "pt" => v * 160f * density / 72f, _ => v };
        }

        // ---------- styleables ----------

        /// <summary>The attribute name at an index of a styleable int[] (Resource.Styleable.X_attr consts give the index).</summary>
        internal static string StyleableAttr(int[] styleable, int index)
        {
            var type = ResourceType?.GetNestedType("Styleable", BindingFlags.Public | BindingFlags.NonPublic);
            if (type == null) return null;
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            var arrayField = fields.FirstOrDefault(f => f.FieldType == typeof(int[]) && ReferenceEquals(f.GetValue(null), styleable));
            if (arrayField == null) return null;
            string prefix = arrayField.Name + "_";
            var attr = fields.FirstOrDefault(f => f.FieldType == typeof(int) && f.Name.StartsWith(prefix) && (int)f.GetValue(null) == index);
            return attr?.Name.Substring(prefix.Length);
        }
    }
}
