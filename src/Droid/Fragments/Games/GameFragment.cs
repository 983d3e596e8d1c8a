/*
 * Shows a three-column grid of browser games and opens the chosen game's page in an in-app HTML
 * fragment. GameFragment hides the main activity's progress bar. It builds the grid only when the
 * activity's container frame already has a child, using a GameAdapter over the names from
 * InitGameNames. The adapter links each position to a colour, an image and a URL by index, so the
 * order of the names, colours, images and switch cases must stay aligned. A tap reads the stored
 * site address, builds the game URL and hands it to MainActivity to show.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using RailApp.Services;
using Android.Widget;
using Android.Content;
using RailApp.Helpers;
using Android.Util;

namespace RailApp.Droid.Fragments.Games
{
    public class GameFragment : Android.Support.V4.App.Fragment
    {
        private RecyclerView recyclerview;
        private RecyclerView.Adapter recyclerview_adapter;
        private View viewx;
        private Android.Support.V7.App.AppCompatActivity appCompatActivity;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the host context is not an
            // AppCompatActivity.
            appCompatActivity = (Android.Support.V7.App.AppCompatActivity)context;

        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new GameFragment();
            if (bundle != null)
            {
                // A null bundle leaves Arguments unset rather than empty.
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

            return inflater.Inflate(Resource.Layout.game_fragment_model, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                (MainActivity.Current as Android.App.Activity).FindViewById<ProgressBar>(Resource.Id.myProgressBar).Visibility = ViewStates.Gone;
                viewx = view;
                FrameLayout frame = (MainActivity.Current as Android.App.Activity).FindViewById<FrameLayout>(Resource.Id.container);
                // The RecyclerView is set up only when the container's last child exists;
                // otherwise the fragment shows its bare layout.
                if (frame != null && frame.ChildCount > 0 && frame.GetChildAt(frame.ChildCount - 1) != null)
                {
                    recyclerview = view.FindViewById<RecyclerView>(Resource.Id.rv);

                    // The grid has 3 spans, and orientation 1 is vertical, so cells fill three
                    // columns and scroll downward.
                    StaggeredGridLayoutManager staggeredGridLayouyManager = new StaggeredGridLayoutManager(3, 1);
                    recyclerview.SetLayoutManager(staggeredGridLayouyManager);

                    List<GameObject> Go_List = InitGameNames();
                    recyclerview_adapter = new GameAdapter(Go_List, Context);
                    recyclerview.SetAdapter(recyclerview_adapter);
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and not rethrown.
                NativeHelper.LogException("Error", ex);
            }

        }
        /// <summary>
        /// The order in this list fixes each game's position, which GameAdapter uses to pick its
        /// colour, its image and its URL path.
        /// </summary>
        private List<GameObject> InitGameNames()
        {
            List<GameObject> game = new List<GameObject>();
            GameObject go = new GameObject();
            go.Name = "2048";
            game.Add(go);
            GameObject go2 = new GameObject();
            go2.Name = "Hextris";
            game.Add(go2);
            GameObject go3 = new GameObject();
            go3.Name = "Bunny";
            game.Add(go3);

            return game;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clearing first drops any items already in the menu before this fragment's menu is
            // inflated.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.tutorial_fragment_model, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }
    }
    /// <summary>
    /// One adapter instance is the click listener for every cell, and each cell's Tag tells it
    /// which position was tapped.
    /// </summary>
    class GameAdapter : RecyclerView.Adapter , View.IOnClickListener
    {
        private List<GameObject> game;
        Context cntx;
        /// <summary>
        /// Colour strings are indexed directly by position, so the item count must not exceed the
        /// three entries.
        /// </summary>
        List<string> clr;
        List<int> resId;
        public GameAdapter(List<GameObject> game, Context cntx)
        {
            this.game = game;
            this.cntx = cntx;
            clr = new List<string>();
            clr.Add("#2e63b8");
            clr.Add("#6855A4");
            clr.Add("#3cb371");

            resId = new List<int>();
            resId.Add(Resource.Drawable.game_2048);
            resId.Add(Resource.Drawable.game_Hextris);
            resId.Add(Resource.Drawable.game_bunny);
        }

        public override int ItemCount => game.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView ViewHolder = holder as MyView;

            ViewHolder.Text.Text = game[position].Name;
            // The image index wraps every three positions, so position 4 would use resId[1].
            Square.Picasso.Picasso.With(cntx).Load(resId[position%3]).Into(ViewHolder.Img);
            (ViewHolder.Ll.Background.Mutate() as Android.Graphics.Drawables.GradientDrawable).SetColor(Android.Graphics.Color.ParseColor(clr[position]));
            // The boxed int position is stored here so that OnClick can read it back.
            ViewHolder.Ll.Tag =position;
            ViewHolder.Ll.SetOnClickListener(this);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.gameframent_RecyclerView_Layout_model, parent, false);

            var img = v.FindViewById<ImageView>(Resource.Id.img);
            var txt = v.FindViewById<TextView>(Resource.Id.txt);
            var ll = v.FindViewById<LinearLayout>(Resource.Id.ll);

            var vh = new MyView(v) { Img = img, Text = txt, Ll=ll };
            return vh;
        }

        public void OnClick(View v)
        {
            // If no siteUrlValue is stored, the tap does nothing.
            if (Application.Current.Properties.ContainsKey("siteUrlValue"))
            {
                var value = Application.Current.Properties["siteUrlValue"].ToString();
                // Every occurrence of the API path segment is removed, which leaves the base
                // address that the game paths are appended to.
                string url = value.Replace("/api/rail3x/", "");
                Log.Debug("Url", url);
                // The tag was set from an int position, so its string parses back to the same
                // index.
                int clickedId = Convert.ToInt32(v.Tag?.ToString() ?? "");
                string URL_TEXT;
                switch (clickedId)
                {
                    case 0:
                        URL_TEXT = url + "/Games/2048/index.html";
                        break;
                    case 1:
                        URL_TEXT = url + "/Games/Hextris/index.html";
                        break;
                    // Any position other than 0 or 1 opens the Bunny page.
                    default:
                        URL_TEXT = url + "/Games/Bunny/index.html";
                        break;
                }

                // The request carries the page URL and the tapped game's name as its title, with
                // isSELROVEX set to true.
                HTML_RequestData BundleData = new HTML_RequestData
                {
                    URL = URL_TEXT,
                    Title = game[clickedId].Name,
                    isSELROVEX = true
                };
                // The new HtmlFragment is given no bundle and is passed the request data.
                MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, BundleData), true);
            }

        }

        /* MyView ViewHolder */
        public class MyView : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The constructor sets only mainview; Text, Img and Ll are assigned by the object
            /// initializer in OnCreateViewHolder.
            /// </summary>
            public View mainview { get; set; }
            public TextView Text { get; set; }
            public ImageView Img { get; set; }

            public LinearLayout Ll { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
