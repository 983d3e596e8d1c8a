/*
 * Shows one picture walkthrough of the guide. The "imageData" argument holds a GuideImageInfo as
 * JSON; its title goes on the toolbar and each of its drawables becomes a zoomable
 * WidgetFragmentSecond page of a ViewPager. The pages can be swiped or stepped with the previous
 * and next buttons, and a counter shows the current page out of all of them.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.BookCancelTickets;
using RailApp.Helpers;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.Guide
{
    /// <summary>
    /// The fragment listens to its own pager, so swipes and button steps both end in OnPageSelected
    /// and update the counter and buttons the same way.
    /// </summary>
    public class GuideImage : Android.Support.V4.App.Fragment, ViewPager.IOnPageChangeListener
    {
        private View rootView;
        private ViewPager viewPager;
        private TextView pageCount;
        private Button previousButton, nextButton;
        private GuideImageInfo imageInfo;
        /// <summary>
        /// This mirrors the pager's selected page and is written only by ShowPage. The buttons
        /// compute their target from it.
        /// </summary>
        private int currentPage;

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new GuideImage();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // rootView is kept for the fragment's life, so the pager, listeners and buttons are
            // set up only on the first call.
            if (rootView == null)
            {
                try
                {
                    rootView = inflater.Inflate(Resource.Layout.guide_image, container, false);
                    viewPager = rootView.FindViewById<ViewPager>(Resource.Id.guideImagePager);
                    pageCount = rootView.FindViewById<TextView>(Resource.Id.guideImagePageCount);
                    previousButton = rootView.FindViewById<Button>(Resource.Id.guideImagePrevious);
                    nextButton = rootView.FindViewById<Button>(Resource.Id.guideImageNext);

                    if (Arguments != null)
                    {
                        imageInfo = JsonConvert.DeserializeObject<GuideImageInfo>(Arguments.GetString("imageData"));
                    }
                    // A missing picture set becomes an empty one, so every later imageId.Length is
                    // safe. The pager then has no pages, the counter is blank and both buttons are
                    // disabled.
                    if (imageInfo == null || imageInfo.imageId == null)
                    {
                        imageInfo = new GuideImageInfo { title = "", imageId = new int[0] };
                    }

                    // ChildFragmentManager is used because the pages are fragments nested inside
                    // this one.
                    viewPager.Adapter = new GuideImagePagerAdapter(ChildFragmentManager, imageInfo.imageId);
                    viewPager.AddOnPageChangeListener(this);
                    previousButton.Click += (sender, e) =>
                    {
                        if (currentPage > 0)
                        {
                            // The click does not set currentPage itself. The smooth scroll ends in
                            // OnPageSelected, which calls ShowPage.
                            viewPager.SetCurrentItem(currentPage - 1, true);
                        }
                    };
                    nextButton.Click += (sender, e) =>
                    {
                        // With 5 drawables, next moves the pager from pages 0 to 3. On page 4 it
                        // does nothing, and ShowPage has already disabled it.
                        if (currentPage < imageInfo.imageId.Length - 1)
                        {
                            viewPager.SetCurrentItem(currentPage + 1, true);
                        }
                    };
                    // The pager starts on item 0 without raising OnPageSelected, so the first
                    // counter and button states are set here by hand.
                    ShowPage(0);
                }
                catch (Exception ex)
                {
                    NativeHelper.LogException("GuideImage OnCreateView", ex);
                }
            }
            else
            {
                // The kept view still belongs to its old container and must be detached before it
                // is returned again.
                var parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                {
                    parent.RemoveView(rootView);
                }
            }

            // The activity's toolbar is shared with the other fragments, so its colour and title
            // are set again every time this view is returned. imageInfo is still null only when
            // setup threw before it was assigned.
            Toolbar toolbar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.tool_bar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = imageInfo != null ? imageInfo.title : "";
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return rootView;
        }

        /// <summary>
        /// Updates the counter, for example "2 / 5", and leaves only the buttons that lead
        /// somewhere enabled.
        /// </summary>
        private void ShowPage(int position)
        {
            currentPage = position;
            int total = imageInfo.imageId.Length;
            // For position 4 of 5, this gives "5 / 5", with previous enabled and next disabled
            // because 4 is not below 4.
            pageCount.Text = total == 0 ? "" : (position + 1) + " / " + total;
            previousButton.Enabled = position > 0;
            // When total is 0 this compares against -1, so next is disabled as well.
            nextButton.Enabled = position < total - 1;
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position)
        {
            // This is called for swipes as well as for SetCurrentItem from the buttons, so the
            // counter and buttons always follow the page shown.
            ShowPage(position);
        }

        /// <summary>
        /// One WidgetFragmentSecond per drawable, given the drawable id under "drawable".
        /// </summary>
        internal class GuideImagePagerAdapter : FragmentPagerAdapter
        {
            /// <summary>
            /// This is the same array as imageInfo.imageId, so Count and the buttons agree on the
            /// number of pages.
            /// </summary>
            private int[] imageIds;

            public GuideImagePagerAdapter(FragmentManager fragmentManager, int[] imageIds) : base(fragmentManager)
            {
                this.imageIds = imageIds;
            }

            public override int Count
            {
                get { return imageIds.Length; }
            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                // The pager asks for a page here only when it has no fragment for that position
                // yet. The position runs from 0 to Count - 1.
                Bundle bundle = new Bundle();
                bundle.PutInt("drawable", imageIds[position]);
                return WidgetFragmentSecond.newInstance(bundle);
            }
        }
    }
}
