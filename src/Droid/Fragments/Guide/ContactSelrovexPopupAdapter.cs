/*
 * Builds the rows of the contact pop-up from an array of phone-number strings. Each number becomes
 * a tappable tel: link that hands the number to the dialer. A null entry gives a row whose text
 * and icon are both hidden.
 */
using System;

namespace RailApp.Droid.Fragments.Guide
{
    using Android.Graphics;
    using Android.Text.Util;
    using Android.Views;
    using Android.Widget;
    using Java.Util.Regex;

    public class ContactSelrovexPopupAdapter : BaseAdapter
    {
        /// <summary>
        /// These fields are overwritten on every GetView call, so they only ever hold the views of
        /// the row built last.
        /// </summary>
        private TextView phoneNum;
        private ImageView tintImageView;

        public ContactSelrovexPopupAdapter(string[] items)
        {
            this.items = items;
        }

        private string[] items;
        public override int Count
        {
            get
            {
                return items.Length;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            // A fresh row is inflated on every call, and the recycled convertView is not used.
            view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.popup_contact_model, parent, false);
            phoneNum = (TextView)view.FindViewById(Resource.Id.tvMenu);
            tintImageView = (ImageView)view.FindViewById(Resource.Id.imgpoup);
            if (items[position] != null)
            {
                phoneNum.Text = items[position];
                // The greedy pattern spans from the first digit to the last one. For example,
                // "Call 0123 456" links "0123 456", and the link's URL is that text prefixed with
                // tel:.
                Linkify.AddLinks(phoneNum, Pattern.Compile(@"(\d+).*(\d+)"), "tel:");
            }
            else
            {
                // Gone also removes the views from the layout, so a null entry takes up no space.
                phoneNum.Visibility = ViewStates.Gone;
                tintImageView.Visibility = ViewStates.Gone;
            }
            return view;
        }
    }
}
