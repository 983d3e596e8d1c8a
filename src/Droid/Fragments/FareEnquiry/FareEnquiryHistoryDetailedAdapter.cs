/*
 * Shows one stored fare lookup as a list: a header row with the route summary and total, then one
 * row per fare breakdown entry. GetItemViewType marks position 0 as type 0. OnCreateViewHolder
 * inflates the header or row layout to match and fills only that layout's fields in MyView.
 * OnBindViewHolder then writes into whichever fields that type has. The header's total comes from
 * getTotalAmt, which scans the same breakdown list that the rows are drawn from.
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
    class FareEnquiryHistoryDetailedAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Used only to resolve colour resources through ContextCompat while binding.
        /// </summary>
        Context context;
        FareData fareData;
        int listPosition;

        public FareEnquiryHistoryDetailedAdapter(Context context, FareData fareData)
        {
            this.context = context;
            this.fareData = fareData;
        }

        /// <summary>
        /// Count equals the breakdown list size, and position 0 is taken by the header, so entries
        /// 1 through Count - 1 appear as rows. An empty list gives no rows at all, not even the
        /// header.
        /// </summary>
        public override int ItemCount
        {
            get { return fareData.List.Count; }
        }

        /// <summary>
        /// One holder class serves both layouts. A header holder has only from, to, distance, quota
        /// and amt set, and a row holder only leftPart, rightPart, textRupee and mainView; the rest
        /// stay null.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView leftPart { get; set; }
            public TextView rightPart { get; set; }
            public TextView textRupee { get; set; }

            public TextView from { get; set; }
            public TextView to { get; set; }
            public TextView distance { get; set; }
            public TextView quota { get; set; }
            public TextView amt { get; set; }
            public LinearLayout trainRoute { get; set; }
            public LinearLayout bookTicket { get; set; }
            public LinearLayout getAvailability { get; set; }
            public LinearLayout mainView { get; set; }

            public MyView(View view) : base(view)
            {
                mainview = view;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            listPosition = position;

            // Any exception raised while binding is caught and discarded, so a failure leaves that
            // row only partly filled.
            try
            {
                // Position 0 always arrives with a header holder, because GetItemViewType returns
                // 0 only there.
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
                    // The last position is drawn as the highlighted row: bold, light blue
                    // background, white text. Both branches set every style because RecyclerView
                    // reuses holders, and a row once bound as the last one would otherwise keep
                    // its highlight. Example: with 5 entries, position 4 is highlighted and
                    // positions 1 to 3 are plain.
                    if (position == fareData.List.Count - 1)
                    {
                        Typeface typeface = Typeface.Create("sans-serif", TypefaceStyle.Bold);

                        view.leftPart.Typeface = typeface;
                        view.rightPart.Typeface = typeface;


                        view.mainView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.light_blue)));
                        view.leftPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        view.rightPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        view.textRupee.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));

                    }
                    else
                    {
                        Typeface typeface = Typeface.Create("sans-serif", TypefaceStyle.Normal);

                        view.leftPart.Typeface = typeface;
                        view.rightPart.Typeface = typeface;

                        view.mainView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.white)));
                        view.leftPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.gray)));
                        view.rightPart.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.gray)));
                    view.textRupee.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.gray)));
                }

                    // Text is set after styling for every non-header row, taken from the entry at
                    // the same index as the position.
                    view.leftPart.Text = fareData.List[position].LeftPart;
                    view.rightPart.Text = fareData.List[position].RightPart;
              
            }
                
            }catch(Exception e)
            {

            }
            
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // View type 0 is the header; any other value gets the breakdown row layout.
            if (viewType == 0)
            {
                View itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fare_enquiry_detailed_desc, parent, false);
                TextView from = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedSourceTextView);
                TextView to = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedDestinationTextView);
                TextView distance = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedDistanceTextView);
                TextView quota = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedQuotaTextView);
                TextView amt = itemView.FindViewById<TextView>(Resource.Id.fareEnquiryDetailedAmtTextView);
                LinearLayout trainRoute = itemView.FindViewById<LinearLayout>(Resource.Id.btn_Route);
                LinearLayout getAvailability = itemView.FindViewById<LinearLayout>(Resource.Id.SeatAvailabilityBtn);
                LinearLayout bookTicket = itemView.FindViewById<LinearLayout>(Resource.Id.bookNow);
                trainRoute.Click += (sender, e) => iOnClickListener.OnButtonClicked(trainRoute, 0);
                getAvailability.Click += (sender, e) => iOnClickListener.OnButtonClicked(getAvailability, 0);
                bookTicket.Click += (sender, e) => iOnClickListener.OnButtonClicked(bookTicket, 0);

                MyView vh = new MyView(itemView)
                {
                    from = from,
                    to = to,
                    distance = distance,
                    quota = quota,
                    amt = amt,
                    trainRoute = trainRoute,
                    getAvailability = getAvailability,
                    bookTicket = bookTicket
                };

                return vh;
            }
            else
            {

                View itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fare_history_detailed_item_view, parent, false);
                TextView leftPart = itemView.FindViewById<TextView>(Resource.Id.fareDetailedLeftPart);
                TextView rightPart = itemView.FindViewById<TextView>(Resource.Id.fareDetailedRightPart);
                TextView textRupee = itemView.FindViewById<TextView>(Resource.Id.fareDetaildetailedRupeeTxt);
                LinearLayout mainView = itemView.FindViewById<LinearLayout>(Resource.Id.fare_history_main_view);


                MyView vh = new MyView(itemView)
                {
                    leftPart = leftPart,
                    rightPart = rightPart,
                    textRupee = textRupee,
                    mainView = mainView
                };
                return vh;
            }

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

        public interface IOnRecyclerButtonClick
        {
            void OnButtonClicked(View v, int position);

        }

        IOnRecyclerButtonClick iOnClickListener;

        public void SetOnRecyclerButtonClickListener(IOnRecyclerButtonClick iOnClickListener)
        {
            this.iOnClickListener = iOnClickListener;
        }

        /// <summary>
        /// Scans the breakdown for the first entry whose LeftPart equals "Total Fare" exactly
        /// (ordinal, case-sensitive) and returns its RightPart text. Example: ("Base Fare","100"),
        /// ("Total Fare","120") gives "120". With no match it returns "0". A null LeftPart throws,
        /// and the caller's catch swallows it.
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
