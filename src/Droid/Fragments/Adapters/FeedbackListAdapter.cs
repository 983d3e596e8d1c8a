/*
 * Shows a support chat thread as a list of message bubbles, choosing a sent or received layout per
 * message. GetItemViewType maps each FeedbackDetail to a type, OnCreateViewHolder inflates the
 * matching layout, and OnBindViewHolder fills in the message text and display date according to
 * the holder's class. UpdateList appends a new message to the shared list and scrolls to the end.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using RailApp.Services;
using System.Collections.Generic;

namespace RailApp.Droid.Fragments.Adapters
{
    class FeedbackListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Held by reference, so UpdateList adds to the caller's list as well.
        /// </summary>
        private List<FeedbackDetail> feedbackList;
        private RecyclerView feedRecyclerView;

        public FeedbackListAdapter(List<FeedbackDetail> feedbackList, RecyclerView feedRecyclerView)
        {
            this.feedbackList = feedbackList;
            this.feedRecyclerView = feedRecyclerView;
        }

        /// <summary>
        /// Appends the message, tells the view only about the new last index, and scrolls to it; a
        /// null message only scrolls to the current last row. With 4 messages the new one lands at
        /// index 4 and the view scrolls there.
        /// </summary>
        public void UpdateList(FeedbackDetail feedMsg)
        {
            if (feedbackList != null && feedMsg != null)
            {
                feedbackList.Add(feedMsg);
                NotifyItemInserted(feedbackList.Count - 1);
                if (feedRecyclerView != null)
                {
                    feedRecyclerView.ScrollToPosition(feedbackList.Count - 1);
                }
            }
            else
            {
                if (feedRecyclerView != null)
                {
                    feedRecyclerView.ScrollToPosition(feedbackList.Count - 1);
                }
            }
        }
        public override int ItemCount
        {
            get
            {
                return feedbackList.Count;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Messages not from an admin get type 1 and the sent layout, admin messages type 0 and
            // the received layout; these two values are the only ones OnCreateViewHolder handles.
            if (feedbackList[position].IsAdmin == false)
            {
                return 1;
            }
            else { return 0; }

        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Dispatches on the exact holder class OnCreateViewHolder built for the item's type.
            if (holder.GetType() == typeof(ReceiveView))
            {
                var holderView = holder as ReceiveView;
                holderView.RecMsg.Text = feedbackList[position].Message;
                holderView.RecMsgDate.Text = feedbackList[position].DateDisplayed;
            }
            else if (holder.GetType() == typeof(SendView))
            {
                var holderView = holder as SendView;
                holderView.SentMsg.Text = feedbackList[position].Message;
                holderView.SentMsgDate.Text = feedbackList[position].DateDisplayed;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case 0:
                    View recVw = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.receive_msg, parent, false);

                    TextView receivedMsg = recVw.FindViewById<TextView>(Resource.Id.receivedMsg);
                    TextView receivedMsgDateTime = recVw.FindViewById<TextView>(Resource.Id.receivedMsgDateTime);

                    var recView = new ReceiveView(recVw)
                    {
                        RecMsg = receivedMsg,
                        RecMsgDate = receivedMsgDateTime,
                    };
                    return recView;
                case 1:
                    View sendVw = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.send_msg, parent, false);

                    TextView sentMsg = sendVw.FindViewById<TextView>(Resource.Id.sentMsg);
                    TextView sentMsgDateTime = sendVw.FindViewById<TextView>(Resource.Id.sentMsgDateTime);

                    var senView = new SendView(sendVw)
                    {
                        SentMsg = sentMsg,
                        SentMsgDate = sentMsgDateTime,
                    };
                    return senView;
            }
            // Reached only for a type other than 0 or 1, which GetItemViewType never returns.
            return null;
        }

        public class ReceiveView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView RecMsg { get; set; }
            public TextView RecMsgDate { get; set; }
            public ReceiveView(View itemView) : base(itemView)
            {
                mainview = itemView;
            }

        }

        public class SendView : RecyclerView.ViewHolder
        {
            public View mainview { get; set; }
            public TextView SentMsg { get; set; }
            public TextView SentMsgDate { get; set; }

            public SendView(View itemView) : base(itemView)
            {
                mainview = itemView;
            }
        }
    }
}
