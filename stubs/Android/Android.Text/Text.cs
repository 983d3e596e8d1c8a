// Stand-in for Mono.Android's Android.Text: text watchers and their event args, editable text, Html.FromHtml
// (tags stripped to plain text), TextUtils, Linkify, input types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface IEditable : Java.Lang.ICharSequence
    {
        void Clear();
        IEditable Append(string text);
    }

    /// <summary>Plain text standing for styled text (spans are not kept).</summary>
    public class SpannableString : Java.Lang.Object, ISpanned
    {
        protected readonly string text;
        public SpannableString(string text) { this.text = text ?? ""; }
        public SpannableString(Java.Lang.ICharSequence text) { this.text = text?.ToString() ?? ""; }
        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public Java.Lang.ICharSequence SubSequence(int start, int end) => new SpannableString(text.Substring(start, end - start));
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
    }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    internal sealed class StandInEditable : Java.Lang.Object, IEditable, ISpanned
    {
        readonly Android.Widget.TextView owner;
        internal StandInEditable(Android.Widget.TextView owner) { this.owner = owner; }
        string Value => owner.Text ?? "";
        public char CharAt(int index) => Value[index];
        public int Length() => Value.Length;
        public Java.Lang.ICharSequence SubSequence(int start, int end) => new Java.Lang.String(Value.Substring(start, end - start));
        public override string ToString() => Value;
        public IEnumerator<char> GetEnumerator() => Value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Value.GetEnumerator();
        public void Clear() => owner.Text = "";
        public IEditable Append(string text) { owner.Text = Value + text; return this; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagNoSuggestions = 524288,
        TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationPersonName = 96,
        NumberFlagDecimal = 8192, NumberFlagSigned = 4096
    }

    public enum TextUtilsTruncateAt { End = 3, Marquee = 4, Middle = 2, Start = 1 }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;
        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);
        public static bool IsDigitsOnly(string str) => str != null && Regex.IsMatch(str, "^[0-9]*$");
        public static bool Equals(string a, string b) => a == b;
        public enum TruncateAt { Start = 1, Middle = 2, End = 3, Marquee = 4 }
    }

    [Flags]
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => new SpannableString(ToPlain(source));
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);

        static string ToPlain(string html)
        {
            if (html == null) return "";
            string s = Regex.Replace(html, @"<\s*br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"</\s*(p|div|li|h\d)\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, "<[^>]*>", "");
            return WebUtility.HtmlDecode(s).Trim();
        }
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }

    public static class Linkify
    {
        public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask) => true;
        /// <summary>Each match becomes a link "scheme + match"; as on Android, the view gets the link movement method.</summary>
        public static void AddLinks(Android.Widget.TextView text, Java.Util.Regex.Pattern pattern, string scheme)
        {
            var m = pattern.Matcher(text.Text);
            while (m.Find()) text.LinkUrls.Add((scheme ?? "") + m.Group());
            if (text.LinkUrls.Count > 0 && text.MovementMethod == null) text.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
        }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        public static bool Is24HourFormat(Android.Content.Context context) => true;
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Android.Graphics.Color color) { }
    }
}

namespace Android.Text.Method
{
    public class LinkMovementMethod : Java.Lang.Object
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
