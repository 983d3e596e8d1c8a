// Stand-in for Mono.Android's Android.Graphics: Color (ARGB value), Bitmap (size only, no pixels), Rect,
// Typeface, and drawables (a resource id or a color; nothing is drawn).
using System;
using System.IO;
using System.Linq;
using AndroidStandIn;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => argb;
        public static implicit operator int(Color c) => c.argb;
        public static Color ParseColor(string colorString) => new Color(AppResources.ParseColor(colorString));
        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue);
        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);
        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;
        public static int GetBlueComponent(int color) => color & 0xFF;
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Transparent => new Color(0);
        public override string ToString() => "#" + ((uint)argb).ToString("X8");
        public override bool Equals(object obj) => obj is Color c && c.argb == argb;
        public override int GetHashCode() => argb;
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }
        public sealed class CompressFormat : Java.Lang.Object
        {
            readonly string name;
            CompressFormat(string name) { this.name = name; }
            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP");
            public override string ToString() => name;
        }

        internal Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public int ByteCount => Width * Height * 4;
        public bool IsRecycled { get; private set; }
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(Math.Max(1, width), Math.Max(1, height));
        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height);
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
        /// <summary>Writes a tiny valid image file of the right kind (the stand-in has no pixels to encode).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
            stream.Write(png, 0, png.Length);
            return true;
        }
        public void Recycle() => IsRecycled = true;
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap(48, 48);
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(48, 48) : null;
        public static Bitmap DecodeStream(Stream stream) => stream == null ? null : new Bitmap(48, 48);
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => data == null ? null : new Bitmap(48, 48);
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
        internal string Family { get; }
        public TypefaceStyle Style { get; }
        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family, style);
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Paint(PaintFlags flags) { Flags = flags; }
        public PaintFlags Flags { get; set; }
        public Color Color { get; set; }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas() { }
        public Canvas(Bitmap bitmap) { }
        public void DrawColor(Color color) { }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Darken, Lighten, Multiply, Screen, Add, Overlay }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        protected Drawable() { }
        /// <summary>The drawable resource this stands for (0 when made in code).</summary>
        internal int ResourceId { get; set; }
        internal static Drawable FromResource(int id)
        {
            var r = AppResources.Lookup(id);
            if (r == null) throw new Android.Content.Res.Resources.NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
            if (r.Value.kind == "color") return new ColorDrawable(new Color(AppResources.GetColor(id))) { ResourceId = id };
            // A <shape> drawable inflates as a GradientDrawable, as on Android; a picture (an image file, or the
            // shape holding only a transparent fill that stands in for a picture the project lacks) as a BitmapDrawable.
            string file = AppResources.FindFile(r.Value.kind, r.Value.name);
            if (file != null && !file.EndsWith(".xml")) return new BitmapDrawable(new Bitmap(48, 48)) { ResourceId = id };
            var root = file == null ? null : System.Xml.Linq.XDocument.Load(file).Root;
            if (root?.Name.LocalName == "shape")
            {
                var parts = root.Elements().ToList();
                bool placeholder = parts.Count == 1 && parts[0].Name.LocalName == "solid" && parts[0].Attributes().All(a => a.Name.LocalName != "color" || a.Value == "#00000000");
                return placeholder ? new BitmapDrawable(new Bitmap(48, 48)) { ResourceId = id } : new GradientDrawable { ResourceId = id };
            }
            return new ResourceDrawable { ResourceId = id };
        }
        public virtual int IntrinsicWidth => 48;
        public virtual int IntrinsicHeight => 48;
        public Rect Bounds { get; private set; } = new Rect();
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public void ClearColorFilter() { }
        public int Alpha { get; set; } = 255;
        public virtual Drawable Mutate() => this;
        public override string ToString() => ResourceId != 0 ? "@" + (AppResources.Lookup(ResourceId)?.kind ?? "drawable") + "/" + AppResources.NameOf(ResourceId) : GetType().Name;
    }

    internal sealed class ResourceDrawable : Drawable { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? 0;
        public override int IntrinsicHeight => Bitmap?.Height ?? 0;
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }
        public Color Color { get; private set; }
        public void SetColor(Color color) => Color = color;
        public void SetColor(int argb) => Color = new Color(argb);
        public void SetStroke(int width, Color color) { }
        public void SetCornerRadius(float radius) { }
    }

    public class AnimationDrawable : Drawable
    {
        public void Start() { }
        public void Stop() { }
    }
}
