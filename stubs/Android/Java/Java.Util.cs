// Stand-in for Mono.Android's Java.Util types the app uses (Calendar, Locale, TimeZone, regex Pattern).
using System;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language ?? ""; }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
        public string Language { get; }
        public string Country { get; } = "";
        static Locale current = new Locale("en", "IN");
        public static Locale Default { get => current; set => current = value ?? current; }
        public static Locale English => new Locale("en");
        public static Locale Us => new Locale("en", "US");
        public static void SetDefault(Locale locale) => Default = locale;
        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
    }

    public class TimeZone : Java.Lang.Object
    {
        public TimeZone(TimeZoneInfo info) { Info = info; }
        internal TimeZoneInfo Info { get; }
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
        public static TimeZone GetTimeZone(string id)
        {
            try { return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id)); } catch { return new TimeZone(TimeZoneInfo.Utc); }
        }
        public string ID => Info.Id;
    }

    public enum CalendarField
    {
        Era = 0, Year = 1, Month = 2, WeekOfYear = 3, WeekOfMonth = 4, Date = 5, DayOfMonth = 5, DayOfYear = 6, DayOfWeek = 7,
        DayOfWeekInMonth = 8, AmPm = 9, Hour = 10, HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14
    }

    public class Calendar : Java.Lang.Object
    {
        DateTime local;
        readonly TimeZoneInfo zone;
        Calendar(TimeZoneInfo zone) { this.zone = zone; local = TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone); }
        public static Calendar Instance => new Calendar(TimeZoneInfo.Local);
        public static Calendar GetInstance() => Instance;
        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone?.Info ?? TimeZoneInfo.Local);
        public static Calendar GetInstance(Locale locale) => Instance;

        public long TimeInMillis
        {
            get => new DateTimeOffset(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), zone.GetUtcOffset(local)).ToUnixTimeMilliseconds();
            set => local = TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeMilliseconds(value), zone).DateTime;
        }

        public int Get(CalendarField field) => field switch
        {
            CalendarField.Year => local.Year,
            CalendarField.Month => local.Month - 1,
            CalendarField.DayOfMonth => local.Day,
            CalendarField.DayOfYear => local.DayOfYear,
            CalendarField.DayOfWeek => (int)local.DayOfWeek + 1,
            CalendarField.HourOfDay => local.Hour,
            CalendarField.Hour => local.Hour % 12,
            CalendarField.Minute => local.Minute,
            CalendarField.Second => local.Second,
            CalendarField.Millisecond => local.Millisecond,
            CalendarField.AmPm => local.Hour < 12 ? 0 : 1,
            _ => 0
        };

        public void Set(CalendarField field, int value)
        {
            var d = local;
            switch (field)
            {
                case CalendarField.Year: local = d.AddYears(value - d.Year); break;
                case CalendarField.Month: local = d.AddMonths(value - (d.Month - 1)); break;
                case CalendarField.DayOfMonth: local = d.AddDays(value - d.Day); break;
                case CalendarField.HourOfDay: local = d.AddHours(value - d.Hour); break;
                case CalendarField.Hour: local = d.AddHours(value - d.Hour % 12); break;
                case CalendarField.Minute: local = d.AddMinutes(value - d.Minute); break;
                case CalendarField.Second: local = d.AddSeconds(value - d.Second); break;
                case CalendarField.Millisecond: local = d.AddMilliseconds(value - d.Millisecond); break;
            }
        }

        public void Set(int year, int month, int day) { Set(CalendarField.Year, year); Set(CalendarField.Month, month); Set(CalendarField.DayOfMonth, day); }
        public void Set(int year, int month, int day, int hour, int minute) { Set(year, month, day); Set(CalendarField.HourOfDay, hour); Set(CalendarField.Minute, minute); }

        public void Add(CalendarField field, int amount)
        {
            switch (field)
            {
                case CalendarField.Year: local = local.AddYears(amount); break;
                case CalendarField.Month: local = local.AddMonths(amount); break;
                case CalendarField.DayOfMonth: case CalendarField.DayOfYear: case CalendarField.DayOfWeek: local = local.AddDays(amount); break;
                case CalendarField.HourOfDay: case CalendarField.Hour: local = local.AddHours(amount); break;
                case CalendarField.Minute: local = local.AddMinutes(amount); break;
                case CalendarField.Second: local = local.AddSeconds(amount); break;
                case CalendarField.Millisecond: local = local.AddMilliseconds(amount); break;
            }
        }
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        Pattern(string pattern) { regex = new System.Text.RegularExpressions.Regex(pattern); Pattern_ = pattern; }
        string Pattern_ { get; }
        public static Pattern Compile(string regex) => new Pattern(regex);
        public Matcher Matcher(string input) => new Matcher(regex, input);
        public override string ToString() => Pattern_;
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string input;
        System.Text.RegularExpressions.Match current;
        internal Matcher(System.Text.RegularExpressions.Regex regex, string input) { this.regex = regex; this.input = input ?? ""; }
        public bool Matches() { var m = regex.Match(input); return m.Success && m.Index == 0 && m.Length == input.Length; }
        public bool Find() { current = current == null ? regex.Match(input) : current.NextMatch(); return current.Success; }
        public string Group() => current?.Value;
        public string Group(int group) => current?.Groups[group].Value;
    }
}
