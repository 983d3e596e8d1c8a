/*
 * Dialog for choosing which day's run to view: day before yesterday, yesterday, today, tomorrow,
 * or a calendar choice. NewInstance stores the caller's Bundle and listener. The Bundle must hold
 * "selectedDate" in the "ddd, dd MMM yyyy" format and may hold "source" for the heading.
 * OnCreateDialog labels each day with its weekday and day of month, then pre-checks the button
 * that matches selectedDate. Only after that does it register OnCheckedChanged, which sends a code
 * from 1 to 5 to the listener and dismisses the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using RailApp.Helpers;
using RailApp.Services;
using Square.Picasso;
using System;

namespace RailApp.Droid.Fragments.LiveStatus
{
    class LiveStatusDatePickerDialog : Android.Support.V4.App.DialogFragment, RadioGroup.IOnCheckedChangeListener
    {
        RadioButton fromCal;
        RadioButton daybeforeYesterday;
        RadioButton yesterday;
        RadioButton today;
        RadioButton tomorrow;
        IOnLiveStatusDatePickerListner onLiveStatusDatePickerListner;
        RadioGroup radioGroup;

        /// <summary>
        /// The listener may be null; every callback checks for it before calling OnItemPicked.
        /// </summary>
        public static LiveStatusDatePickerDialog NewInstance(Bundle bndl, IOnLiveStatusDatePickerListner onLiveStatusDatePickerListner)
        {
            var fragment = new LiveStatusDatePickerDialog
            {
                Arguments = bndl,
                onLiveStatusDatePickerListner = onLiveStatusDatePickerListner,
            };
            return fragment;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The base dialog is discarded; the returned dialog is the one built by
            // AlertDialog.Builder.
            base.OnCreateDialog(savedInstanceState);
            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
            View view = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_livestatus_date_picker, null);
            // A missing "source" defaults to an empty string, so the heading is then the header
            // text followed by a space.
            view.FindViewById<TextView>(Resource.Id.headingText).Text = MainActivity.Current.GetString(Resource.String.date_dialog_header) + " " + this.Arguments.GetString("source", "");
            view.FindViewById<TextView>(Resource.Id.cancelBtn).Click += Cancel_Click;

            fromCal = view.FindViewById<RadioButton>(Resource.Id.fromCal);
            daybeforeYesterday = view.FindViewById<RadioButton>(Resource.Id.daybeforeYesterday);
            yesterday = view.FindViewById<RadioButton>(Resource.Id.yesterday);
            today = view.FindViewById<RadioButton>(Resource.Id.today);
            tomorrow = view.FindViewById<RadioButton>(Resource.Id.tomorrow);

            radioGroup = view.FindViewById<RadioGroup>(Resource.Id.radioGroup);
            // Each label adds the weekday and day of month in the current culture, e.g. if today
            // is Friday the 10th this label ends in "(Wed 08)".
            daybeforeYesterday.Text = MainActivity.Current.GetString(Resource.String.day_before_yesterday) + " ("
                + DateTime.Now.AddDays(-2).ToString("ddd") + " " + DateTime.Now.AddDays(-2).ToString("dd") + ")";
            yesterday.Text = MainActivity.Current.GetString(Resource.String.yesterday) + " (" + DateTime.Now.AddDays(-1).ToString("ddd") + " " + DateTime.Now.AddDays(-1).ToString("dd") + ")";
            today.Text = MainActivity.Current.GetString(Resource.String.today) + " (" + DateTime.Now.ToString("ddd") + " " + DateTime.Now.ToString("dd") + ")";
            tomorrow.Text = MainActivity.Current.GetString(Resource.String.tomorrow) + " (" + DateTime.Now.AddDays(1).ToString("ddd") + " " + DateTime.Now.AddDays(1).ToString("dd") + ")";

            // Throws if "selectedDate" is missing or not in exactly this format; a null provider
            // means the current culture's day and month names are expected.
            DateTime selectedDate = DateTime.ParseExact(this.Arguments.GetString("selectedDate"), "ddd, dd MMM yyyy", null);

            // Only date parts are compared, and any date outside the four-day window checks
            // fromCal, e.g. with today the 10th a selected 12th picks fromCal.
            if (selectedDate.Date == DateTime.Now.AddDays(-2).Date)
            {
                radioGroup.Check(daybeforeYesterday.Id);
            }
            else if (selectedDate.Date == DateTime.Now.AddDays(-1).Date)
            {
                radioGroup.Check(yesterday.Id);
            }
            else if (selectedDate.Date == DateTime.Now.Date)
            {
                radioGroup.Check(today.Id);
            }
            else if (selectedDate.Date == DateTime.Now.AddDays(1).Date)
            {
                radioGroup.Check(tomorrow.Id);
            }
            else
            {
                radioGroup.Check(fromCal.Id);
            }
            // The listener is attached after the initial Check, so pre-selecting a button does not
            // report a pick or dismiss the dialog.
            radioGroup.SetOnCheckedChangeListener(this);

            builder.SetView(view);
            return builder.Create();
        }

        /// <summary>
        /// Maps a view id to the same codes as OnCheckedChanged (1 fromCal through 5 tomorrow) and
        /// then dismisses.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.fromCal)
            {
                if (onLiveStatusDatePickerListner != null)
                    onLiveStatusDatePickerListner.OnItemPicked(1);
            }
            else if (v.Id == Resource.Id.daybeforeYesterday)
            {
                if (onLiveStatusDatePickerListner != null)
                    onLiveStatusDatePickerListner.OnItemPicked(2);
            }
            else if (v.Id == Resource.Id.yesterday)
            {
                if (onLiveStatusDatePickerListner != null)
                    onLiveStatusDatePickerListner.OnItemPicked(3);
            }
            else if (v.Id == Resource.Id.today)
            {
                if (onLiveStatusDatePickerListner != null)
                    onLiveStatusDatePickerListner.OnItemPicked(4);
                this.Dismiss();
            }
            else if (v.Id == Resource.Id.tomorrow)
            {
                if (onLiveStatusDatePickerListner != null)
                    onLiveStatusDatePickerListner.OnItemPicked(5);
            }
            this.Dismiss();
        }

        /// <summary>
        /// Cancel closes the dialog without notifying the listener.
        /// </summary>
        void Cancel_Click(System.Object sender, System.EventArgs e)
        {
            this.Dismiss();
        }

        /// <summary>
        /// Codes sent are 1 fromCal, 2 day before yesterday, 3 yesterday, 4 today, 5 tomorrow.
        /// </summary>
        public void OnCheckedChanged(RadioGroup radioGroup, int checkedId)
        {
            if (checkedId == Resource.Id.fromCal)
            {
                if (onLiveStatusDatePickerListner != null)
                {
                    onLiveStatusDatePickerListner.OnItemPicked(1);
                    radioGroup.Check(checkedId);
                }
            }
            else if (checkedId == Resource.Id.daybeforeYesterday)
            {
                if (onLiveStatusDatePickerListner != null)
                {
                    onLiveStatusDatePickerListner.OnItemPicked(2);
                    radioGroup.Check(checkedId);
                }
            }
            else if (checkedId == Resource.Id.yesterday)
            {
                if (onLiveStatusDatePickerListner != null)
                {
                    onLiveStatusDatePickerListner.OnItemPicked(3);
                    radioGroup.Check(checkedId);
                }
            }
            else if (checkedId == Resource.Id.today)
            {
                if (onLiveStatusDatePickerListner != null)
                {
                    onLiveStatusDatePickerListner.OnItemPicked(4);
                    radioGroup.Check(checkedId);
                }

            }
            else if (checkedId == Resource.Id.tomorrow)
            {
                if (onLiveStatusDatePickerListner != null)
                {
                    onLiveStatusDatePickerListner.OnItemPicked(5);
                    radioGroup.Check(checkedId);
                }
            }
            // The dialog is dismissed after any change, including one with no listener or an
            // unrecognised id.
            this.Dismiss();
        }
        /// <summary>
        /// The receiver gets the 1 to 5 code, not a date, and must turn it into a day itself.
        /// </summary>
        public interface IOnLiveStatusDatePickerListner
        {
            void OnItemPicked(int buttonId);
        }
    }
}
