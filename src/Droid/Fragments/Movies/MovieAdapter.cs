/*
 * Binds a list of results items to movie cards in a RecyclerView and opens a detail screen when a
 * card is tapped. The constructor loads two string arrays, language names and their codes, and
 * getLanguage matches them by index so a readable language can follow the title. Each bound card
 * gets a nested staggered grid of genre rows from GereneAdapter and keeps its list position in its
 * Tag. The adapter itself is the click listener, so OnClick reads that Tag and fetches details off
 * the UI thread through processCall. On success it passes both the list item and the fetched JSON
 * in a Bundle to MovieDetail.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Linq;
using RailApp.Helpers;
using RailApp.Services;
using Newtonsoft.Json;
using Square.Picasso;

namespace RailApp.Droid.Fragments.Movies
{
    class MovieAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        /// <summary>
        /// Used by both binding and click handling; the positions stored in card tags index into
        /// it, so reordering it without rebinding would open the wrong film.
        /// </summary>
        List<results> response;
        Context cntx;
        View viewx;

        string[] langlist;
        string[] langaliaslist;


        public MovieAdapter(List<results> response, Context cntx, View viewx)
        {
            this.response=response;
            this.cntx = cntx;
            this.viewx = viewx;
            // The two arrays are read in parallel: the code at index i of Langauage_abbr names the
            // language at index i of language_list.
            langlist = cntx.Resources.GetStringArray(Resource.Array.language_list);
            langaliaslist = cntx.Resources.GetStringArray(Resource.Array.Langauage_abbr);
        }
        public override int ItemCount
        {
            get
            {
                return response.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var holderr = holder as MyView;

            // A missing language code shows the bare title; otherwise the language name from
            // getLanguage is appended in brackets.
            if (string.IsNullOrEmpty(response[position].original_language))
            {
                holderr.Title.Text = response[position].title;
            }
            else
            {
                holderr.Title.Text = response[position].title + " (" + getLanguage(response[position].original_language) + ")";
            }
            holderr.date.Text = response[position].release_date;
            // Picasso loads poster and backdrop asynchronously and shows the placeholder drawables
            // until each image arrives.
            Picasso.With(cntx).Load(response[position].poster_path).Placeholder(Resource.Drawable.image_loader).Into(holderr.MainImg);
            Picasso.With(cntx).Load(response[position].backdrop_path).Placeholder(Resource.Drawable.back_img).Into(holderr.BackImg);
            new GridLayoutManager(cntx, 1);
            // Three spans in vertical orientation (1). A new manager and genre adapter are made on
            // every bind because recycled holders may still show another film's genres.
            var grid = new StaggeredGridLayoutManager(3, 1);

            holderr.Gerene.SetLayoutManager(grid);
            // genrename is split on commas without trimming, so "Action, Drama" gives "Action" and
            // " Drama".
            RecyclerView.Adapter adapter = new GereneAdapter(new List<string>(response[position].genrename.Split(',')));

            holderr.Gerene.SetAdapter(adapter);
            // One listener serves every card, so the position written to Tag is what tells OnClick
            // which film was tapped; it is reset on each bind because holders are recycled.
            holderr.Movie_container.SetOnClickListener(this);
            holderr.Movie_container.Tag = position;
        }

        /// <summary>
        /// Scans every code, so when codes repeat the last matching index wins; a code with no
        /// match leaves pos at 0 and returns the first language name rather than failing.
        /// </summary>
        public string getLanguage(string langCode)
        {

                int pos = 0;
                for (int i = 0; i < langaliaslist.Length; i++)
                {
                    if (langCode == langaliaslist[i])
                    {
                        pos = i;
                    }
                }

            
            return langlist[pos];
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_movie_d, parent, false);
            var imgMain = view.FindViewById<ImageView>(Resource.Id.img_main_m);
            var imgback = view.FindViewById<ImageView>(Resource.Id.img_backdrop_m);
            var title = view.FindViewById<TextView>(Resource.Id.text_mv_title_m);
            var date = view.FindViewById<TextView>(Resource.Id.text_mv_date_m);
            var Fl = view.FindViewById<FrameLayout>(Resource.Id.mv_Fl_m);
            var grenelist = view.FindViewById<RecyclerView>(Resource.Id.list_genere_m);
            var Mv_container = view.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.mv_container_m);
            return new MyView(view, response) { MainImg = imgMain, BackImg = imgback, Title = title, date = date, Fl = Fl, Gerene = grenelist, Movie_container = Mv_container };
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.mv_container_m)
            {

                getMoviesDetailsAsync(v);
            }
        }
        /// <summary>
        /// Shows the toolbar spinner, waits for the detail call and hides the spinner after either
        /// outcome; being async void, it hands control back to OnClick at the first await.
        /// </summary>
        private async void getMoviesDetailsAsync(View v)
        {
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_toolbar).Visibility = ViewStates.Visible;
            // Takes the item at the tapped position, so the object passed on and the id sent below
            // come from the same film.
            var selectedObj = response[Convert.ToInt32(v.Tag)];
            var _json = await processCall(245, response[Convert.ToInt32(v.Tag)].id.ToString());
            // An empty object, or text that NativeHelper.IsJson rejects, counts as no details and
            // shows a toast instead of navigating.
            if (_json.ToString() != "{}" && NativeHelper.IsJson(_json.ToString()))
            {

                var bndl = new Android.OS.Bundle();
                bndl.PutString("movie_obj", JsonConvert.SerializeObject(selectedObj));
                // _json is already a string, so serializing it stores it as a quoted JSON string
                // literal.
                bndl.PutString("movie_dtls", JsonConvert.SerializeObject(_json));
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.bringFragment(MainActivity.Current, MovieDetail.newInstance(bndl), true, null);
                });
            }
            else
            {
                NativeHelper.ShowToast("Movie information not found.");

            }
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_toolbar).Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Runs the blocking Process.Data on a thread-pool thread; ConfigureAwait(true) resumes on
        /// the captured context, so the caller continues on the UI thread and may touch views.
        /// </summary>
        private async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            var _json = await System.Threading.Tasks.Task.Run(() =>
            {
                return Process.Data(mode, data);
            }).ConfigureAwait(true);
            return _json;
        }

        public class MyView : RecyclerView.ViewHolder
        {

            List<results> list;
            public View mainview { get; set; }
            public ImageView MainImg { get; set; }
            public ImageView BackImg { get; set; }
            public TextView Title { get; set; }
            public TextView date { get; set; }
            public FrameLayout Fl { get; set; }
            public RecyclerView Gerene { get; set; }
            public Android.Support.V7.Widget.CardView Movie_container { get; set; }
            public MyView(View view, List<results> list) : base(view)
            {
                mainview = view;
                this.list = list;
            }
        }
    }
}
