/*
 * Shows a list of genre names, one text row per string, inside a movie card. MovieAdapter builds a
 * new instance per bound card from the comma-split genre string, so ItemCount is that film's genre
 * count. OnCreateViewHolder inflates the row and caches its TextView in MyView so that binding
 * only sets text.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace RailApp.Droid.Fragments.Movies
{
    class GereneAdapter : RecyclerView.Adapter
    {
        List<string> list;

        public GereneAdapter(List<string> list)
        {
            this.list = list;
        }
        public override int ItemCount
        {
            get
            {
                return list.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast relies on holders coming from this adapter's OnCreateViewHolder; any other
            // holder type gives null here.
            var holderr = holder as MyView;
            holderr.Title.Text = list[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_genere_m, parent, false);
            var title = view.FindViewById<TextView>(Resource.Id.text_genere_title_m);

            return new MyView(view) { Title = title };
        }
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView Title { get; set; }
            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }
    }
}
