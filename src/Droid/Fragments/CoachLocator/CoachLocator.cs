/*
 * Runs the coach-position search: the user picks a train, its number is sent to a background data
 * call, and a successful result opens CoachLocatorResult with the raw JSON. The text field is not
 * typed into. Tapping it opens AutoSearchFragment, and both a pick from that dialog and a tap on a
 * history row set newText and fill the field with "TrainNo Starts-Ends TrainName", which the
 * search handler splits back to the number. After each non-empty search, the picked train is
 * cached as history and the field text is saved under "C_Searched_Train", so setupMainView and the
 * next OnViewCreated can show the history and refill the field. All cache and server access goes
 * through processCall.
 */
using Android.OS;
using Android.Preferences;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Droid.Fragments.SearchView;
using RailApp.Droid.Fragments.Utility;
using RailApp.Helpers;
using RailApp.Services;
using RailApp.Services.Models;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using static Android.Provider.MediaStore;
using static RailApp.Droid.Adapters.TrainsHistoryAdaper;
using Android.Support.V7.Widget;
using Android.Graphics;
using RailApp.Droid.Adapters;
using Android.Preferences;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RailApp.Droid.Fragments.CoachLocator
{
    /// <summary>
    /// Implements the three listener interfaces so the search dialog, the history adapter and taps
    /// on the field all call back into this fragment.
    /// </summary>
    public class CoachLocator : Fragment, AutoSearchFragment.IOnListItemClick, TrainsHistoryAdaper.IOnRecyclerButtonClick, View.IOnClickListener
    {
        Button clr;
       AutoCompleteTextView actv;
        EditText newEditText;


        private Android.Support.V7.Widget.Toolbar toolbar;

        private RecyclerView recyclerview;
        RecyclerView.LayoutManager recyclerview_layoutmanger;
        TrainsHistoryAdaper recyclerview_adapter;

        /// <summary>
        /// The train last chosen from the search dialog or history; it stays null until one is
        /// picked, and it is what gets written to the history cache.
        /// </summary>
        PopularTrains newText;
        Button searchBtn;
        TextView updateText;
        TextView updateButton;
        LinearLayout updateView;

        /// <summary>
        /// A null bundle leaves Arguments unset; nothing in this fragment reads them.
        /// </summary>
        public static Fragment newInstance(Bundle bundle)
        {
            CoachLocator pnrFragment = new CoachLocator();

            if (bundle != null)
            {
                pnrFragment.Arguments = bundle;
            }

            return pnrFragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate(Resource.Layout.dlg_coach_editview, container, false);

            return view;
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            try
            {
                // The clear button starts hidden and empties the field when clicked.
                clr = view.FindViewById<Button>(Resource.Id.clears);
                clr.Visibility = ViewStates.Gone;
                clr.Click += delegate
                {
                    var tv = (TextView)view.FindViewById<AutoCompleteTextView>(Resource.Id.editTxt);
                    tv.Text = "";
                };

                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressScreen).Visibility = ViewStates.Gone;
                // The toolbar belongs to the host activity, so its colour, up arrow and title are
                // set again each time this screen's view is created.
                toolbar = MainActivity.Current.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (toolbar != null)
                {
                    toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                    MainActivity.Current.SetSupportActionBar(toolbar);
                    MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    MainActivity.Current.SupportActionBar.SetTitle(Resource.String.coachlocator_critext);
                }

                updateText = (TextView)view.FindViewById(Resource.Id.tv_updateTxt);
                updateButton = (TextView)view.FindViewById(Resource.Id.btn_update);
                updateView = (LinearLayout)view.FindViewById(Resource.Id.layout_update);
                // The update button opens the store page, and NativeHelper.ShowUpdateText decides
                // what the update banner shows.
                updateButton.Click += (object sender, EventArgs e) =>
                {
                    NativeHelper.GoTOPlayStore();
                };
                NativeHelper.ShowUpdateText(updateText, updateView);

                FrameLayout fragmentLayout = MainActivity.Current.FindViewById<FrameLayout>(Resource.Id.container);

                if (fragmentLayout != null)
                {
                    if (fragmentLayout.ChildCount > 0)
                    {
                        // The field and search button are looked up in the container's last child,
                        // taken to be the view just added for this fragment; with no children they
                        // are never wired.
                        var fragmentView = fragmentLayout.GetChildAt(fragmentLayout.ChildCount - 1);
                        if (fragmentView != null)
                        {
                            actv = fragmentView.FindViewById<AutoCompleteTextView>(Resource.Id.editTxt);
                            // A threshold of 1 lets suggestions start after a single character.
                            actv.Threshold = 1;
                            actv.SetOnClickListener(this);
                            // Making the field non-focusable keeps the keyboard from opening on
                            // it, so a tap reaches OnClick and opens the search dialog instead.
                            actv.Focusable = false;

                            actv.ItemClick += (s, ar) => {
                                (MainActivity.Current.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(actv.WindowToken, HideSoftInputFlags.None);
                            };

                             // if searched train exists in properties, show it in the field
                            if (Helpers.Application.Current.Properties.ContainsKey("C_Searched_Train"))
                            {
                                ((TextView)actv).Text = Helpers.Application.Current.Properties["C_Searched_Train"].ToString();
                            }

                            searchBtn = (Button)fragmentView.FindViewById(Resource.Id.searchBtn);

                            searchBtn.Click += async delegate (object sender, EventArgs args)
                            {
                                (MainActivity.Current.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(actv.WindowToken, HideSoftInputFlags.None);
                                try
                                {
                                    string txtView = fragmentView.FindViewById<EditText>(Resource.Id.editTxt).Text;

                                    // An empty field shows a prompt toast, and nothing is searched
                                    // or saved.
                                    if (!Android.Text.TextUtils.IsEmpty(txtView))
                                    {
                                        // Input shorter than 5 characters is rejected with a
                                        // toast, but the history and saved text below are still
                                        // written for any non-empty input.
                                        if (txtView.Length < 5)
                                        {
                                            NativeHelper.ShowToast(base.Resources.GetString(Resource.String.status_toast));
                                        }
                                        else
                                        {
                                            // The button is disabled and the progress bar shown
                                            // while the request runs, so a second tap cannot start
                                            // another call; both result branches re-enable it
                                            // below.
                                            searchBtn.Enabled = false;
                                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressScreen).Visibility = ViewStates.Visible;

                                            // Only the text before the first space is sent, e.g.
                                            // "12345 NDLS-BCT Express" gives "12345"; a number
                                            // entered alone is sent unchanged.
                                            string Num = txtView.Split(' ')[0];
                                            string result = await processCall((int)NTESCallingListener.ServiceType.GETCOACHPOSITION, Num);

                                            // "Error" or an empty string means the call failed;
                                            // anything else is treated as CoachLocatorRootObject
                                            // JSON.
                                            if (!result.Equals("Error") && !result.Equals(""))
                                            {
                                                CoachLocatorRootObject t1 = JsonConvert.DeserializeObject<CoachLocatorRootObject>(result);

                                                // When Status is false, the server's Message is
                                                // shown instead of navigating.
                                                if (t1.Status)
                                                {
                                                    Bundle bndl = new Bundle();
                                                    // The unparsed JSON is passed on so
                                                    // CoachLocatorResult can deserialize it itself.
                                                    bndl.PutString("coach_result", result);

                                                    MainActivity.Current.RunOnUiThread(() =>
                                                    {
                                                        MainActivity.bringFragment(MainActivity.Current, CoachLocatorResult.newInstance(bndl), true, null);

                                                    });
                                                }
                                                else
                                                {
                                                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressScreen).Visibility = ViewStates.Gone;
                                                    NativeHelper.ShowToast(t1.Message);
                                                }

                                            }
                                            else
                                            {
                                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressScreen).Visibility = ViewStates.Gone;
                                                NativeHelper.ShowToast(MainActivity.Current.GetString(Resource.String.failure_toast));
                                            }
                                            searchBtn.Enabled = true;
                                        }

                                        // Only a train picked from the dialog or history reaches
                                        // the history cache; text restored from "C_Searched_Train"
                                        // without a new pick leaves newText null, and nothing is
                                        // added.
                                        if (newText != null)
                                        {
                                            await processCall((int)CacheHelper.ServerMode.CACHE_COACHLOCATOR_HISTORY, JsonConvert.SerializeObject(newText));
                                        }


                                        // The field text is stored under "C_Searched_Train" and
                                        // saved without awaiting, so OnViewCreated can restore it
                                        // on the next visit.
                                        if (Helpers.Application.Current.Properties.ContainsKey("C_Searched_Train"))
                                        {
                                            Helpers.Application.Current.Properties["C_Searched_Train"] = txtView;
                                            Helpers.Application.Current.SavePropertiesAsync();
                                        }
                                        else
                                        {
                                            Helpers.Application.Current.Properties.TryAdd("C_Searched_Train", txtView);
                                            Helpers.Application.Current.SavePropertiesAsync();
                                        }
                                    }
                                    else
                                    {
                                        NativeHelper.InitToast(base.Resources.GetString(Resource.String.train_name), false);
                                    }
                                }
                                catch (Exception e)
                                {
                                    System.Console.WriteLine(e);
                                    NativeHelper.LogException("CoachLoacator SearchButton", e);
                                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressScreen).Visibility = ViewStates.Gone;
                                    searchBtn.Enabled = true;
                                }
                            };
                        }
                    }
                }
                setupMainView(view);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                NativeHelper.LogException("CoachLoacator OnViewCreated", e);
            }
        }

        /// <summary>
        /// Reads the history cache with an empty payload; the list is built only when the result is
        /// JSON holding at least one train, otherwise it stays empty.
        /// </summary>
        public async void setupMainView(View viewx)
        {
            var result = await processCall((int)CacheHelper.ServerMode.CACHE_HISTORY_COACHLOCATOR, "");
            if (NativeHelper.IsJson(result.ToString()))
            {

                MainActivity mainActivity = MainActivity.Current;
                List<PopularTrains> test = JsonConvert.DeserializeObject<List<PopularTrains>>(result);
                if (test.Count > 0)
                {
                    recyclerview = viewx.FindViewById<RecyclerView>(Resource.Id.rec1);
                    recyclerview_layoutmanger = new LinearLayoutManager(mainActivity, LinearLayoutManager.Vertical, false);
                    recyclerview.SetLayoutManager(recyclerview_layoutmanger);
                    recyclerview_adapter = new TrainsHistoryAdaper(test, mainActivity, viewx);
                    // Registers this fragment so taps on history rows arrive in OnHistoryClick.
                    recyclerview_adapter.SetOnRecyclerButtonClickListener(this);
                    recyclerview.SetAdapter(recyclerview_adapter);
                }

            }
        }

        /// <summary>
        /// Shows the clear button only while the field has text.
        /// </summary>
        private void AutoCompleteTextChange(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (e.Text.ToString().Length > 0)
            {
                clr.Visibility = ViewStates.Visible;
            }
            else
            {
                clr.Visibility = ViewStates.Gone;
            }

        }

        public override void OnDestroy ()
        {
            base.OnDestroy();
            // Hides the keyboard for the field when the fragment is destroyed.
            KeyboardUtils.HideKeyboard(actv);
        }
        /// <summary>
        /// Task.Run moves the blocking Helpers.Process.Data call onto a thread-pool thread, and
        /// ConfigureAwait(true) resumes on the captured context, so callers can update views after
        /// the await.
        /// </summary>
        private async Task<string> processCall(int mode, string data)
        {
            return await Task.Run(() => Helpers.Process.Data(mode, data)).ConfigureAwait(true);
        }

        public override void OnResume()
        {
            base.OnResume();           
        }

         bool chk = true;

        /// <summary>
        /// Converts the string chosen in the search dialog into a PopularTrains; a null result
        /// leaves both newText and the field unchanged.
        /// </summary>
        public void OnTrainListClicked(string data)
        {
            newText = RecentSearch.GetPopTrainsObj(data);

            if (newText != null)
            {
                if (actv != null)
                {
                    ((TextView)actv).Text = newText.TrainNo + " " + newText.Starts + "-" + newText.Ends + " " + newText.TrainName;
                }
            }

        }

        public void OnDeleteClick()
        {
        }

        /// <summary>
        /// The field is filled and newText set only once the field has been wired in OnViewCreated.
        /// </summary>
        public void OnHistoryClick(PopularTrains data)
        {
            if (actv != null)
            {
                newText = data;
                ((TextView)actv).Text = data.TrainNo + " " + data.Starts + "-" + data.Ends + " " + data.TrainName;
            }
        }

        /// <summary>
        /// Only taps on the editTxt field open the search dialog.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.editTxt)
            {
                AutoSearchFragment.newInstance(null, this).Show(MainActivity.Current.SupportFragmentManager, "datePicker");
            }
        }
    }
}
