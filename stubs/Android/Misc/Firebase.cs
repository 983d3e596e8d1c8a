// Stand-in for Xamarin.Firebase.Messaging and Xamarin.Firebase.Iid: the two service base classes the app's push
// services derive from. A push message reaches the app as the intent "com.google.firebase.MESSAGING_EVENT" whose
// extras are the message's data pairs (Device.Push); a new registration token as "com.google.firebase.INSTANCE_ID_EVENT"
// after FirebaseInstanceId holds it (Device.NewToken). As on Android, both callbacks run on a worker thread.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public override IBinder OnBind(Intent intent) => null;
        internal override void Deliver(Intent intent)
        {
            OnCreate();
            if (intent.Action != MessagingEvent) return;
            var message = new RemoteMessage(intent.Extras);
            Host.RunInBackground(() => { try { OnMessageReceived(message); } finally { Host.Post(OnDestroy); } });
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(Bundle extras)
        {
            var data = new Dictionary<string, string>();
            if (extras != null) foreach (var key in extras.KeySet()) data[key] = extras.GetString(key);
            Data = data;
        }
        /// <summary>The message's data pairs.</summary>
        public IDictionary<string, string> Data { get; }
    }
}

namespace Firebase.Iid
{
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        FirebaseInstanceId() { }
        /// <summary>The app's current registration token (null until the messaging server has issued one).</summary>
        public string Token { get; internal set; }
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public const string InstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";
        public virtual void OnTokenRefresh() { }
        public override IBinder OnBind(Intent intent) => null;
        internal override void Deliver(Intent intent)
        {
            OnCreate();
            if (intent.Action != InstanceIdEvent) return;
            Host.RunInBackground(() => { try { OnTokenRefresh(); } finally { Host.Post(OnDestroy); } });
        }
    }
}
