/*
 * RecyclerView decoration that sets each grid cell's offsets from its column, so the gaps between
 * columns all equal the spacing.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace RailApp.Droid.Fragments.Utility
{
    public class GridSpacingItemDecoration : RecyclerView.ItemDecoration
    {
        private int spanCount;
        private int spacing;
        private bool includeEdge;

        public GridSpacingItemDecoration(int spanCount, int spacing, bool includeEdge)
        {
            this.spanCount = spanCount;
            this.spacing = spacing;
            this.includeEdge = includeEdge;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            int position = parent.GetChildAdapterPosition(view);
            int column = position % spanCount;

            if (includeEdge)
            {
                // With 3 columns and spacing 30, the columns get left/right offsets of 30/10,
                // 20/20 and 10/30, so outer edges and inner gaps are all 30.
                outRect.Left = spacing - column * spacing / spanCount;
                outRect.Right = (column + 1) * spacing / spanCount;

                // Only the first row gets top spacing and every row gets bottom spacing, so the
                // gaps between rows also equal the spacing.
                if (position < spanCount)
                {
                    outRect.Top = spacing;
                }
                outRect.Bottom = spacing;
            }
            else
            {
                // Without edges, the same spacing of 30 splits as 0/20, 10/10 and 20/0.
                outRect.Left = column * spacing / spanCount;
                outRect.Right = spacing - (column + 1) * spacing / spanCount;
                if (position >= spanCount)
                {
                    outRect.Top = spacing;
                }
            }
        }
    }
}
