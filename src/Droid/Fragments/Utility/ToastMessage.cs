/*
 * Shows a short toast on MainActivity.Current for any message other than the empty string.
 */
using Android.Content;
using Android.Widget;

namespace RailApp.Droid.Fragments.Utility
{
    public class ToastMessage
    {
        public static void DisplayToast(string msg)
        {
            if (msg != "")
            {
                Toast.MakeText(MainActivity.Current, msg, ToastLength.Short).Show();
            }
        }
    }

}
