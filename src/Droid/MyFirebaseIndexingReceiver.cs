/*
 * Declares a broadcast receiver, also marked as an exported service, that is registered for the
 * Firebase app-indexing UPDATE_INDEX broadcast.
 */
using Android.App;
using Android.Content;

namespace RailApp.Droid
{
    [BroadcastReceiver]
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.appindexing.UPDATE_INDEX" })]
    public class MyFirebaseIndexingReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            
        }
    }
}
