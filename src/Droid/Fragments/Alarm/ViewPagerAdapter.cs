/*
 * Serves a fixed pair of prebuilt views as pager pages, with titles for the tab strip. The same
 * two views are added to and removed from the pager container instead of being recreated, and each
 * page's key object is its view, which is why IsViewFromObject compares by identity.
 */
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.View.Menu;
using Android.Widget;
using System;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using RailApp.Services;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using RailApp.Helpers;
using Android.OS;
using Android.Support.V7.Widget.Helper;

namespace RailApp.Droid.Fragments.Alarm
{
    class ViewPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        View first, second;
        string[] titles;

        public ViewPagerAdapter(Android.Views.View first, Android.Views.View second, string[] titles)
        {
            this.first = first;
            this.second = second;
            this.titles = titles;
        }

        /// <summary>
        /// Page count follows the titles array, so it must hold two entries to match the two views.
        /// </summary>
        public override int Count
        {
            get
            {
                return titles.Length;
            }
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            return view == (Android.Views.View)(@object);
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // Position 0 gets the first view; every other position gets the second.
            switch (position)
            {
                case 0:
                    container.AddView(first);
                    return first;
                default:
                    container.AddView(second);
                    return second;
            }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            if (titles != null)
                return new Java.Lang.String(titles[position]);
            else return base.GetPageTitleFormatted(position);
        }

        /// <summary>
        /// The view must be detached here, because a view that still has a parent cannot be added
        /// again when the page is instantiated later.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var pagerContainer = (ViewPager)container;
            var pagerItem = (View)@object;
            pagerContainer.RemoveView(pagerItem);
        }
    }
}
