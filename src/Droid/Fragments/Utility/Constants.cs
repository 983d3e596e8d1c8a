/*
 * Holds shared constants plus helpers that rotate a comma-separated day string into an array,
 * count grid columns from screen width, and find the nearest earlier or later entry marked "Y" in
 * a seven-entry day array.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.Utility
{
    public class Constants
    {
        public const string AndroidAppUrl = "https://apps.example/android";
        public const string IOSAppUrl = "https://apps.example/ios";
        public static bool isLaterPressed = false;
        /// <summary>
        /// Drops one trailing comma, splits on commas and moves the last entry to the front, e.g.
        /// "Y,N,N,Y,N,Y,N," gives N,Y,N,N,Y,N,Y; an empty string returns one empty entry.
        /// </summary>
        public static string[] GetSystemTypeRunsDay(string str)
        {
            if (str != null && str.Length > 0 && str[str.Length - 1] == ',')
            {
                string[] arr = str.Substring(0, str.Length - 1).Split(',');
                return arr.Skip(arr.Length - 1).Concat(
                                                       arr.Take(arr.Length - 1)).ToArray();
            }
            if (str != null && str.Length > 0)
            {
                string[] arr = str.Split(',');
                return arr.Skip(arr.Length - 1).Concat(
                                                       arr.Take(arr.Length - 1)).ToArray();
            }
            return str.Split(',');
        }

        public static int CalculateNoOfColumns(Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            // Width in density-independent pixels divided by 100 and truncated: 1080 px at density
            // 3 is 360, giving 3 columns.
            int noOfColumns = (int)(displayMetrics.WidthPixels / displayMetrics.Density / 100);
            return noOfColumns;
        }

        /// <summary>
        /// Steps back from todayNum one day at a time, wrapping from 0 to 6, for up to totalrunsDay
        /// minus 1 days, and returns how many days back the first "Y" is; it returns -1 if there is
        /// none or indexing fails. E.g. today 1 with "Y" at index 6 returns 2.
        /// </summary>
        internal static int GetTrainsPreRunningDay(string[] trainRunsOnDays, int todayNum, int totalrunsDay)
        {
            int returnPredays = -1;
            try
            {
                for (int i = 1; i < totalrunsDay; i++)
                {
                    int prevDayNum = (7 + (todayNum - i)) % 7;
                    if (trainRunsOnDays[prevDayNum].Equals("Y"))
                    {
                        returnPredays = (i);
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                NativeHelper.LogException("GetTrainsPreRunningDay", ex);

            }
            return returnPredays;
        }

        /// <summary>
        /// Looks ahead up to six days with the same wrap and returns the distance to the next "Y";
        /// 0 means none was found.
        /// </summary>
        internal static int GetUpcomRunningDay(string[] trainRunsOnDays, int todayNum, int totalrunsDay)
        {
            int returnNextdays = 0;
            try
            {
                for (int i = 1; i < 7; i++)
                {
                    int nextDayNum = (7 + (todayNum + i)) % 7;
                    if (trainRunsOnDays[nextDayNum].Equals("Y"))
                    {
                        returnNextdays = (i);
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                NativeHelper.LogException("GetUpcomRunningDay",ex);
            }
            return returnNextdays;
        }
    }
}
