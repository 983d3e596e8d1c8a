/*
 * Declares an exported Android service that is registered for Firebase messaging events and
 * exposes two public static action strings, "notification_action" and "feedback_action".
 */
using Android.App;

namespace RailApp.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService
    {
        public static string NOTIFICATION_ACTION = "notification_action";
        public static string FEEDBACK_ACTION = "feedback_action";
        private void SendNotificationOld(string title, string message, string img, string pnrnumber)
        {
        }

        private void SendNotification(string title, string message, string img, string pnrnumber, string notifURL)
        {
        }
    }
}
