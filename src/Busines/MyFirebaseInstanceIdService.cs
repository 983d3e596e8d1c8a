/*
 * Stores a refreshed push registration token in the shared application properties, sets the
 * WithToken flag to "1", saves the properties and passes the token to Process.UpdateToken. The
 * class is an exported service registered for the Firebase instance-ID event.
 */
using Android.App;
using Firebase.Iid;
using RailApp.Helpers;
using System;
using Application = RailApp.Helpers.Application;


namespace RailApp.Busines
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseInstanceIdService : FirebaseInstanceIdService
    {
        // SubscribeTopics loops over these topic names.
        static readonly string[] TOPICS = { "global", "RailwayNotifications" };

        public override void OnTokenRefresh()
        {
            SendRegistrationToServer(FirebaseInstanceId.Instance.Token);
        }

        void SendRegistrationToServer(string token)
        {
            // The property store must already exist and hold at least one entry. If Current is
            // null or its properties are empty, the token is not stored, saved or reported.
            if (Application.Current != null && Application.Current.Properties.Count > 0)
            {
                // Each key is updated if it exists and added otherwise. Holding locker keeps
                // concurrent writers from interleaving these writes to Properties.
                lock (Application.Current.locker)
                {
                    if (Application.Current.Properties.ContainsKey("RegistrationToken"))
                    {
                        Application.Current.Properties["RegistrationToken"] = token;
                    }
                    else
                    {
                        Application.Current.Properties.TryAdd("RegistrationToken", token);
                    }
                    if (Application.Current.Properties.ContainsKey("WithToken"))
                    {
                        Application.Current.Properties["WithToken"] = "1";
                    }
                    else
                    {
                        Application.Current.Properties.TryAdd("WithToken", "1");
                    }
                }
                Application.Current.SavePropertiesAsync();
                Process.UpdateToken(token);
            }
            
        }

        void SubscribeTopics(string token)
        {
            try
            {
                foreach (string topic in TOPICS)
                {
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
