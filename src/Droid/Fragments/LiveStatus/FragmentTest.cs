/*
 * Test screen whose button toggles a bottom sheet between expanded and collapsed. OnCreateView
 * inflates fragment_test once and caches the view, the button and the BottomSheetBehavior of the
 * bottom_sheet layout. OnClick flips the sheet's state and relabels the button to match.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using RailApp.Helpers;
using TabLayout = Android.Support.Design.Widget.TabLayout;

namespace RailApp.Droid.Fragments.LiveStatus
{
    public class FragmentTest : Android.Support.V4.App.Fragment, View.IOnClickListener
    {
        View fragmentView;
        Button bottomSlide;
        LinearLayout layoutBottomSheet;
        BottomSheetBehavior sheetBehavior;


        /// <summary>
        /// A null bundle leaves Arguments unset.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle, Android.Support.V4.App.Fragment livestatusFragment)
        {
            FragmentTest fragment = new FragmentTest();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The cached view is returned on later calls, so the lookups and the click listener
            // are set up only once per instance.
            if (fragmentView == null)
            {
                fragmentView = inflater.Inflate(Resource.Layout.fragment_test, null);
                bottomSlide = (Button)fragmentView.FindViewById(Resource.Id.bottom_sheet_button);
                layoutBottomSheet = (LinearLayout)fragmentView.FindViewById(Resource.Id.bottom_sheet);
                // From throws unless bottom_sheet is a direct child of a CoordinatorLayout with a
                // BottomSheetBehavior attached.
                sheetBehavior = Android.Support.Design.Widget.BottomSheetBehavior.From(layoutBottomSheet);
                bottomSlide.SetOnClickListener(this);
            }
            return fragmentView;
        }
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.bottom_sheet_button)
            {
                // Any state other than expanded, such as collapsed, dragging or settling, leads to
                // expanding.
                if (sheetBehavior.State != BottomSheetBehavior.StateExpanded)
                {
                    sheetBehavior.State = BottomSheetBehavior.StateExpanded;
                    bottomSlide.Text = "Close Bottom sheet";
                }
                else
                {
                    sheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                    bottomSlide.Text = "Expand Bottom sheet";
                }
            }
        }
    }
}
