/*
 * Declares an exported JobIntentService registered for the Firebase app-indexing UPDATE_INDEX
 * action. Queued work arrives in OnHandleWork.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;

namespace RailApp.Droid
{
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    [IntentFilter(new[] { "com.google.firebase.appindexing.UPDATE_INDEX" })]
    public class MyFirebaseIndexingService : JobIntentService
    {
        protected override void OnHandleWork(Intent intent)
        {
            
        }
    }
}
