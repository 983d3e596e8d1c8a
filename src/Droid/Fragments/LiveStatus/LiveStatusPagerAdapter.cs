/*
 * Pager adapter that keeps two parallel lists, the fragments and their tab titles, filled by
 * addFragment in display order. Count, GetItem and GetPageTitleFormatted all index both lists by
 * the same position, so the lists must stay the same length.
 */
using System;
using Android.OS;
using System.Collections.Generic;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using Android.Views;
using RailApp.Services;
using Newtonsoft.Json;
using RailApp.Helpers;
using Android.Graphics;
using Square.Picasso;
using Java.Interop;

namespace RailApp.Droid.Fragments.LiveStatus
{
    class LiveStatusPagerAdapter : FragmentPagerAdapter
    {
        FragmentManager fragmentManager;

        private readonly List<Android.Support.V4.App.Fragment> mFragmentList =
            new List<Android.Support.V4.App.Fragment>();

        private readonly List<string> mFragmentTitleList = new List<string>();

        public LiveStatusPagerAdapter(Android.Support.V4.App.FragmentManager fragmentManager) : base(fragmentManager)
        {
            this.fragmentManager = fragmentManager;
        }


        /// <summary>
        /// The count comes from the fragment list only, so a title missing for a position would
        /// make GetPageTitleFormatted throw.
        /// </summary>
        public override int Count
        {
            get
            {
                    return mFragmentList.Count;
            }
        }

        //Return Fragment by postion
        public override Android.Support.V4.App.Fragment GetItem(int postion)
        {

            // Returns the stored instance; FragmentPagerAdapter asks for it only when no fragment
            // exists yet for that position.
            return mFragmentList[postion];
        }

        public void setFragment(string title, int id)
        {
            mFragmentTitleList[id].Equals(title);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Titles are lower-cased in the current culture, e.g. "Train Status" becomes "train
            // status".
            return new Java.Lang.String(mFragmentTitleList[position].ToLower());
        }

        /// <summary>
        /// Adds to both lists together so their positions stay aligned.
        /// </summary>
        internal void addFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            mFragmentList.Add(fragment);
            mFragmentTitleList.Add(title);
        }
    }
}
