/*
 * Sets a ListView's height to the sum of its measured rows plus dividers, so every item is laid
 * out at once.
 */
using Android.Views;
using Android.Widget;

namespace RailApp.Droid.Fragments.Utility
{
    public class ListUtils
    {
        public static void setDynamicHeight(ListView mListView)
        {
            var mListAdapter = mListView.Adapter;
            if (mListAdapter == null)
            {
                return;
            }
            int height = 0;
            // Unspecified mode lets each row measure at its natural size rather than being
            // constrained.
            int desiredWidth = Android.Views.View.MeasureSpec.MakeMeasureSpec(mListView.Width, MeasureSpecMode.Unspecified);
            for (int i = 0; i < mListAdapter.Count; i++)
            {
                var listItem = mListAdapter.GetView(i, null, mListView);
                listItem.Measure(desiredWidth, 0);
                height += listItem.MeasuredHeight;
            }

            var par = mListView.LayoutParameters;
            // E.g. three 50 px rows with 2 px dividers give 150 + 2 × 2 = 154.
            par.Height = height + (mListView.DividerHeight * (mListAdapter.Count - 1));
            mListView.LayoutParameters = par;
            mListView.RequestLayout();
        }
    }
}
