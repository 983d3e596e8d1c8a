/*
 * Validates a booking reference typed into the screen's input and fetches its status. A search
 * starts from the button or from the keyboard's search key, and both reach searchPnrStatusAsync.
 * That method hides the keyboard and requires exactly ten characters. It then reads a list through
 * processCall mode 11 and compares each entry's Pnr with the typed number; matching or not, a mode
 * 10 request fetches the status. On success the number is stored under the "SearchedPNR" property,
 * the raw response is handed to a PNRResult fragment, and the static pNRListener is told the
 * number.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Content;
using RailApp.Droid.Fragments.Utility;
using Android.Views.InputMethods;
using Android.Text;
using Android.App;
using Newtonsoft.Json;
using System.Collections.Generic;
using RailApp.Helpers;
using RailApp.Services;
using Android.Runtime;

namespace RailApp.Droid.Fragments.PNR
{
    /// <summary>
    /// A simple <see cref="Android.Support.V4.App.Fragment"/> subclass.
    /// Use the <see cref="PNRMain.newInstance"/> factory method to
    /// create an instance of this fragment.
    /// </summary>

    public class PNRMain : Android.Support.V4.App.Fragment, TextView.IOnEditorActionListener
    {
        /// <summary>
        /// Captured in OnAttach and used later to reach the input method service when hiding the
        /// keyboard.
        /// </summary>
        private Context context;
        private ProgressBar progressBar;
        /// <summary>
        /// Holds the booking number; OnViewCreated fills it from the stored "SearchedPNR" property,
        /// and every search reads its text.
        /// </summary>
        ClearableAutoCompleteTextView autocomplete;

        Android.App.ProgressDialog progress;
        Button searchPNR;
        /// <summary>
        /// Static, so the single listener set through SetOnSearchComplete is shared by every
        /// PNRMain instance. It must be set before a search succeeds, because the success paths
        /// call it without a null check.
        /// </summary>
        public static IPNRListener pNRListener;

        TextView updateText;
        TextView updateButton;
        LinearLayout updateView;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            this.context = context;
        }

        /// <summary>
        /// With a null bundle the fragment gets no Arguments; nothing in this class reads
        /// Arguments.
        /// </summary>
        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            PNRMain fragment = new PNRMain();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }


        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                // The progress bar belongs to the activity, not this fragment, so a bar left
                // visible by an earlier screen is hidden here.
                var progressBar = MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar);
                progressBar.Visibility = ViewStates.Gone;
                // state page get
                FrameLayout parentFrame = (FrameLayout)MainActivity.Current.FindViewById(Resource.Id.container);
                if (parentFrame != null)
                {
                    // The input, the search button and their handlers are wired only when the
                    // activity's container already holds a child view. Otherwise autocomplete and
                    // searchPNR stay null, which is why later code null-checks searchPNR.
                    if (parentFrame.ChildCount > 0)
                    {
                        autocomplete = view.FindViewById<ClearableAutoCompleteTextView>(Resource.Id.pnr_et);
                        // Asks the keyboard for a numeric layout while leaving the text field's
                        // own handling unchanged.
                        autocomplete.SetRawInputType(InputTypes.ClassNumber);
                        autocomplete.SetOnEditorActionListener(this);
                        // Restores the last number that produced a successful result, so the field
                        // is pre-filled when the screen is rebuilt.
                        if(RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedPNR"))
                             autocomplete.Text = RailApp.Helpers.Application.Current.Properties["SearchedPNR"].ToString();
                         


                        searchPNR = view.FindViewById<Button>(Resource.Id.btnsearchPnrBtnAA);

                        // The button is disabled before the search so a second tap cannot start a
                        // parallel request. Every exit of searchPnrStatusAsync that follows
                        // validation or a completed request enables it again.
                        searchPNR.Click += delegate
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Visible;

                            searchPNR.Enabled = false;
                            searchPnrStatusAsync();
                        };

                        

                    }
                }

                // The update banner is wired outside the container check, so it is shown even when
                // the search controls are not.
                updateText = (TextView)view.FindViewById(Resource.Id.updateText);

                updateButton = (TextView)view.FindViewById(Resource.Id.updateButton);

                updateView = (LinearLayout)view.FindViewById(Resource.Id.update_view);

                updateButton.Click += delegate
                {
                    NativeHelper.GoTOPlayStore();
                };

                NativeHelper.ShowUpdateText(updateText, updateView);
            }
            catch(Exception ex)
            {
                NativeHelper.LogException("PNR Main OnViewCreated", ex);
            }
           
        }

       

        /// <summary>
        /// Only the IME search action starts a search. Unlike the button, this path does not show
        /// the progress bar or disable the button first.
        /// </summary>
        public bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
           if(actionId == Android.Views.InputMethods.ImeAction.Search)
            {
                searchPnrStatusAsync();
                // Returning false leaves the action unconsumed, so the system's default handling
                // of the search key still runs.
                return false;
            }

            return false;
        }

        /// <summary>
        /// async void, so callers cannot await it. Every failure is caught below and logged instead
        /// of reaching the caller.
        /// </summary>
        async void searchPnrStatusAsync()
        {
            // Set to true when any entry from the mode 11 list carries the same Pnr; that decides
            // whether the direct fetch further down runs.
            bool is_saved = false;
            // Hide Keyboard
            InputMethodManager imm = (InputMethodManager)context.GetSystemService(Android.Content.Context.InputMethodService);
                // Flag 0 hides the keyboard unconditionally, before validation, so it is gone even
                // when validation fails.
                imm.HideSoftInputFromWindow(autocomplete.WindowToken, 0);

            // error free start search.
            try
            {
                string et_pnrnumber_text;

                // get text
                et_pnrnumber_text = autocomplete.Text.ToString();

                // An empty field shows the no-number toast, hides the progress bar and re-enables
                // the button, then returns.
                if (et_pnrnumber_text.Equals(""))
                {
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                    NativeHelper.InitToast(Resources.GetString(Resource.String.key_pnr_info_validation_no_mobile), false);

                    if(searchPNR != null)
                    {
                        searchPNR.Enabled = true;
                    }

                    return;
                }

                // Validation of PNR No.
                if (et_pnrnumber_text.Length != 10)
                {
                    // Any length other than ten lands here; for example "012345678" (9) and
                    // "01234567890" (11) are both rejected. The check counts characters only.
                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                    NativeHelper.InitToast(Resources.GetString(Resource.String.key_pnr_info_validation_valid_no), false);

                    if (searchPNR != null)
                    {
                        searchPNR.Enabled = true;
                    }

                    return;
                }

                string newPnrNumber = autocomplete.Text.ToString();



                // Mode 11 with empty data fetches the list that is compared against the typed
                // number. Its result is parsed only if it looks like JSON; otherwise the else
                // branch fetches the status directly.
                string myresult = await processCall(11, "");
                // check for json
                bool isJSON = IsJson(myresult);

                if (isJSON)
                {
                    // Each element's Data.Pnr is compared as an exact string with the typed
                    // number, so leading zeros and spacing must match.
                    var r = JsonConvert.DeserializeObject<List<RestPnrFetch>>(myresult);


                    // check for pnr no in saved one
                    foreach (RestPnrFetch root in r)
                    {
                        // A match issues its own mode 10 status request inside the loop. If two
                        // entries share the number, two requests are made.
                        if (newPnrNumber.Equals(root.Data.Pnr))
                        {
                            is_saved = true;

                            // get data

                            //call service

                            string response = await processCall(10, newPnrNumber);
                            // The fragment may have been detached while awaiting. Resources and
                            // GetString need an attached fragment, so a detached one skips all UI
                            // work.
                            if (IsAdded)
                            {
                                // The string "Error" and an empty string both mean the request
                                // failed and lead to the service-down toast.
                                if (!response.Equals("Error") && !response.Equals(""))
                                {


                                    // deserialise result
                                    pnrRootObject StatusResult = JsonConvert.DeserializeObject<pnrRootObject>(response);
                                    // check status
                                    if (StatusResult.Status)
                                    {
                                        // A true Status with null Data shows the server's Message
                                        // and does not navigate.
                                        if (StatusResult.Data == null)
                                        {
                                            NativeHelper.ShowToast(StatusResult.Message);
                                        }
                                        else
                                        {

                                            // Both branches store the number under "SearchedPNR"
                                            // and start an unawaited save; TryAdd covers the first
                                            // search, when the key does not exist yet.
                                            if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedPNR"))
                                            {
                                                RailApp.Helpers.Application.Current.Properties["SearchedPNR"] = newPnrNumber;
                                                RailApp.Helpers.Application.Current.SavePropertiesAsync();
                                            }
                                            else
                                            {
                                                RailApp.Helpers.Application.Current.Properties.TryAdd("SearchedPNR", newPnrNumber); //adds a new row if key doesnt exist
                                                RailApp.Helpers.Application.Current.SavePropertiesAsync();

                                            }


                                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;


                                            Bundle bndl = new Bundle();
                                            bndl.PutString("pnr_data", response);
                                            // The unparsed response travels in the bundle under
                                            // "pnr_data", which PNRResult deserialises again. The
                                            // fragment switch is posted to the UI thread.
                                            MainActivity.Current.RunOnUiThread(() =>
                                            {
                                                MainActivity.bringFragment(MainActivity.Current, PNRResult.newInstance(bndl), true, null);
                                            });


                                            // interface

                                            pNRListener.OnSearchComplete(StatusResult.Data.Pnr);

                                        }
                                    }
                                    else
                                    {
                                        // When Status is false, the listener still receives the
                                        // typed number, not a number from the response.
                                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                                        pNRListener.OnSearchComplete(newPnrNumber);
                                    }
                                }
                                else
                                {
                                    // Reached when the status request returned "Error" or an empty
                                    // string.
                                    MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                                    NativeHelper.ShowToast(MainActivity.Current.Resources.GetString(Resource.String.pnrapi_down));
                                }
                            }

                        }
                    }


                    // if new
                    if (!is_saved)
                    {

                        //call service

                        string response = await processCall(10, autocomplete.Text);
                        // Runs when no saved entry matched. This branch never reads
                        // StatusResult.Status; only whether Data is null decides between the toast
                        // and navigation.
                        if (IsAdded)
                        {
                            if (!response.Equals("Error") && !response.Equals(""))
                            {


                                // deserialise result
                                pnrRootObject StatusResult = JsonConvert.DeserializeObject<pnrRootObject>(response);
                                // The progress bar is hidden here before the Data check, so it is
                                // hidden on both outcomes.
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                                // check status
                                    if (StatusResult.Data == null)
                                    {
                                        NativeHelper.ShowToast(StatusResult.Message);
                                    }
                                    else
                                    {
                                        if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedPNR"))
                                        {
                                            RailApp.Helpers.Application.Current.Properties["SearchedPNR"] = newPnrNumber;
                                            RailApp.Helpers.Application.Current.SavePropertiesAsync();
                                        }
                                        else
                                        {
                                            RailApp.Helpers.Application.Current.Properties.TryAdd("SearchedPNR", newPnrNumber); //adds a new row if key doesnt exist
                                            RailApp.Helpers.Application.Current.SavePropertiesAsync();

                                        }

                                        Bundle bndl = new Bundle();
                                        bndl.PutString("pnr_data", response);
                                        MainActivity.Current.RunOnUiThread(() =>
                                        {
                                            MainActivity.bringFragment(MainActivity.Current, PNRResult.newInstance(bndl), true, null);
                                        });
                                        is_saved = false;

                                        // interface
                                        pNRListener.OnSearchComplete(StatusResult.Data.Pnr);

                                    }
                            }
                            else
                            {
                                MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                                NativeHelper.ShowToast(GetString(Resource.String.pnrapi_down));
                            }
                        }
                    }



                  
                }
                else
                {
                    //call service

                    string response = await processCall(10, autocomplete.Text);
                    // Reached when the mode 11 result is not JSON. For example, "Error" trims to
                    // "E", so IsJson returns false and the number is fetched directly, exactly as
                    // in the unsaved path.
                    if (IsAdded)
                    {
                        if (!response.Equals("Error") && !response.Equals(""))
                        {


                            // deserialise result
                            pnrRootObject StatusResult = JsonConvert.DeserializeObject<pnrRootObject>(response);
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;

                            // check status
                                if (StatusResult.Data == null)
                                {
                                    NativeHelper.ShowToast(StatusResult.Message);
                                }
                                else
                                {
                                    if (RailApp.Helpers.Application.Current.Properties.ContainsKey("SearchedPNR"))
                                    {
                                        RailApp.Helpers.Application.Current.Properties["SearchedPNR"] = newPnrNumber;
                                        RailApp.Helpers.Application.Current.SavePropertiesAsync();
                                    }
                                    else
                                    {
                                        RailApp.Helpers.Application.Current.Properties.TryAdd("SearchedPNR", newPnrNumber); //adds a new row if key doesnt exist
                                        RailApp.Helpers.Application.Current.SavePropertiesAsync();

                                    }

                                    Bundle bndl = new Bundle();
                                    bndl.PutString("pnr_data", response);
                                    MainActivity.Current.RunOnUiThread(() =>
                                    {
                                        MainActivity.bringFragment(MainActivity.Current, PNRResult.newInstance(bndl), true, null);
                                    });
                                    is_saved = false;

                                    // interface
                                    pNRListener.OnSearchComplete(StatusResult.Data.Pnr);

                                }
                        }
                        else
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
                            NativeHelper.ShowToast(GetString(Resource.String.pnrapi_down));
                        }
                    }
                }

                // Reached after every path that neither returns early nor throws, so the button is
                // usable again for the next search.
                if(searchPNR != null)
                {
                    searchPNR.Enabled = true;
                }

                // clear flags
                MainActivity.Current.Window.ClearFlags(WindowManagerFlags.NotTouchable);
            }
            catch (Exception e)
            {
                // On any exception the button is re-enabled so the screen is not left locked, and
                // the exception is written to the console and to the app log.
                if (searchPNR != null)
                {
                    searchPNR.Enabled = true;
                }
                Console.WriteLine(e);
                NativeHelper.LogException("PNR Main searchPnrStatusAsync", e);
            }
        }


        // interface
        public interface IPNRListener
        {
           
            /// <summary>
            /// Called with a booking number after a status response. Any receiver will not see
            /// validation failures or service errors.
            /// </summary>
            void OnSearchComplete(string pnrNumber);
        }

       

        /// <summary>
        /// Replaces any earlier listener. Because the field is static, the last call wins for all
        /// instances.
        /// </summary>
        public static void SetOnSearchComplete(IPNRListener mpNRListener)
        {
            pNRListener = mpNRListener;
        }

        /// <summary>
        /// Process.Data runs on a thread-pool thread, so the blocking call stays off the UI thread.
        /// ConfigureAwait(true) resumes on the captured context, which is why callers can touch
        /// views right after awaiting.
        /// </summary>
        private async Task<string> processCall(int mode, String data)
        {
            return await Task.Run<string>(() =>
            {
                return RailApp.Helpers.Process.Data(mode, data);
            }).ConfigureAwait(true);
        }

        private void OnTabSelected(object sender, global::Android.App.ActionBar.TabEventArgs e)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           
            return inflater.Inflate(Resource.Layout.fragment_pnr, container, false);
        }

        /// <summary>
        /// Whitespace-only and null input give false. Otherwise only the first non-blank character
        /// is tested: "  [{...}]" trims to "[" and gives true, while "Error" gives false.
        /// </summary>
        public bool IsJson(string jsonData)
        {
            if (string.IsNullOrWhiteSpace(jsonData))
                return false;
            //trim the string first
            return jsonData.Trim().Substring(0, 1).IndexOfAny(new char[] { '[', '{' }) == 0;
        }

        /// <summary>
        /// The keyboard is hidden using the fragment's window token while View is still non-null.
        /// Any failure is only written to the console.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                if (View != null)
                {

                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.
                                GetSystemService(Context.InputMethodService);

                    // NotAlways leaves the keyboard open if the user opened it explicitly.
                    imm.HideSoftInputFromWindow(View.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);

                    
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
