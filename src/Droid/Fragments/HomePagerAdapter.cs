/*
 * Pager adapter backed by an in-memory fragment list: addFragment appends pages, and the pager
 * reads Count and GetItem to show them in the order they were added.
 */
namespace RailApp.Droid.Fragments
{
    using System.Collections.Generic;

    using Android.Support.V4.App;

    class HomePagerAdapter : FragmentPagerAdapter
    {
        FragmentManager fragmentManager;
        private List<Android.Support.V4.App.Fragment> mFragmentList = new List<Android.Support.V4.App.Fragment>();
        private List<string> mFragmentTitleList = new List<string>();

        public HomePagerAdapter(Android.Support.V4.App.FragmentManager fragmentManager) : base(fragmentManager)
        {
            this.fragmentManager = fragmentManager;
        }

        public override int Count
        {
            get { return mFragmentList.Count; }
        }

        /// <summary>
        /// The position indexes the list directly, so any value outside 0 to Count minus 1 throws.
        /// </summary>
        public override Android.Support.V4.App.Fragment GetItem(int postion)
        {
            return mFragmentList[postion];
        }

        internal void addFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            mFragmentList.Add(fragment);
            mFragmentTitleList.Add(title);
        }

        /// <summary>
        /// Empties the page list, so Count is zero until fragments are added again.
        /// </summary>
        internal void cleanList()
        {
            mFragmentList.Clear();
        }
    }
}
