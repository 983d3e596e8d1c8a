/*
 * Feeds the home screen's RecyclerView with a fixed set of sixteen menu tiles and turns a tap on a
 * tile into navigation. The constructor builds one RailwaysItem per tile from the NativeHelper
 * title and image tables. OnCreateViewHolder inflates a tile and wraps it in MyView, and
 * OnBindViewHolder copies in the title and image of the item at that position. Each MyView handles
 * its own click and picks the destination from the holder's current layout position. The order of
 * the tiles built in the constructor and the case order of the switch in bindSelection must
 * therefore stay in step.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RailApp.Droid.Fragments.BookCancelTickets;
using RailApp.Droid.Fragments.LiveStatus;
using RailApp.Droid.Fragments.LiveStationAndPlatform;
using RailApp.Droid.Fragments.SearchTrains;
using RailApp.Droid.Fragments.PNR;
using RailApp.Droid.Fragments.Route;
using Android.Support.V7.Widget;
using RailApp.Helpers;
using Android.Content.PM;
using Android;
using RailApp.Services;
using Square.Picasso;
using RailApp.Droid.Fragments.Guide;
using RailApp.Droid.Fragments.TrainCancelled;
using static RailApp.Droid.Fragments.TrainCancelled.CancelledTrainsBase;
using RailApp.Droid.Fragments.CoachLocator;
using HtmlAgilityPack;
using RailApp.Droid.Fragments.Alarm;

namespace RailApp.Droid.Fragments.Home
{
    public class MainListAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Used only to get a LayoutInflater when tiles are created.
        /// </summary>
        Context context;
        /// <summary>
        /// One entry per tile, in display order; index i here is the position that bindSelection
        /// maps to case i.
        /// </summary>
        List<RailwaysItem> railwaysItems;
        /// <summary>
        /// Copied into a new list at construction. setHomeTabs reads only its even indices, and the
        /// same list is handed to every view holder.
        /// </summary>
        List<string> SelectionString = new List<string>(NativeHelper.HomeSelectionString());
        /// <summary>
        /// Drawable ids indexed by tile number; it needs at least sixteen entries, or the
        /// constructor's loop throws.
        /// </summary>
        int[] SelectionImage = NativeHelper.HomeSelectionImage();
        string[] backgroundColors;

        /// <summary>
        /// Field initializers have already filled SelectionString and SelectionImage, so the loop
        /// can read them. Sixteen is the tile count and matches cases 0 through 15 in
        /// bindSelection, so adding a tile means raising it, extending both tables and adding a
        /// case.
        /// </summary>
        public MainListAdapter(Context context)
        {
            this.context = context;

            railwaysItems = new List<RailwaysItem>();
            for(int i = 0; i < 16; ++i)
            {
                setHomeTabs(i);
            }
        }

        /// <summary>
        /// Fixed after construction unless setHomeTabs is called again to append a tile.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return railwaysItems.Count;
            }
        }

        public Func<object, object, object> ItemClick { get; internal set; }

        public override long GetItemId(int position)
        {
            return base.GetItemId(position);
        }

        /// <summary>
        /// Every holder comes from OnCreateViewHolder, so the cast to MyView holds. Binding only
        /// swaps text and image; the click handler attached at creation stays valid because it
        /// looks up the position only when tapped.
        /// </summary>
        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            MyView vh = holder as MyView;
            vh.SubTtitle.Text = railwaysItems[position].ItemSubTitle;
            vh.ImageView.SetImageResource(railwaysItems[position].ItemImage);
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because the RecyclerView attaches the tile itself, while
            // passing the parent lets the layout params from the tile layout apply.
            View itemView = LayoutInflater.From(context).
                   Inflate(Resource.Layout.MainMenuItemlist, parent, false);

            TextView subtitle = itemView.FindViewById<TextView>(Resource.Id.sub_title_text);
            ImageView image = itemView.FindViewById<ImageView>(Resource.Id.image_view);

            // Each holder keeps the found views for binding and receives the shared title list.
            MyView vh = new MyView(itemView, SelectionString)
            {
                ImageView = image,
                SubTtitle = subtitle
            };
            return vh;
        }

        /// <summary>
        /// View holder for one tile, which also owns the tile's click handler.
        /// </summary>
        public class MyView : Android.Support.V7.Widget.RecyclerView.ViewHolder
        {
            public View Mainview { get; set; }
            public ImageView ImageView { get; set; }
            public TextView SubTtitle { get; set; }

            private int position { get; set; }

            private List<string> Selection;

            /// <summary>
            /// The handler is attached once per holder rather than once per bind, so recycled
            /// holders never stack several handlers.
            /// </summary>
            public MyView(View view, List<string> selection) : base(view)
            {
                Mainview = view;
                Selection = selection;
                Mainview.Click += bindSelection;
            }

            /// <summary>
            /// Reads LayoutPosition at tap time, which is the position of the item the holder shows
            /// now, and opens the matching screen through MainActivity.bringFragment posted with
            /// RunOnUiThread. Any exception raised while doing so is caught and discarded, so a
            /// failed tap leaves the menu unchanged.
            /// </summary>
            void bindSelection(object sender, EventArgs e)
            {
                try
                {
                    switch (LayoutPosition)
                    {
                        // Case numbers are tile positions as built by the constructor's loop.
                        case 0:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, FindTrain.newInstance(null), true, null);
                            });
                            break;
                        case 1:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, PNR.PNR.newInstance(null), true, null);
                            });
                            break;
                        case 2:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, LiveStatusFragment.newInstance(null), true, null);
                            });
                            break;
                        // Tiles 3 and 4 both open FindTrainChildFragment and differ only in the
                        // "title" string put into its bundle.
                        case 3:
                            Bundle seatbun = new Bundle();
                            seatbun.PutString("title", MainActivity.Current.GetString(Resource.String.seat_availability));
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current,FindTrainChildFragment.newInstance(seatbun), true, null);
                            });
                            break;
                        case 4:
                            Bundle bun = new Bundle();
                            bun.PutString("title", MainActivity.Current.GetString(Resource.String.barth_availability));
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, FindTrainChildFragment.newInstance(bun), true, null);
                            });
                            break;
                        case 5:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, RouteSearch.newInstance(null), true, null);
                            });
                            break;
                        case 6:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, LiveStationStatus.newInstance(null), true, null);
                            });
                            break;
                        case 7:
                            // Tiles 7 and 8 both open CancelledTrainsBase. The enum value is
                            // serialized to JSON with Newtonsoft.Json and travels as a string
                            // under "cancelOrRescheduled".
                            Bundle cnclbundle = new Bundle();
                            var cancelled = Newtonsoft.Json.JsonConvert.SerializeObject(CancelledTrainsBase.CancelOrRescheduled.CANCELLED_TRAINS);
                            cnclbundle.PutString("cancelOrRescheduled", cancelled);
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, CancelledTrainsBase.newInstance(cnclbundle), true, null);
                            });
                            break;
                        case 8:
                            Bundle bundle = new Bundle();
                            var rescheduled = Newtonsoft.Json.JsonConvert.SerializeObject(CancelledTrainsBase.CancelOrRescheduled.RESCHEDULED_TRAINS);
                            bundle.PutString("cancelOrRescheduled", rescheduled);
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, CancelledTrainsBase.newInstance(bundle), true, null);
                            });
                            break;
                        case 9:
                            // Below Android 6.0 (API 23), the booking page opens in another app
                            // through an ACTION_VIEW intent. From 6.0 on, it loads inside
                            // HtmlFragment with isSELROVEX set.
                            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                            {
                                var uri = Android.Net.Uri.Parse("https://www.selrovex.co.in/nget/train-search");
                                var intent = new Intent(Intent.ActionView, uri);
                                MainActivity.Current.RunOnUiThread(() =>
                                {
                                    MainActivity.Current.StartActivity(intent);
                                });
                            }
                            else
                            {
                                HTML_RequestData request_data = new HTML_RequestData();
                                request_data.URL = "https://www.selrovex.co.in/nget/train-search";
                                request_data.Title = MainActivity.Current.GetString(Resource.String.selrovex_black_box);
                                request_data.isSELROVEX = true;
                                MainActivity.Current.RunOnUiThread(() =>
                                {
                                    MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, request_data), true, null);
                                });
                            }
                            break;
                        case 10:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, Fragments.CoachLocator.CoachLocator.newInstance(null), true, null);
                            });
                            break;
                        case 11:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, PlatformLocator.newInstance(null), true, null);
                            });
                            break;
                        case 12:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, SeatMap.newInstance(null), true, null);
                            });
                            break;
                        case 13:
                            
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, AlarmStationFragment.newInstance(null), true, null);
                            });
                            break;
                        case 14:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, Guide.Guide.newInstance(null), true, null);
                            });
                            break;
                        case 15:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, Fragments.Guide.More.newInstance(null), true, null);
                            });
                            break;
                        // Any other position falls back to the PNR screen, the same as tile 1.
                        // This includes -1, which RecyclerView reports when a holder has no
                        // position.
                        default:
                            MainActivity.Current.RunOnUiThread(() =>
                            {
                                MainActivity.bringFragment(MainActivity.Current, PNR.PNR.newInstance(null), true, null);
                            });
                            break;
                    }

                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Appends a tile with title SelectionString[index * 2] and image SelectionImage[index].
        /// For example, index 3 reads title 6 and image 3, so sixteen tiles need at least 31 title
        /// strings.
        /// </summary>
        public void setHomeTabs(int index)
        {
            railwaysItems.Add(new RailwaysItem { ItemSubTitle = SelectionString[index * 2], ItemImage = SelectionImage[index] });
        }
    }
}
