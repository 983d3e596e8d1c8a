/*
 * Lists popular movies, suggests titles as the user types, and opens a detail page for a chosen
 * title. MovieFragment loads the list through NativeHelper.processCall into a MovieAdapter. Typing
 * three or more characters fetches matches, stores them in the shared response field, and gives
 * their titles to a SearchAdapter, whose ArrayFilterr narrows them by prefix. Picking a suggestion
 * finds the matching result in that same response field, serializes it under "movie_obj" and shows
 * MovieDetail. MovieDetail reads "movie_obj" and "movie_dtls" from its arguments, fills the
 * poster, backdrop, title, rating, runtime and overview, and lists the cast with
 * MovieDetailAdapter. Both fragments show and hide the activity's progressBar1 around their work.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Locations;
using Java.Util;
using Android.Content;
using Android.Net;
using RailApp.Droid;
using System.Threading.Tasks;
using RailApp.Services;
using Android.Support.V4.App;
using Android.Graphics.Drawables;
using System.Net.Http.Headers;
using Square.Picasso;
using Android.Support.V7.Widget;
using RailApp.Helpers;
using Newtonsoft.Json;
using Android.Support.V7.Widget.Helper;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Content.Res;
using Android.Support.Design.Internal;
using Android.Support.V7.App;
using Android.Text;
using Android.Text.Style;

namespace RailApp.Droid.Fragments.Movies
{
    public class MovieFragment : Android.Support.V4.App.Fragment
    {
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        MovieAdapter recyclerview_adapter;
        View rootView;
        /// <summary>
        /// Set in OnAttach and used to change the title and refresh the options menu.
        /// </summary>
        AppCompatActivity appCompatActivity;
        private bool _UserVisibleHint;
        /// <summary>
        /// Holds the latest suggestion reply from autoText. The ItemClick handler reads it to map
        /// the picked title back to a full result object.
        /// </summary>
        VideoObject response;
        FloatingActionButton refresh_movies;
        bool searchWired;

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the host activity is not an
            // AppCompatActivity.
            appCompatActivity = (AppCompatActivity)context;
        }
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new MovieFragment();

            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            fragment._UserVisibleHint = false;
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
           
        }
        public override void SetMenuVisibility(bool menuVisible)
        {
            // SetMenuVisibility(true) arrives when this fragment becomes the shown page. The list
            // is reloaded only once rootView exists, so no load runs before OnCreateView.
            if (menuVisible && rootView != null)
            {
                bindMovies();
            }
        }
        public override void OnHiddenChanged(bool hidden)
        {
            
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // rootView is kept across OnCreateView calls, so a recreated view reuses the inflated
            // layout and the loaded list. Setting the title, hiding the progress bar and the first
            // load happen only on the first call.
            if (rootView == null)
            {
                rootView = inflater.Inflate(Resource.Layout.MovieIndex, container, false);
                appCompatActivity.Title = RailApp.Droid.MainActivity.Current.Resources.GetString(Resource.String.HotMovies);
                RailApp.Droid.MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;

                refresh_movies = (FloatingActionButton)rootView.FindViewById(Resource.Id.refresh_movies);
                
                bindMovies();
            }

            // The floating button reloads the list through bindMovies.
            refresh_movies.Click += (object o, EventArgs e) =>
            {
                bindMovies();
            };


            return rootView;
        }
       
        private void bindMovies()
        {
            try {
                // The progress bar is shown first. setupMainViewAsync hides it when its load ends.
                RailApp.Droid.MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Visible;
                var checkFragment = RailApp.Droid.MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.content_frame);
                // Work runs only when content_frame exists and already holds a child view.
                if (checkFragment != null && checkFragment.ChildCount > 0)
                {
                    // setupMainViewAsync is async void, so the list keeps loading in the
                    // background while the search handlers are attached right after it.
                    setupMainViewAsync();
                    var autockomplete = rootView.FindViewById<AutoCompleteTextView>(Resource.Id.autocomplete_movies);
                    // The search box is wired once; a reload must not add its handlers again.
                    if (searchWired) return;
                    searchWired = true;
                    autockomplete.TextChanged += autoText;
                    autockomplete.ItemClick += async (object s, AdapterView.ItemClickEventArgs ar ) =>
                    {
                        var texxt = s as EditText;
                        // The picked text is trimmed and compared exactly with each title in the
                        // latest reply. With duplicate titles, the first match wins, and no match
                        // does nothing.
                        if (!string.IsNullOrEmpty(texxt.Text) && response.results.Count > 0)
                        {
                            var chkselection = response.results.Where(x => x.title.Equals(texxt.Text.Trim())).FirstOrDefault();
                            if (chkselection != null)
                            {
                                InputMethodManager imm = (InputMethodManager)RailApp.Droid.MainActivity.Current.GetSystemService(Context.InputMethodService);
                                // The keyboard is hidden before moving to the detail page.
                                imm.HideSoftInputFromWindow(texxt.WindowToken, 0);
                                var bndl = new Bundle();
                                // The whole result is serialized so that MovieDetail can
                                // deserialize the same results type from "movie_obj".
                                bndl.PutString("movie_obj", JsonConvert.SerializeObject(chkselection));
                                // A suggestion carries no details, so they are fetched here with
                                // mode 245, as MovieAdapter does for a tapped card.
                                bndl.PutString("movie_dtls", JsonConvert.SerializeObject(await NativeHelper.processCall(245, chkselection.id.ToString())));
                                RailApp.Droid.MainActivity.Current.RunOnUiThread(() =>
                                {
                                    MainActivity.bringFragment(MainActivity.Current, MovieDetail.newInstance(bndl), true);
                                });
                            }
                        }
                    };

                }
            }catch(Exception ex)
            {

            }
        }
        private async void autoText(object sender, Android.Text.TextChangedEventArgs e)
        {
            // string.Concat joins the changed character sequence into one string. For example,
            // "ava" (3 characters) starts a lookup, while "av" does not.
            var chkMessage = string.Concat(e.Text);
            string res = "";
            if (chkMessage.Length >= 3)
            {
                try {
                    // The JSON reply replaces the shared response field, so a later pick is
                    // matched against the most recent reply.
                    res = await NativeHelper.processCall(243, chkMessage);
                    response = JsonConvert.DeserializeObject<VideoObject>(res);
                    List<string> suggest = new List<string>();
                    // Suggestions are the result titles in reply order, and the list is empty when
                    // nothing matches.
                    if (response != null && response.results.Count > 0)
                    {
                        foreach (var item in response.results)
                        {
                            suggest.Add(item.title);
                        }
                    }

                    var searchtxt = sender as AutoCompleteTextView;
                    // A new SearchAdapter replaces the previous suggestions on every lookup.
                    var adapter = new SearchAdapter(Context);
                    adapter.OriginalItems = suggest.ToArray();
                    searchtxt.Adapter = adapter;
                }catch(Exception ex)
                {

                }
            }
        }
        public async void setupMainViewAsync()
        {
            try {
                RailApp.Droid.MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Visible;

                var response = await NativeHelper.processCall(244, "");
                // The reply is used only when it is not "Error", not empty and valid JSON.
                // Otherwise the else branch sets an empty MovieAdapter, which clears the list.
                if (response != "Error" && !string.IsNullOrEmpty(response) && NativeHelper.IsJson(response.ToString()))
                {
                    // A reply that contains the text Status":false is treated as a failure, and
                    // its Message is shown as a toast.
                    if (!response.Contains("Status\":false"))
                    {
                        Context ctx = this.Context;
                        var res = JsonConvert.DeserializeObject<VideoObject>(response);
                        // With no results, only the options menu is refreshed, so any adapter
                        // already set stays in place.
                        if (res.results.Count == 0)
                        {
                            appCompatActivity.InvalidateOptionsMenu();
                        }
                        else
                        {
                            recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView_movies);
                            // The value 1 selects vertical orientation, the same as
                            // LinearLayoutManager.Vertical.
                            recyclerview_layoutmanger = new LinearLayoutManager(ctx, 1, false);
                            recyclerview.SetLayoutManager(recyclerview_layoutmanger);

                            recyclerview_adapter = new MovieAdapter(res.results, ctx, rootView);
                            recyclerview.SetAdapter(recyclerview_adapter);
                        }
                    }
                    else
                    {
                        var msg = JsonConvert.DeserializeObject<VideoObject>(response).Message;
                        NativeHelper.ShowToast(msg);
                    }
                }
                else
                {
                    recyclerview = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView_movies);
                    recyclerview_layoutmanger = new LinearLayoutManager(Context, 1, false);
                    recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                    List<results> movieRes = new List<results>();
                    recyclerview_adapter = new MovieAdapter(movieRes, Context, rootView);
                    recyclerview.SetAdapter(recyclerview_adapter);
                }
                // Reached after any of the three outcomes. An exception goes to the catch instead
                // and skips this line.
                RailApp.Droid.MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;
            } catch (Exception ex)
            {
                // Any exception during the load, whether from the call, parsing or view lookup, is
                // reported with this single generic toast.
                NativeHelper.ShowToast("Internal Server Error!");
                return;
            }
        }
    }

    /// <summary>
    /// Supplies suggestions to an AutoCompleteTextView. An entry may have the form
    /// "title#subtitle": GetItem returns the part before '#', and GetView shows both parts on
    /// separate lines.
    /// </summary>
    public class SearchAdapter : BaseAdapter, IFilterable
    {
        String[] items;
        ArrayFilterr filterr;
        Context context;
        /// <summary>
        /// PublishResults replaces this array with the filtered array, so after filtering it holds
        /// only the current matches.
        /// </summary>
        public String[] OriginalItems
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }
        public SearchAdapter(Context context)
        {
            this.context = context;
        }
        public override int Count
        {
            get
            {
                return items.Length;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // This is the text the view inserts when an item is picked. For example, "Heat#1995"
            // gives "Heat". A null entry is returned as null.
            return items[position] == null ? items[position] : items[position].Split('#')[0];
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A fresh row is inflated on each call, and convertView is not reused.
            convertView = View.Inflate(context, Resource.Layout.list_location_items, null);

            var title = convertView.FindViewById<TextView>(Resource.Id.station_code);
            var subtitle = convertView.FindViewById<TextView>(Resource.Id.station_name);
            if (items[position] != null)
            {
                // For example, "Heat#1995" sets title "Heat" and subtitle "1995". An entry without
                // '#' goes wholly into the title, and the subtitle keeps its layout text.
                var values = items[position].Split('#');
                if (values.Length > 1)
                {
                    title.Text = values[0];
                    subtitle.Text = values[1];
                }
                else
                {
                    title.Text = items[position];
                }

            }
            else
            {
                // Null entries, such as the unfilled tail of an ArrayFilterr result, show as a
                // blank row with both texts hidden.
                title.Visibility = ViewStates.Gone;
                subtitle.Visibility = ViewStates.Gone;

            }
            return convertView;

        }
        public Filter Filter
        {
            get
            {
                // The filter is created on the first request and captures OriginalItems at that
                // moment. Because PublishResults later replaces OriginalItems but not the filter's
                // copy, each new constraint filters the full first list again.
                if (filterr == null)
                {
                    filterr = new ArrayFilterr();
                    filterr.OriginalData = OriginalItems;
                    filterr.SAdapter = this;
                }
                return filterr;
            }
        }
    }

    public class ArrayFilterr : Filter
    {
        string[] originalData;
        SearchAdapter adapter;
        public string[] OriginalData
        {
            get
            {
                return originalData;
            }
            set
            {
                originalData = value;
            }
        }
        public SearchAdapter SAdapter
        {
            get
            {
                return adapter;
            }
            set
            {
                adapter = value;
            }
        }
        protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
        {
            var returnObj = new FilterResults();
            // An empty or null constraint returns every original entry unchanged.
            if (constraint == null || constraint.Length() == 0)
            {
                returnObj.Values = OriginalData;
                returnObj.Count = OriginalData.Length;
            }
            else
            {
                // The array is sized to the full input and filled from the front, so the slots
                // after the matches stay null.
                string[] holdAllData = new string[originalData.Length];
                int counter = 0;

                foreach (string value in originalData)
                {

                    // The match is a case-insensitive prefix test using invariant upper case. For
                    // example, constraint "av" against ["Avatar","Up"] gives ["Avatar", null].
                    if (value.ToUpperInvariant().
                          StartsWith(constraint.ToString().ToUpperInvariant()))
                    {
                        holdAllData[counter] = value;
                        counter++;
                    }
                }
                returnObj.Values = holdAllData;
                // Count is the array length, not the number of matches, so it is non-zero whenever
                // the original data is non-empty.
                returnObj.Count = holdAllData.Length;
            }
            
            return returnObj;
        }
        protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
        {
            // When the count is 0, the adapter keeps its items and is marked invalid. Otherwise
            // the result array becomes the adapter's items and the list redraws.
            if (results.Count == 0)
            {
                SAdapter.NotifyDataSetInvalidated();
            }
            else
            {

                SAdapter.OriginalItems = (string[])results.Values;
                SAdapter.NotifyDataSetChanged();
            }

        }
    }
  
    public class MovieDetail : Android.Support.V4.App.Fragment
    {
        RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        RecyclerView.Adapter recyclerview_adapter;
        /// <summary>
        /// The view from OnViewCreated, which setupcastView uses to find the cast list.
        /// </summary>
        View viewx;
        AppCompatActivity appCompatActivity;

        TextView MovieTitle, MovieRating, MovieDesc, MovieDuration;
        LinearLayout ratingview, durationview;
        ImageView TitleImg, BackImg;
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            
        }
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new MovieDetail();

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
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try { 
            // The title is set here so that the toolbar block below can copy it into the support
            // action bar.
            RailApp.Droid.MainActivity.Current.Title = RailApp.Droid.MainActivity.Current.Resources.GetString(Resource.String.movie_detail);
            RailApp.Droid.MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;

            //Text area
            MovieTitle = (TextView)view.FindViewById(Resource.Id.movie_title);
            MovieRating = (TextView)view.FindViewById(Resource.Id.movie_rating);
            MovieDesc = (TextView)view.FindViewById(Resource.Id.movieoverview);
            MovieDuration = (TextView)view.FindViewById(Resource.Id.duration);
            durationview = (LinearLayout)view.FindViewById(Resource.Id.durationview);
            ratingview = (LinearLayout)view.FindViewById(Resource.Id.ratingLayout);

            //Image Area
            TitleImg = (ImageView)view.FindViewById(Resource.Id.header_cover_image);
            BackImg = (ImageView)view.FindViewById(Resource.Id.header_bgdrop);


            // The toolbar is recoloured, set as the support action bar, and given the up arrow,
            // with its title copied from the activity title set above.
            var toolbar = RailApp.Droid.MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }


            var checkFragment = RailApp.Droid.MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.content_frame);
            // This is the same content_frame check the list page uses before doing any work.
            if (checkFragment != null && checkFragment.ChildCount > 0)
            {
                this.viewx = view;
                // The string "null" is the default for both keys, so the detail loads only when
                // both arguments are present.
                string Movie_obj = Arguments.GetString("movie_obj", "null");
                string MovieDetailsRes = Arguments.GetString("movie_dtls", "null");
                if (!Movie_obj.Equals("null") && !MovieDetailsRes.Equals("null"))
                {
                    RailApp.Services.results ItemList = JsonConvert.DeserializeObject<RailApp.Services.results>(Movie_obj);
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Visible;
                    // This runs synchronously on the UI thread despite its name.
                    GetMovieDetailsAsync(ItemList, view, MovieDetailsRes);
                }
            }
            }
            catch (Exception ex)
            {
            }
        }


       

        private void GetMovieDetailsAsync(results MovieRes ,View view, string data)
        {
            // Without a type, DeserializeObject returns a JSON token, and its ToString gives JSON
            // text that is parsed again below. It is declared outside the try so the catch can log
            // it.
            var DetailRes = JsonConvert.DeserializeObject(data);

            try
            {
                // Picasso fetches the backdrop and poster from their paths and shows the logo
                // placeholders until each image loads.
                Picasso.With(Context).Load(MovieRes.backdrop_path).Placeholder(Resource.Drawable.logo_white).Into(BackImg);
                Picasso.With(Context).Load(MovieRes.poster_path).Placeholder(Resource.Drawable.logo).Into(TitleImg);


                MovieTitle.Text = MovieRes.title;
                // A rating of 0 or less hides the rating row. For example, 7.5 is shown as "7.5".
                if (MovieRes.vote_average <= 0)   ratingview.Visibility = ViewStates.Gone;
                else MovieRating.Text = Convert.ToString(MovieRes.vote_average);
                if (NativeHelper.IsJson(DetailRes.ToString()))
                {
                    MovieDeailObject movieobj = JsonConvert.DeserializeObject<MovieDeailObject>(DetailRes.ToString());
                    // The runtime comes from the first data entry. For example, 135 is shown as "2
                    // hrs 15 min", and 0 or less hides the duration row.
                    if (movieobj.data[0].runtime >= 1) MovieDuration.Text = CalcDuration(movieobj.data[0].runtime);
                    else durationview.Visibility = ViewStates.Gone;
                }


                MovieDesc.Text = MovieRes.overview;
                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;
                // The cast list is built from the same detail JSON text.
                setupcastView(DetailRes.ToString());

            } catch (Exception ex)
            {
                // The detail JSON is logged together with the exception. The progress bar is
                // hidden after this whether or not an error occurred.
                NativeHelper.LogException("Movie detail-->" + DetailRes, ex);
            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility = ViewStates.Gone;
        }

        private string CalcDuration(int runtime)
        {
            string video_runtime = "";
            int hrs, min = 0;
            // Integer division and remainder split the minutes. For example, 135 gives 2 and 15,
            // and 45 gives "0 hrs 45 min".
            hrs = runtime / 60;
            min = runtime % 60;
            video_runtime = video_runtime + hrs.ToString() + " hrs " + min.ToString() + " min";
            return video_runtime;
        }
        private async Task<string> processCall(int mode, string data)
        {
            // Process.Data runs on a thread-pool thread. ConfigureAwait(true) resumes on the
            // captured context, so the caller can touch views afterwards.
            return await Task.Run(() =>
            {
                return RailApp.Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }
        public void setupcastView(string res)
        {
            Context ctx = this.Context;
            var resp = JsonConvert.DeserializeObject<MovieDeailObject>(res);
            // With no cast, only the options menu is refreshed and no list is created.
            if(resp.data[0].casts.cast.Count == 0)
            {
                appCompatActivity.InvalidateOptionsMenu();
            }
            else
            {
                recyclerview = viewx.FindViewById<RecyclerView>(Resource.Id.recyclerView_casts);
                // Cast members scroll horizontally in a single row.
                recyclerview_layoutmanger = new LinearLayoutManager(ctx, LinearLayoutManager.Horizontal, false);
                recyclerview.SetLayoutManager(recyclerview_layoutmanger);

                recyclerview_adapter = new MovieDetailAdapter(resp.data[0].casts.cast, ctx, viewx);
                recyclerview.SetAdapter(recyclerview_adapter);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // Only inflation happens here. The views are found and filled in OnViewCreated.
            return inflater.Inflate(Resource.Layout.MovieDetail, container, false);
        }
    }

    /// <summary>
    /// Binds each cast member's name and profile photo into a horizontal list row.
    /// </summary>
    class MovieDetailAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        List<Cast> cast;
        Context cntx;
        View viewx;
        public MovieDetailAdapter(List<Cast> cast, Context cntx, View viewx)
        {
            this.cast = cast;
            this.cntx = cntx;
            this.viewx = viewx;
        }
        public override int ItemCount => cast.Count;


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView holders = holder as MyView;
            holders.Text.Text = cast[position].name;
            // A photo is requested only for a non-null, non-empty path. Otherwise the ImageView is
            // left as it is.
            if (cast[position].Profile_path != null && !cast[position].Profile_path.Equals(""))
                Picasso.With(this.cntx).Load(cast[position].Profile_path).Placeholder(Resource.Drawable.logo_white).Into(holders.Image);
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.movie_detail_crew, parent, false);
            var Image = itemView.FindViewById<ImageView>(Resource.Id.crew_profileimg);
            var Text = itemView.FindViewById<TextView>(Resource.Id.crew_name);

            // The image and name views are found once per holder, so binding only sets content.
            MyView vh = new MyView(itemView) { Image = Image, Text = Text };
            return vh;
        }
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }

            public ImageView Image { get; set; }
            public TextView Text { get; set; }
            
            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
