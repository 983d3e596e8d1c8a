/*
 * Fragment that inflates a web view layout once, binds it through NativeHelper.BindWebView without
 * a URL, and then shows a version label on the host activity.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using RailApp.Helpers;
using Android.Support.V4.App;
using Android.Widget;
using Android.App;

namespace RailApp.Droid.Fragments
{
    public class MainFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Cached inflated view; OnCreateView reuses it, so inflating and binding happen only once
        /// per fragment instance.
        /// </summary>
        View view;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            MainFragment fragment = new MainFragment();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (view == null)
            {

                view = inflater.Inflate(Resource.Layout.privacy_policy_soft_webview, container, false);
                NativeHelper.BindWebView(view, null);
            }
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The label is found on the activity through MainActivity.Current, not on this
            // fragment's view.
            TextView txtVer = MainActivity.Current.FindViewById<TextView>(Resource.Id.versionTextView);
            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("appVersionValue"))
            {
                // Joins the stored value with localVersion, e.g. "2.1" and "b" give "Ver: 2.1b";
                // without the key the label is left unchanged.
                txtVer.Text = "Ver: " + RailApp.Helpers.Application.Current.Properties["appVersionValue"].ToString() + MainActivity.Current.localVersion;
            }
            view.ViewTreeObserver.AddOnGlobalLayoutListener(new Helpers.AdmobKeyboardListener());
        }
    }
}
