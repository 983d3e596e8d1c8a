using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using RailApp.Helpers;

namespace RailApp.Droid
{
    /// <summary>
    /// The launcher: loads the settings store, opens the two databases (filling them from the
    /// bundled assets on the first run) and hands the intent's extras and link on to MainActivity.
    /// </summary>
    [Activity(Label = "Indian Railways", Icon = "@drawable/icon", MainLauncher = true, NoHistory = true, Theme = "@style/MainTheme")]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (RailApp.Helpers.Application.Current == null)
            {
                RailApp.Helpers.Application.Current = new RailApp.Helpers.Application();
            }
            Database.Open();

            Intent main = new Intent(this, typeof(MainActivity));
            if (Intent.Extras != null)
            {
                main.PutExtras(Intent.Extras);
            }
            main.SetData(Intent.Data);
            StartActivity(main);
            Finish();
        }
    }
}
