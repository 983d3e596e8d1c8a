/*
 * Shows the home screen: a grid menu from MainListAdapter and a card inviting the user to rate the
 * app. The column count comes from Constants.CalculateNoOfColumns. The view is inflated and wired
 * only on the first OnCreateView and reused afterwards, so its handlers are attached once. Yes on
 * the card opens the store page and hides the card; Close only hides it. dialog, recommentLayout
 * and recommendDialog are static, so code can reach them without a fragment instance.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Droid.Fragments.Adapters;
using RailApp.Helpers;
using Android.Net;
using Android.Provider;
using Android.Views.InputMethods;
using RailApp.Droid.Fragments.Utility;
using Android.Gms.Ads;

namespace RailApp.Droid.Fragments.Home
{
    public class HomeFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Kept across OnCreateView calls so the screen is built only once.
        /// </summary>
        private View view;
        private Context context;
        private RecyclerView recyclerView;
        private MainListAdapter mainListAdapter;
        private AppCompatActivity appCompatActivity;
        private Android.Support.V7.App.ActionBar actionBar;
        private IMenu mainMenu;
        private AppCompatRatingBar ratingUs;
        private TabLayout tabLayout;
        private Android.Support.V4.View.ViewPager viewPager;
        private TextView updateText;
        private TextView yesTextView;
        private TextView CloseTextView;
        public static Dialog dialog;
        public static CardView recommentLayout;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
            // The host context is cast to AppCompatActivity; any other host throws
            // InvalidCastException here.
            this.appCompatActivity = (AppCompatActivity)context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            HomeFragment fragment = new HomeFragment();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Makes the fragment take part in the activity's options menu callbacks.
            base.HasOptionsMenu = true;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            if (view == null)
            {
                view = inflater.Inflate(Resource.Layout.maengineview, container, false);
                recyclerView = view.FindViewById<RecyclerView>(Resource.Id.displayList);
                // The static field points to the card of whichever HomeFragment view was built
                // most recently.
                recommentLayout = view.FindViewById<CardView>(Resource.Id.recommentLayout);
                yesTextView = view.FindViewById<TextView>(Resource.Id.yesTextView);
                CloseTextView = view.FindViewById<TextView>(Resource.Id.CloseTextView);

                yesTextView.Click += delegate 
                {
                    rateApp();
                    recommentLayout.Visibility = ViewStates.Gone;
                };
                CloseTextView.Click += delegate 
                {
                   
                    recommentLayout.Visibility = ViewStates.Gone;
                
                };
                // The grid uses as many columns as CalculateNoOfColumns returns for this context.
                GridLayoutManager gridLayoutManager = new GridLayoutManager(context, Constants.CalculateNoOfColumns(context));
                recyclerView.SetLayoutManager(gridLayoutManager);
                mainListAdapter = new MainListAdapter(MainActivity.Current);
                recyclerView.SetAdapter(mainListAdapter);
                // Every menu tap only shows a toast. The handler's delegate type needs a return
                // value, so null is returned.
                mainListAdapter.ItemClick += (sender, e) =>
                {
                    NativeHelper.ShowToast("Click happened here at! ");
                    return null;
                };
            }
            return view;
        }

        /// <summary>
        /// StartActivity goes through the fragment, so the fragment must be attached to its
        /// activity when this runs.
        /// </summary>
        public void rateApp()
        {
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(GetString(Resource.String.rate_url)));
            StartActivity(intent);
        }
        /// <summary>
        /// Hides any soft keyboard left open by an earlier screen each time this screen resumes.
        /// Any exception is caught and ignored.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            {
                try
                {
                    if (this.View != null)
                    {
                        InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(this.View.WindowToken, HideSoftInputFlags.NotAlways);
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
        }

        /// <summary>
        /// Each call creates a new dialog on MainActivity.Current and replaces the static
        /// reference. The transparent window background lets the customdialograte layout's own
        /// shape show.
        /// </summary>
        public static void recommendDialog()
        {
            dialog = new Dialog(MainActivity.Current);
            dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            dialog.SetContentView(Resource.Layout.customdialograte);
            dialog.Show();
        }

        /// <summary>
        /// Runs Process.Data on a thread-pool thread and resumes on the UI context.
        /// </summary>
        private async Task<String> processCall(int mode, String data)
        {
            return await Task.Run(() =>
            {
                return Process.Data(mode, data);
            }
            ).ConfigureAwait(continueOnCapturedContext: true);
        }
    }
}
