/*
 * LinearLayoutManager for lists whose data can change while the RecyclerView lays them out. The
 * RecyclerView then throws IndexOutOfBoundsException ("Inconsistency detected"); this manager
 * logs it and skips that layout pass instead of crashing, and the next pass lays the list out.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;

namespace RailApp.Droid.Fragments.Utility
{
    public class WrapContentLinearLayoutManager : LinearLayoutManager
    {
        public WrapContentLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            try
            {
                base.OnLayoutChildren(recycler, state);
            }
            catch (Java.Lang.IndexOutOfBoundsException e)
            {
                Log.Error("WrapContentLinearLayoutManager", e.ToString());
            }
        }
    }
}
