/*
 * Feeds a fixed array of fragments and their tab titles to a ViewPager, with both arrays indexed
 * by page position. When titles is null, the base class supplies the title. Otherwise each
 * position reads titles directly, so that array needs at least as many entries as fragments.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;
using SFragment = Android.Support.V4.App.Fragment;

namespace RailApp.Droid.Fragments.Notification
{
    
    internal class NotificationAdapter : Android.Support.V4.App.FragmentPagerAdapter
    {
        
        private SFragment[] fragments;
        private string[] titles;
        public NotificationAdapter(Android.Support.V4.App.FragmentManager fragmentManager, SFragment[]  fragments, string[] titles): base(fragmentManager)
        {
            this.fragments = fragments;
            this.titles = titles;
        }

        /// <summary>
        /// The page count comes from fragments alone, not from titles.
        /// </summary>
        public override int Count => fragments.Length;

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            if(titles != null)
            {
                return new Java.Lang.String(this.titles[position]);

            }
            return base.GetPageTitleFormatted(position);
        }

        public override SFragment GetItem(int position)
        {
            return fragments[position];
        }
    }
}
