/*
 * Booking login: the user name and password of the booking site, kept so that the site's login
 * page can be filled in for the user. On opening, the stored login is read back (mode 233) into
 * the two fields. Continue saves what the fields hold (mode 232; a blank user name removes the
 * stored login) and goes on to the saved passenger list, from where the booking page is opened.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.BookCancelTickets
{
    public class BookTicketLogin : Android.Support.V4.App.Fragment
    {
        private View rootView;
        private EditText userName;
        private EditText password;

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            var fragment = new BookTicketLogin();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (rootView == null)
            {
                try
                {
                    rootView = inflater.Inflate(Resource.Layout.book_ticket_login, container, false);
                    userName = rootView.FindViewById<EditText>(Resource.Id.bookLoginUserName);
                    password = rootView.FindViewById<EditText>(Resource.Id.bookLoginPassword);
                    rootView.FindViewById<Button>(Resource.Id.bookLoginContinue).Click += ContinueClick;
                    LoadUserAsync();
                }
                catch (Exception ex)
                {
                    NativeHelper.LogException("BookTicketLogin OnCreateView", ex);
                }
            }
            else
            {
                // The kept view still belongs to its old container and must be detached before it
                // is returned again.
                var parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                {
                    parent.RemoveView(rootView);
                }
            }

            MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.book_login_title);
            Toolbar toolbar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            return rootView;
        }

        /// <summary>
        /// Mode 233 answers the stored UserInfo as JSON, or nothing when no login is stored.
        /// </summary>
        private async void LoadUserAsync()
        {
            try
            {
                string reply = await processCall(233, "");
                if (NativeHelper.IsJson(reply))
                {
                    UserInfo info = JsonConvert.DeserializeObject<UserInfo>(reply);
                    if (info != null)
                    {
                        userName.Text = info.UserName;
                        password.Text = info.Password;
                    }
                }
            }
            catch (Exception ex)
            {
                NativeHelper.LogException("BookTicketLogin LoadUser", ex);
            }
        }

        /// <summary>
        /// A user name needs its password. With both, or with a blank user name, the login is
        /// saved (or removed) and the passenger list opens.
        /// </summary>
        private async void ContinueClick(object sender, EventArgs e)
        {
            InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(userName.WindowToken, HideSoftInputFlags.None);

            string user = userName.Text.ToString().Trim();
            string pass = password.Text.ToString();
            if (user.Length > 0 && pass.Length == 0)
            {
                NativeHelper.ShowToast(Resources.GetString(Resource.String.book_login_password_msg));
                return;
            }

            UserInfo info = new UserInfo
            {
                UserName = user,
                Password = user.Length > 0 ? pass : ""
            };
            await processCall(232, JsonConvert.SerializeObject(info));
            MainActivity.bringFragment(MainActivity.Current, SelectPassengers.newInstance(null), true);
        }

        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => RailApp.Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }
    }
}
