/*
 * Shows a fare result as a list: a header row with source, destination, distance, quota and total,
 * followed by the fare breakdown rows with the last one highlighted. GetItemViewType makes
 * position 0 the header. OnCreateViewHolder inflates the layout for that type and looks up every
 * field id in it, and OnBindViewHolder fills either the header or a row. getTotalAmt reads the
 * total from the same breakdown list.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using RailApp.Droid.Fragments;
using RailApp.Services;
using System.Collections.Generic;
using RailApp.Helpers;

namespace RailApp.Droid.Fragments.FareEnquiry
{
    class FareEnquiryResultListAdapter : RecyclerView.Adapter
    {
        Context context;
        FareData fareData;
        int listPosition;

        public FareEnquiryResultListAdapter(Context context, FareData fareData)
        {
            this.context = context;
            this.fareData = fareData;
        }
        

        public override int ItemCount
        {
            // Count equals the breakdown list size; position 0 is the header, so entries 1 through
            // Count - 1 appear as rows.
            get { return fareData.List.Count; }
        }

        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView leftPart { get; set; }
            public TextView rightPart { get; set; }

            public TextView from { get; set; }
            public TextView to { get; set; }
            public TextView distance { get; set; }
            public TextView quota { get; set; }
            public LinearLayout mainView { get; set; }

            public TextView amt { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            listPosition = position;

            // Exceptions while binding are caught and dropped, leaving that row partly filled.
            try
            {
                if (position == 0)
                {
               

                    view.from.Text = fareData.Source;
                    view.to.Text = fareData.Destination;
                    view.distance.Text = fareData.Distance;
                    view.quota.Text = fareData.QuotaCode;
                    view.amt.Text = getTotalAmt();

                   


                }
                else
                {

                    view.leftPart.Text = fareData.List[position].LeftPart;
                    view.rightPart.Text = fareData.List[position].RightPart;

                    // The last position gets a light blue background and white text. The else
                    // branch resets white and gray because holders are reused and would otherwise
                    // keep the highlight. Example: with 4 entries, position 3 is highlighted.
                    if (position == fareData.List.Count - 1)
                    {
                        view.mainView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.light_blue)));
                        view.leftPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        view.rightPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                    }
                    else
                    {
                        view.mainView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        view.leftPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.gray)));
                        view.rightPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.gray)));

                    }
                }
            }
            catch(Exception e)
            {

            }
            
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;

            if (viewType == 0)
            {

                itemView = LayoutInflater.From(parent.Context)
               .Inflate(Resource.Layout.fare_result_item_view_desc, parent, false);
            }
            else
            {

                itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fare_history_detailed_item_view, parent, false);
        
            }
            // Both layouts are searched for every id. FindViewById returns null for ids the
            // inflated layout lacks, so a header holder has null row fields and a row holder has
            // null header fields, matching what OnBindViewHolder uses for each type.
            TextView leftPart = itemView.FindViewById<TextView>(Resource.Id.fareDetailedLeftPart);
            TextView rightPart = itemView.FindViewById<TextView>(Resource.Id.fareDetailedRightPart);

            TextView from = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedSourceTextView);
            TextView to = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedDestinationTextView);
            TextView distance = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedDistanceTextView);
            TextView quota = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedQuotaTextView);
            TextView amt = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedAmtTextView);

            LinearLayout mainView = itemView.FindViewById<LinearLayout>(Resource.Id.fare_history_main_view);

            MyView vh = new MyView(itemView)
            {
                leftPart = leftPart,
                rightPart = rightPart,
                from = from,
                to = to,
                distance = distance,
                quota = quota,
                amt = amt,
                mainView =mainView
            };

            return vh;
        }

        public override int GetItemViewType(int position)
        {

            if (isPositionHeader(position))
            {
                return 0;
            }
            else
            {

                return 1;

            }

        }

        private bool isPositionHeader(int position)
        {
            return position == 0;
        }

        /// <summary>
        /// Returns the RightPart of the first entry whose LeftPart equals "Total Fare" exactly, or
        /// "0" when none does. Example: ("Base Fare","100"), ("Total Fare","120") gives "120". A
        /// null LeftPart throws, and the caller's catch drops it.
        /// </summary>
        private string getTotalAmt()
        {
            for (int i = 0; i < fareData.List.Count; i++)
            {
                if (fareData.List[i].LeftPart.Equals("Total Fare"))
                {
                    return fareData.List[i].RightPart;
                }

            }

            return "0";



        }
    }



}
