/*
 * Declares a broadcast receiver, also marked as an exported service, registered for its own
 * ConnectivityReceiver intent action rather than a system connectivity broadcast.
 */
using Android.Content;
using Android.App;

namespace RailApp.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new string[] { "com.renmeria.connectivity.ConnectivityReceiver" })]
    [BroadcastReceiver]
    public class MyConnectivityReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            
        }

    }
}
