/*
 * Binds each category to a grid cell and routes taps. OnBindViewHolder writes the name and icon,
 * tints the cell's background with the category colour and packs position, name and icon resource
 * id into the cell's Tag as one comma-separated string. OnClick splits that Tag back apart to
 * choose the next screen, so binding and clicking must agree on its format. The adapter itself is
 * the click listener for every cell.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Square.Picasso;
using Android.Support.V7.Widget;
using Android.OS;
using RailApp.Helpers;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using System;
using Android.App;
using Android.Graphics;

namespace RailApp.Droid.Fragments.NearBy
{
    class NearByAdapter : RecyclerView.Adapter, Android.Views.View.IOnClickListener
    {
        List<RailApp.Services.NearByObject> nearby;
        Context cntx;
        List<int> resId;
        public NearByAdapter(List<RailApp.Services.NearByObject> nearby, Context cntx)
        {
            this.nearby = nearby;
            this.cntx = cntx;
            resId = new List<int>();
            resId.Add(2131230948);

        }

        public override int ItemCount => nearby.Count;
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView myholder = holder as MyView;
            myholder.Text.Text = nearby[position].Name;
            Picasso.With(cntx).Load(nearby[position].ResId).Into(myholder.Img);  
             // The Tag reads "position,name,resId"; for example, position 3 named Bus Stand gives
             // "3,Bus Stand," followed by its id. OnClick takes field 0 as position, 1 as name and
             // 2 as drawable id, so a name must not contain a comma.
             myholder.Ll.Tag = position.ToString() + "," + nearby[position].Name + "," + nearby[position].ResId;
            

            // The cast needs the itemll background to be a shape drawable, and Clr must be a
            // colour string that Color.ParseColor accepts, such as "#RRGGBB".
            GradientDrawable b = (GradientDrawable)myholder.Ll.Background;
            b.SetColor(Color.ParseColor(nearby[position].Clr));
            myholder.Ll.SetOnClickListener(this);
        }

        /// <summary>
        /// Holds the views found once in OnCreateViewHolder, so binding never searches the layout
        /// again.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView Text { get; set; }
            public ImageView Img { get; set; }
            public LinearLayout Ll { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;
            }

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemview = LayoutInflater.From(parent.Context).Inflate
                (Resource.Layout.nearbyrecyclerlayout, parent, false);

            ImageView img = itemview.FindViewById<ImageView>(Resource.Id.imgView);
            TextView text = itemview.FindViewById<TextView>(Resource.Id.txtview);
            LinearLayout ll = itemview.FindViewById<LinearLayout>(Resource.Id.itemll);
            MyView tvh = new MyView(itemview) { Img = img, Text = text, Ll = ll };
            return tvh;
        }

        public void OnClick(Android.Views.View v)
        {
            //replace fragment
            if (v.Id == Resource.Id.itemll)
            {
                // The map is centred on the user, so without a known geoLocation a tap only asks
                // for location permission.
                if (NativeHelper.geoLocation != null)
                {
                    var tag = v.Tag.ToString();
                    string[] a1 = tag.Split(',');
                    var bundle = new Bundle();

                    // Position 0 opens picsFragment instead of a map. Positions 1 to 53 pass the
                    // name and icon id to the map fragment, and positions 54 and above get an
                    // empty bundle.
                    if (Convert.ToInt32(a1[0]) == 0)
                    {
                        MainActivity.Current.RunOnUiThread(() =>
                        { MainActivity.bringFragment(MainActivity.Current, picsFragment.newInstance(null), true); });
                        return;
                    }
                    if (Convert.ToInt32(a1[0]) < 54 && Convert.ToInt32(a1[0]) > 0)
                    {
                        bundle.PutString("nearby_type", a1[1]);
                        bundle.PutInt("image_id", Convert.ToInt32(a1[2]));
                    }

                    MainActivity.Current.RunOnUiThread(() => { MainActivity.bringFragment(MainActivity.Current, NearByMapFragment.newInstance(bundle), true); });
                }
                else
                {
                    NativeHelper.CheckPermission();
                }
            }
        }
    }
}
