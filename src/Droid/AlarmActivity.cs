/*
 * Shows a full-screen alarm that turns the screen on, appears over the lock screen and loops a
 * bundled bell sound on the alarm stream until the traveller dismisses it. OnCreate reads the
 * station text from the starting Intent, starts playback and wires up the cancel button. The
 * cancel button, the up arrow and OnDestroy all end the sound.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using Android.Gms.Ads;

namespace RailApp.Droid
{
    [Activity(Label = "AlarmActivity")]
    public class AlarmActivity : AppCompatActivity
    {
        MediaPlayer mp;
        string stationName;
        int distance;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.alarm);

            Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.DismissKeyguard);
            var tool = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar_main);
            if (tool != null)
            {
                SetSupportActionBar(tool);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.Title = "Station Alarm";
            }
            stationName = Intent.GetStringExtra("message");
            // The distance extra falls back to 2 when the Intent carries no "title" value.
            distance = Intent.GetIntExtra("title", 2);
            try
            {
                mp = new MediaPlayer();
                mp.SetAudioStreamType(Stream.Alarm);
                mp.Reset();
                String sound = "android.resource://" + PackageName + "/" + Resource.Raw.bell;
                mp.SetDataSource(this, Android.Net.Uri.Parse(sound));
                mp.Prepare();
                // Looping keeps the bell repeating until Stop is called. Any failure while setting
                // up or starting playback is caught and ignored, which leaves the screen silent.
                mp.Looping = true;
                if (mp != null && !mp.IsPlaying)
                {
                    mp.Start();
                }
             
               
            }
            catch (Exception exc)
            {
                
            }

            FindViewById<Button>(Resource.Id.btnCancel).Click += (s, ar) =>
            {
                if (mp != null && mp.IsPlaying)
                {
                    mp.Stop();
                }
                Finish();
            };

            try
            {
                // Only the text before the first hyphen is shown, so 'ABC-XYZ' becomes 'ABC
                // Soon!'. A missing message makes Split throw; the exception is caught and the
                // label keeps the layout's own text.
                FindViewById<TextView>(Resource.Id.tvStationName).Text = stationName.Split('-')[0] + "  Soon!";
            }
            catch (Exception e) { }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stopping here ends the looping sound whenever the activity goes away, not only when
            // the cancel button is pressed.
            if (mp != null && mp.IsPlaying)
            {
                mp.Stop();
            }
        }

    }
}
