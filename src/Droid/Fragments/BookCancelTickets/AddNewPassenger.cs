/*
 * A form for creating or editing a saved passenger. OnCreateView inflates the form once, fills the
 * berth spinner from the berth string array, and wires the spinner, the senior toggle and the
 * continue button. When the "pass_info" argument holds a PassengerInfo in JSON, the fields are
 * prefilled from it and saving updates that same object. The continue handler validates the input,
 * copies the form plus the isSeniorCityzen and prefBerth fields into passinfo, and sends its JSON
 * through RailApp.Helpers.Process.Data with mode 223 on a worker thread. The senior threshold
 * comes from GetSeniorCitizedAge and therefore depends on the gender radio at the moment it is
 * read.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using RailApp.Helpers;
using RailApp.Services;
using System;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace RailApp.Droid.Fragments.BookCancelTickets
{
    public class AddNewPassenger : Android.Support.V4.App.Fragment, View.IOnClickListener
    {
        private View rootView;
        Context context;
        PassengerInfo passinfo;
        /// <summary>
        /// Set by OnClick on the senior toggle, or from the saved age in edit mode, to "YES" or
        /// "NO". It stays empty for a new passenger if the toggle is never tapped, and that value
        /// is what gets saved.
        /// </summary>
        String isSeniorCityzen = "";
        /// <summary>
        /// Updated from the spinner selection and saved as the passenger's Preference.
        /// </summary>
        String prefBerth = "";
        CheckedTextView isSenior;
        RadioGroup rb_group;
        EditText passAge;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        public static Android.Support.V4.App.Fragment newInstance(Bundle bundle)
        {
            Android.Support.V4.App.Fragment fragment = new AddNewPassenger();
            if (bundle != null)
                fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }
        public override View
            OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {

            // The inflated form is cached. On a later call the else branch detaches it from its
            // old parent before it is returned again.
            if (rootView == null)
            {
                try
                {
                    rootView = inflater.Inflate(Resource.Layout.add_passenger, container, false);
                    EditText passName = (EditText)rootView.FindViewById(Resource.Id.passname);
                    passAge = (EditText)rootView.FindViewById(Resource.Id.passage);
                    EditText passAadhar = (EditText)rootView.FindViewById(Resource.Id.passAadhar);
                    rb_group = (RadioGroup)rootView.FindViewById(Resource.Id.rb_group);
                    RadioButton radioMale = rootView.FindViewById<RadioButton>(Resource.Id.radioMale);
                    isSenior = (CheckedTextView)rootView.FindViewById(Resource.Id.chkIosAnimated);
                    Spinner selectBerth = (Spinner)rootView.FindViewById(Resource.Id.selectBerth);
                    Button continueButton = (Button)rootView.FindViewById(Resource.Id.continueButton);

                    // The same adapter is later searched with GetPosition to select a saved
                    // preference, so the spinner and the saved values share the berth array.
                    ArrayAdapter<String> dataAdapterColor =
                      new ArrayAdapter<String>(context, Android.Resource.Layout.SimpleSpinnerItem,
                      Resources.GetStringArray(Resource.Array.berth));


                    dataAdapterColor.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    selectBerth.Adapter = dataAdapterColor;

                    isSenior.SetOnClickListener(this);

                    selectBerth.ItemSelected += delegate (object sender, AdapterView.ItemSelectedEventArgs e) {
                        // Stores the text of the selected item, not its index.
                        prefBerth = selectBerth.GetItemAtPosition(e.Position).ToString();
                    };

                    continueButton.Click += async delegate (object sender, EventArgs args)
                    {
                        // Hides the soft keyboard from this fragment's window before any
                        // validation toast is shown.
                        InputMethodManager inputMethodManager = (InputMethodManager)((MainActivity)MainActivity.Current).GetSystemService(Context.InputMethodService);
                        inputMethodManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.NotAlways);

                        // The checks run in order (name, age, ID length, age range), and only the
                        // first one that fails shows its toast.
                        if (TextUtils.IsEmpty(passName.Text.ToString()))
                        {
                            NativeHelper.InitToast(Resources.GetString(Resource.String.valid_name), false);
                        }
                        else if (TextUtils.IsEmpty(passAge.Text.ToString()))
                        {
                            NativeHelper.InitToast(Resources.GetString(Resource.String.valid_age), false);
                        }
                        else if (passAadhar.Text.ToString().Length >= 1 && passAadhar.Text.ToString().Length < 12)
                        {
                            NativeHelper.InitToast(Resources.GetString(Resource.String.valid_aadhar), false);
                        }
                        else if ((Convert.ToInt32(passAge.Text.ToString()) < 125) && (Convert.ToInt32(passAge.Text.ToString()) > 5))
                        {
                            // In edit mode passinfo was deserialized from the arguments, so its
                            // other fields are kept and only the form fields are overwritten.
                            if (passinfo == null)
                            {
                                passinfo = new PassengerInfo();
                            }
                            passinfo.Name = passName.Text.ToString();
                            passinfo.Age = passAge.Text.ToString();
                            passinfo.AdharNo = passAadhar.Text.ToString();

                            // Any radio state other than female, including none checked, saves
                            // "Male".
                            if (rb_group.CheckedRadioButtonId == Resource.Id.radioFemale)
                            {
                                passinfo.Gender = "Female";
                            }
                            else
                            {
                                passinfo.Gender = "Male";
                            }

                            passinfo.Seniorcitizen = isSeniorCityzen;
                            passinfo.Preference = prefBerth;
                            // IsChecked is reset to 0 on every save.
                            passinfo.IsChecked = 0;

                            // Awaited so the toast and navigation below run back on the UI thread
                            // after the worker call finishes.
                            string resultStr = await processCall(223, JsonConvert.SerializeObject(passinfo));

                            // Only a non-empty result shows the saved toast and goes back one
                            // screen; an empty result leaves the form open.
                            if (!resultStr.Equals(""))
                            {
                                NativeHelper.ShowToast(Resources.GetString(Resource.String.passenger_saved_success));
                                MainActivity.goBack(MainActivity.Current);
                            }
                        }
                        else
                        {
                            NativeHelper.InitToast(Resources.GetString(Resource.String.valid_age_range), false);
                        }
                    };

                    // Arguments mean edit mode: the passenger JSON is read from "pass_info" and
                    // shown in the form.
                    Bundle args = Arguments;
                    if (args != null)
                    {
                        passinfo = JsonConvert.DeserializeObject
                            <PassengerInfo>(args.GetString("pass_info"));
                        passName.Text = passinfo.Name;
                        passAge.Text = passinfo.Age;
                        passAadhar.Text = passinfo.AdharNo;

                        // Any gender value other than exactly "Male" checks the female button. The
                        // button is set first, because GetSeniorCitizedAge reads it.
                        if (passinfo.Gender.Equals("Male"))
                        {
                            rb_group.Check(Resource.Id.radioMale);
                        }
                        else
                        {
                            rb_group.Check(Resource.Id.radioFemale);
                        }

                        if (Convert.ToInt32(passinfo.Age) >= GetSeniorCitizedAge())
                        {
                            isSenior.Checked = true;
                            isSeniorCityzen = "YES";
                        }
                        else
                        {
                            isSenior.Checked = false;
                            isSeniorCityzen = "NO";
                        }

                        // Looks up the saved preference text in the berth array so the spinner
                        // shows it.
                        int spinnerPosition = dataAdapterColor.GetPosition(passinfo.Preference);
                        selectBerth.SetSelection(spinnerPosition);
                    }

                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e);
                }
            }
            else
            {
                // A view can have only one parent, so the cached form is removed from its previous
                // container before being reused.
                ViewGroup parentViewGroup = (ViewGroup)rootView.Parent;
                if (parentViewGroup != null)
                {
                    parentViewGroup.RemoveView(rootView);
                }
            }

            ((MainActivity)MainActivity.Current).Title =
                MainActivity.Current.GetString(Resource.String.add_passenger);
            ((MainActivity)MainActivity.Current).FindViewById<ProgressBar>
                    (Resource.Id.progressBar).Visibility = ViewStates.Gone;

            // Takes over the activity's main toolbar with a fixed color, the add-passenger title
            // and an up arrow each time the view is created.
            Toolbar pnrToolbar = MainActivity.Current.FindViewById<Toolbar>(Resource.Id.mainToolbar);
            if (pnrToolbar != null)
            {
                pnrToolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(pnrToolbar);
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            return rootView;
        }

        /// <summary>
        /// Returns 58 when the male button is not checked and 60 when it is. For example, a woman
        /// aged 59 meets the threshold, while a man aged 59 does not.
        /// </summary>
        private int GetSeniorCitizedAge()
        {
            if (rb_group.CheckedRadioButtonId != Resource.Id.radioMale)
                return 58;

            return 60;
        }
        /// <summary>
        /// Runs Process.Data off the UI thread and resumes on the captured context so the caller
        /// can update the UI.
        /// </summary>
        private async System.Threading.Tasks.Task<string> processCall(int mode, string data)
        {
            return await System.Threading.Tasks.Task.Run(

                () =>
                {
                    return RailApp.Helpers.Process.Data(mode, data);
                }).ConfigureAwait(true);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                // Hides the keyboard while the view is being torn down, but only when a view is
                // still available.
                if (View != null)
                {
                    InputMethodManager inputMethodManager = (InputMethodManager)((MainActivity)MainActivity.Current).GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Tapping the toggle while it is unchecked and the age meets the threshold checks it and
        /// stores "YES". Any other tap, whether the toggle is already checked or the age is too
        /// low, unchecks it, stores "NO" and shows a toast with the threshold. For example, a man
        /// aged 58 gets a toast ending in 60.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.chkIosAnimated)
            {
                try
                {
                    if (!isSenior.Checked && Convert.ToInt32(passAge.Text.ToString()) >= GetSeniorCitizedAge())
                    {
                        isSenior.Checked = true;
                        isSeniorCityzen = "YES";
                    }
                    else
                    {
                        isSenior.Checked = false;
                        isSeniorCityzen = "NO";
                        NativeHelper.ShowToast(Resources.GetString(Resource.String.senior_citizen)+" "+GetSeniorCitizedAge().ToString());
                    }
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e);
                }
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clears the existing items first, so only the pnrmenu entries appear while this form
            // is shown.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.pnrmenu, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        public override bool
      OnOptionsItemSelected(IMenuItem item)
        {
            // action_clear leaves the form through MainActivity.goBackToFirst, posted to the UI
            // thread; other items go to the base class.
            if (item.ItemId == Resource.Id.action_clear)
            {
                ((MainActivity)MainActivity.Current).RunOnUiThread(() =>
                {
                    MainActivity.goBackToFirst(MainActivity.Current);
                });
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
