/*
 * Declares an exported Android service that is registered for Firebase messaging events and
 * exposes two public static action strings, "notification_action" and "feedback_action".
 * A message counts into "notifCount", or into "feedCount" when its "type" is "feedback", posts
 * its notification and sends the matching local broadcast, which refreshes the home badges.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Firebase.Messaging;

namespace RailApp.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public static string NOTIFICATION_ACTION = "notification_action";
        public static string FEEDBACK_ACTION = "feedback_action";

        public override void OnMessageReceived(RemoteMessage message)
        {
            string Value(string key) => message.Data.ContainsKey(key) ? message.Data[key] : "";
            string countKey = Value("type") == "feedback" ? "feedCount" : "notifCount";
            var properties = RailApp.Helpers.Application.Current.Properties;
            lock (RailApp.Helpers.Application.Current.locker)
            {
                int count = properties.ContainsKey(countKey) ? Convert.ToInt32(properties[countKey].ToString()) : 0;
                properties[countKey] = count + 1;
            }
            RailApp.Helpers.Application.Current.SavePropertiesAsync();
            SendNotification(Value("title"), Value("message"), Value("img"), Value("pnrnumber"), Value("notifURL"));
            LocalBroadcastManager.GetInstance(this).SendBroadcast(new Intent(countKey == "feedCount" ? FEEDBACK_ACTION : NOTIFICATION_ACTION));
        }

        private void SendNotificationOld(string title, string message, string img, string pnrnumber)
        {
        }

        private void SendNotification(string title, string message, string img, string pnrnumber, string notifURL)
        {
            // The tap opens MainActivity, which shows the PNR for a pnrnumber, else the notification
            // screen on notifURL.
            Intent mainIntent = new Intent(this, typeof(MainActivity));
            if (!string.IsNullOrEmpty(pnrnumber))
            {
                mainIntent.PutExtra("pnrnumber", pnrnumber);
            }
            if (!string.IsNullOrEmpty(notifURL))
            {
                mainIntent.PutExtra("notifURL", notifURL);
            }
            mainIntent.PutExtra("check", true);
            mainIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            PendingIntent pmainIntent = PendingIntent.GetActivity(this, 0, mainIntent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.OneShot);
            NotificationCompat.BigTextStyle bigStyle = new NotificationCompat.BigTextStyle();
            bigStyle.BigText(message);

            Notification notification = new NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_stat_train_3)
                .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.ic_stat_train_3))
                .SetContentTitle(title)
                .SetContentText(message)
                .SetStyle(bigStyle)
                .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                .SetDefaults((int)NotificationDefaults.All)
                .SetAutoCancel(true)
                .SetContentIntent(pmainIntent)
                .Build();

            NotificationManagerCompat.From(this).Notify(0, notification);
        }
    }
}
