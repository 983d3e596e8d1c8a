/*
 * Lists the saved passengers, lets the user tick who travels, edit or delete entries, and then
 * hands off to the booking search page. SelectPassengers owns the screen and loads the stored list
 * through processCall. SelectPassAdapter renders one row per passenger and writes each tick or
 * delete back through the same processCall. Both classes share the static recyclerView and
 * text_container fields, which is how the adapter switches the screen to its empty state after the
 * last delete. The Proceed button re-reads the stored list, so it counts every tick the adapter
 * has already saved.
 */
namespace RailApp.Droid.Fragments.BookCancelTickets
{
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using Newtonsoft.Json;
    using RailApp.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// SelectPassengers
    /// </summary>
    /// <seealso cref="Android.Support.V4.App.Fragment" />
    public class SelectPassengers : Fragment
    {
        /// <summary>
        /// The root view
        /// </summary>
        private View rootView;

        /// <summary>
        /// The context
        /// </summary>
        private Context context;

        /// <summary>
        /// The recycler view
        /// </summary>
        public static RecyclerView recyclerView;

        /// <summary>
        /// The pass list
        /// </summary>
        private List<PassengerInfo> passList;

        /// <summary>
        /// The text container
        /// </summary>
        public static LinearLayout text_container;

        /// <summary>
        /// The select pass adapter
        /// </summary>
        private SelectPassAdapter selectPassAdapter;

        /// <summary>
        /// Called when [attach].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void OnAttach(Context context)
        {
            // Keeps the attaching context so SetAdapterAsync can hand it to the adapter later.
            base.OnAttach(context);
            this.context = context;
        }

        /// <summary>
        /// News the instance.
        /// </summary>
        /// <param name="bundle">The bundle.</param>
        /// <returns>Android.Support.V4.App.Fragment</returns>
        public static Fragment newInstance(Bundle bundle)
        {
            // A null bundle leaves Arguments unset; this screen never reads its arguments.
            var fragment = new SelectPassengers();
            if (bundle != null)
            {
                fragment.Arguments = bundle;
            }

            return fragment;
        }

        /// <summary>
        /// Called when [create].
        /// </summary>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android never calls OnCreateOptionsMenu, and the help item would
            // not appear.
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Called when [create view].
        /// </summary>
        /// <param name="inflater">The inflater.</param>
        /// <param name="container">The container.</param>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        /// <returns>Android.Views.View</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is kept across back-stack returns, so inflation and handler wiring
            // happen only on the first call; later calls reuse the same view.
            if (rootView == null)
            {
                try
                {
                    rootView = inflater.Inflate(Resource.Layout.select_passenger_fragment, container, false);

                    // These are stored in static fields so the static showEmptyListView and
                    // hideEmptyListView, which the adapter also calls, can reach the current
                    // screen's views.
                    text_container = rootView.FindViewById<LinearLayout>(Resource.Id.text_container);
                    recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView);
                    Button btnProceed = rootView.FindViewById<Button>(Resource.Id.btnProceed);

                    // Opens the passenger form with no bundle, which is how it differs from the
                    // edit path that passes the passenger as JSON under "pass_info".
                    rootView.FindViewById<Button>(Resource.Id.btnCreate).Click += (sender, args) =>
                    {
                        MainActivity.bringFragment(MainActivity.Current, AddNewPassenger.newInstance(null), true);
                    };

                    // The spinner is shown before the background read and hidden again on both
                    // outcomes.
                    btnProceed.Click += async (sender, args) =>
                    {
                        MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Visible;

                        // Counts ticked passengers from a fresh read of storage rather than from
                        // the adapter's list, so only ticks already saved by SaveData are
                        // included.
                        var passCount = JsonConvert.DeserializeObject<List<PassengerInfo>>(await processCall(225, "")).Where(x => x.IsChecked == 1).ToList().Count;

                        // Example: seven ticked passengers give 7 > 6, so a toast appears and
                        // navigation stops; six ticked passengers proceed.
                        if (passCount > 6)
                        {
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                            NativeHelper.ShowToast(Resources.GetString(Resource.String.no_more_6_passengers));
                        }
                        else
                        {

                            // On API level 23 or higher the search page opens in the app's
                            // HtmlFragment. On older versions it is handed to an external browser
                            // through an ACTION_VIEW intent.
                            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                            {
                                var reqData = new RailApp.Services.HTML_RequestData
                                {
                                    URL = "https://www.selrovex.co.in/nget/train-search",
                                    Title = MainActivity.Current.GetString(Resource.String.selrovex),
                                    isSELROVEX = true
                                };
                                MainActivity.bringFragment(MainActivity.Current, HtmlFragment.newInstance(null, reqData), true);
                            }
                            else
                            {
                                Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.selrovex.co.in/nget/train-search");
                                Intent intent = new Intent(Intent.ActionView, uri);
                                StartActivity(intent);
                            }

                            // Hidden only after navigation starts, so the spinner stays up while
                            // the fragment or intent is being launched.
                            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
                        }
                    };

                }
                catch (Exception ex)
                {
                    // A failure here is only logged. rootView may then be null or lack handlers,
                    // and the code below still runs.
                    Console.WriteLine(ex);
                }
            }
            else
            {
                // A reused view is still attached to its previous container, and Android refuses
                // to add a view that already has a parent, so it is detached before being
                // returned.
                var parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                {
                    parent.RemoveView(rootView);
                }
            }

            // Runs on every view creation, so coming back to this screen re-reads storage and
            // shows passengers added or edited meanwhile. It is not awaited, so the title and
            // toolbar below are set before the list arrives.
            SetAdapterAsync();

            MainActivity.Current.Title = MainActivity.Current.GetString(Resource.String.Pref_passengers_sub);
            MainActivity.Current.FindViewById<ProgressBar>(Resource.Id.progressBar).Visibility = ViewStates.Gone;
            var toolbar = MainActivity.Current.FindViewById(Resource.Id.layout_toolBar) as Android.Support.V7.Widget.Toolbar;
            if (toolbar != null)
            {
                // Re-installs the shared activity toolbar with this screen's colour, title and up
                // arrow, because other screens may have changed them.
                toolbar.SetBackgroundColor(Color.ParseColor("#125073"));
                MainActivity.Current.SetSupportActionBar(toolbar);
                MainActivity.Current.SupportActionBar.Title = MainActivity.Current.Title;
                MainActivity.Current.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            return rootView;
        }

        /// <summary>
        /// Sets the adapter asynchronous.
        /// </summary>
        private async void SetAdapterAsync()
        {
            // Mode 225 returns JSON that is read as the passenger list; an empty list switches the
            // screen to its empty state.
            passList = JsonConvert.DeserializeObject<List<PassengerInfo>>(await processCall(225, ""));

            if (passList.Count > 0)
            {
                // Each call builds a fresh layout manager and adapter, replacing the ones from any
                // earlier visit instead of updating them.
                LinearLayoutManager manager = new LinearLayoutManager(Context);
                recyclerView.SetLayoutManager(manager);

                selectPassAdapter = new SelectPassAdapter(context, passList);
                recyclerView.SetAdapter(selectPassAdapter);
                hideEmptyListView();
            }
            else
            {
                showEmptyListView();
            }
        }

        /// <summary>
        /// Shows the empty list view.
        /// </summary>
        public static void showEmptyListView()
        {
            // Static so the adapter can call it after deleting the last row; it relies on
            // text_container and recyclerView having been set by OnCreateView.
            text_container.Visibility = ViewStates.Visible;
            recyclerView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Hides the empty list view.
        /// </summary>
        public static void hideEmptyListView()
        {
            // Counterpart of showEmptyListView, called only when the loaded list has at least one
            // passenger.
            text_container.Visibility = ViewStates.Gone;
            recyclerView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Runs a data operation on a background thread.
        /// </summary>
        /// <returns>Task.</returns>
        public static async Task<string> processCall(int mode, string data)
        {
            // Process.Data runs on a thread-pool thread. ConfigureAwait(true) resumes callers on
            // the captured UI context, which lets them touch views right after the await.
            return await Task.Run(delegate { return Process.Data(mode, data); }).ConfigureAwait(true);
        }

        /// <summary>
        /// Called when [destroy view].
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                // Closes any soft keyboard left open from this screen before it goes away; errors
                // are only logged.
                if (View != null)
                {
                    InputMethodManager imm = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Called when [create options menu].
        /// </summary>
        /// <param name="menu">The menu.</param>
        /// <param name="menuInflater">The menu inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Clears items left by other fragments so only this screen's help menu is shown.
            menu.Clear();
            menuInflater.Inflate(Resource.Menu.menu_action_help, menu);
            base.OnCreateOptionsMenu(menu, menuInflater);
        }

        /// <summary>
        /// Called when [options item selected].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the item was handled, <c>false</c> otherwise</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true marks the tap as handled so the base class does not process it again.
            if (item.ItemId == Resource.Id.id_help)
            {
                MainActivity.Current.RunOnUiThread(() =>
                {
                    MainActivity.goBackToFirst(MainActivity.Current);
                });
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }

    /// <summary>
    /// SelectPassAdapter
    /// </summary>
    /// <seealso cref="Android.Support.V7.Widget.RecyclerView.Adapter" />
    /// <seealso cref="Android.Views.View.IOnClickListener" />
    /// <seealso cref="Android.Widget.CompoundButton.IOnCheckedChangeListener" />
    public class SelectPassAdapter : RecyclerView.Adapter, View.IOnClickListener, Android.Widget.CompoundButton.IOnCheckedChangeListener
    {

        /// <summary>
        /// The context
        /// </summary>
        private Context context;

        /// <summary>
        /// The pass list
        /// </summary>
        public List<PassengerInfo> passList;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectPassAdapter" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="passList">The pass list.</param>
        public SelectPassAdapter(Context context, List<PassengerInfo> passList)
        {
            // Holds the same list object the fragment loaded, so tick changes made here are seen
            // through the fragment's passList until a delete replaces it.
            this.context = context;
            this.passList = passList;
        }

        /// <summary>
        /// Sets the alarm list.
        /// </summary>
        /// <param name="passList">The pass list.</param>
        public void setAlarmList(List<PassengerInfo> passList)
        {
            // Only swaps the reference; callers must call NotifyDataSetChanged for the rows to
            // redraw.
            this.passList = passList;
        }

        // Total count of lists. 
        /// <summary>
        /// Gets the number of items in the data set represented by this <see cref="T:Android.Widget.Adapter" />.
        /// </summary>
        /// <value>The item count.</value>
        public override int ItemCount
        {
            // Follows the current list, so after setAlarmList the count reflects the new list.
            get { return passList.Count; }
        }

        // Replace the contents of a view (invoked by the layout manager)
        /// <summary>
        /// Called by RecyclerView to display the data at the specified position. This method should update the contents of
        /// the <see cref="!:Android.Support.V7.Widget.RecyclerView.ViewHolder.itemView" /> to reflect the item at the given
        /// position.
        /// <para>
        /// Note that unlike <see cref="T:Android.Widget.ListView" />, RecyclerView will not call this method again if the
        /// position of the item
        /// changes in the data set unless the item itself is invalidated or the new position cannot be determined. For this
        /// reason,
        /// you should only use the <c>position</c> parameter while acquiring the related data item inside this method and
        /// should
        /// not keep a copy of it. If you need the position of an item later on (e.g. in a click listener), use
        /// <see cref="P:Android.Support.V7.Widget.RecyclerView.ViewHolder.AdapterPosition" /> which has the updated adapter
        /// position.
        /// </para>
        /// <para>
        /// Partial bind vs full bind: The payloads parameter is a merge list from
        /// <see cref="M:Android.Support.V7.Widget.RecyclerView.Adapter.NotifyItemChanged(System.Int32,System.Object)" /> or
        /// <see cref="M:Android.Support.V7.Widget.RecyclerView.Adapter.NotifyItemRangeChanged(System.Int32,System.Int32,System.Object)" />.
        /// If the payloads list is not empty, the ViewHolder is currently bound to old data and Adapter may run an efficient
        /// partial
        /// update using the payload info. If the payload is empty, Adapter must run a full bind. Adapter should not assume
        /// that the
        /// payload passed in notify methods will be received by onBindViewHolder(). For example when the view is not attached
        /// to the
        /// screen, the payload in notifyItemChange() will be simply dropped.
        /// </para>
        /// </summary>
        /// <param name="holder">
        /// The ViewHolder which should be updated to represent the contents of the
        /// item at the given position in the data set.
        ///</param>
        /// <param name="position">The position of the item within the adapter's data set.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Any exception, such as a null AdharNo making Equals throw, is swallowed. The row is
            // then left partly bound, without its listeners or tags.
            MyView myHolder = holder as MyView;

            try
            {
                myHolder.PassName.Text = passList[position].Name;

                // The ID number is omitted when empty. Example: Age 30, Gender "M", Preference
                // "Lower" gives "30, M, Lower", and a non-empty AdharNo is inserted before the
                // preference.
                if (passList[position].AdharNo.Equals(""))
                {
                    myHolder.PassInfo.Text = passList[position].Age + ", " + passList[position].Gender + ", " + passList[position].Preference;
                }
                else
                {
                    myHolder.PassInfo.Text = passList[position].Age + ", " + passList[position].Gender + ", " + passList[position].AdharNo + ", " + passList[position].Preference;
                }

                // IsChecked is stored as 1 or 0; any value other than 1 shows as unticked.
                myHolder.PassSelected.SetOnCheckedChangeListener(null);
                if (passList[position].IsChecked == 1)
                {
                    myHolder.PassSelected.Checked = true;
                }
                else
                {
                    myHolder.PassSelected.Checked = false;
                }

                // The adapter itself is the single listener for every row, so the position stored
                // in Tag is what tells the handlers which passenger was touched.
                myHolder.PassSelected.Tag = Java.Lang.Integer.ValueOf(position);
                myHolder.PassSelected.SetOnCheckedChangeListener(this);

                myHolder.DeletePassenger.Tag = Java.Lang.Integer.ValueOf(position);
                myHolder.DeletePassenger.SetOnClickListener(this);

                // The edit button's position is read back with Convert.ToInt32, just like the
                // other two tags.
                myHolder.EditPassenger.Tag = position;
                myHolder.EditPassenger.SetOnClickListener(this);
            }
            catch (Exception)
            {
            }
        }

        // Return a view holder object for a specific view
        /// <summary>
        /// Called when [create view holder].
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>Android.Support.V7.Widget.RecyclerView.ViewHolder.</returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Looks up the row's widgets once per holder, so binding only fills them in rather
            // than searching the layout again.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.select_passenger_layout, parent, false);

            TextView pass_name = itemView.FindViewById<TextView>(Resource.Id.pass_name);
            TextView pass_details = itemView.FindViewById<TextView>(Resource.Id.pass_details);
            CheckBox pass_selected = itemView.FindViewById<CheckBox>(Resource.Id.selected);
            ImageButton delete_passenger = itemView.FindViewById<ImageButton>(Resource.Id.delete_passenger);
            ImageButton edit_passenger = itemView.FindViewById<ImageButton>(Resource.Id.edit_passenger);

            // The ImageButtons fit the ImageView-typed properties because ImageButton derives from
            // ImageView.
            MyView holder = new MyView(itemView) { PassName = pass_name, PassInfo = pass_details, PassSelected = pass_selected, DeletePassenger = delete_passenger, EditPassenger = edit_passenger };

            return holder;
        }

        /// <summary>
        /// Asks for confirmation and deletes the passenger.
        /// </summary>
        /// <param name="v">The v.</param>
        private void DeletePassInfoAsync(View v)
        {
            // Nothing is deleted until the user confirms in this dialog.
            Android.App.AlertDialog dialog = new Android.App.AlertDialog.Builder(MainActivity.Current).Create();
            dialog.SetTitle(MainActivity.Current.Resources.GetString(Resource.String.Confirmation));
            dialog.SetMessage(MainActivity.Current.Resources.GetString(Resource.String.passenger_will_be_deleted));
            dialog.SetIcon(Resource.Drawable.ic_warning);

            dialog.SetButton(MainActivity.Current.Resources.GetString(Resource.String.Delete), async (object c, DialogClickEventArgs ev) =>
            {
                // The tag is read when the user confirms, so it reflects the last bind of that
                // row. The bounds check skips a position that is no longer in the list.
                var position = Convert.ToInt32(v.Tag);
                if (position >= 0 && position < passList.Count)
                {
                    // The passenger Id is sent with mode 224 and awaited before the local list is
                    // changed.
                    await SelectPassengers.processCall(224, passList[position].Id.ToString());

                    // Picks out the entries equal to the one at the tapped position; the count
                    // check below guards the case where none match.
                    var removeList = passList.Where(x => x == passList[position]).ToList();
                    if (removeList.Count > 0)
                    {
                        // Except builds a new list, so after a delete the adapter no longer shares
                        // its list with the fragment. Except also returns only distinct entries.
                        setAlarmList(passList.Except(removeList).ToList());
                    }
                }

                // Switches the screen to its empty view once the last passenger is gone.
                if (passList.Count == 0)
                {
                    SelectPassengers.showEmptyListView();
                }

                // Rebinds every row, which also rewrites each Tag to its new position after the
                // removal shifted the rows.
                NotifyDataSetChanged();
            });

            // The second button has no action of its own and only closes the dialog.
            dialog.SetButton2(MainActivity.Current.Resources.GetString(Resource.String.ok), (c, ev) =>
            {

            });

            dialog.Show();

        }

        /// <summary>
        /// Called when [click].
        /// </summary>
        /// <param name="v">The v.</param>
        void View.IOnClickListener.OnClick(View v)
        {
            // Delete and edit buttons share this handler and are told apart by their view id.
            if (v.Id == Resource.Id.delete_passenger)
            {
                DeletePassInfoAsync(v);
            }
            else if (v.Id == Resource.Id.edit_passenger)
            {
                var position = Convert.ToInt32(v.Tag);
                // The whole passenger is passed as JSON under "pass_info", which is what sets this
                // call apart from the empty-bundle call for a new passenger.
                var jsonData = JsonConvert.SerializeObject(passList[position]);
                var bundle = new Bundle();
                bundle.PutString("pass_info", jsonData);

                MainActivity.bringFragment(MainActivity.Current, AddNewPassenger.newInstance(bundle), true);
            }
        }

        /// <summary>
        /// Called when the checked state of a compound button has changed.
        /// </summary>
        /// <param name="buttonView">The compound button view whose state has changed.</param>
        /// <param name="isChecked">The new checked state of buttonView.</param>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // Any toggle by the user updates the in-memory passenger and saves it at once.
            int position = Convert.ToInt32(buttonView.Tag);

            if (position >= 0 && position < passList.Count)
            {
                if (isChecked)
                {
                    // Saving on every change is what lets the Proceed count, which re-reads
                    // storage, see the tick.
                    passList[position].IsChecked = 1;
                    SaveData(passList[position]);
                }
                else
                {
                    passList[position].IsChecked = 0;
                    SaveData(passList[position]);
                }
            }
        }

        /// <summary>
        /// Saves the data.
        /// </summary>
        /// <param name="passengerInfo">The passenger information.</param>
        private async void SaveData(PassengerInfo passengerInfo)
        {
            // Async void, so callers cannot await it and the save finishes after OnCheckedChanged
            // returns.
            await SelectPassengers.processCall(223, JsonConvert.SerializeObject(passengerInfo));
        }

        /// <summary>
        /// Provide a reference to the type of views you are using (custom ViewHolder)
        /// </summary>
        /// <seealso cref="Android.Support.V7.Widget.RecyclerView.ViewHolder" />
        public class MyView : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Gets or sets the mainview.
            /// </summary>
            /// <value>The mainview.</value>
            public Android.Views.View mainview { get; set; }

            /// <summary>
            /// Gets or sets the name of the pass.
            /// </summary>
            /// <value>The name of the pass.</value>
            public TextView PassName { get; set; }

            /// <summary>
            /// Gets or sets the pass information.
            /// </summary>
            /// <value>The pass information.</value>
            public TextView PassInfo { get; set; }

            /// <summary>
            /// Gets or sets the pass selected.
            /// </summary>
            /// <value>The pass selected.</value>
            public CheckBox PassSelected { get; set; }

            /// <summary>
            /// Gets or sets the delete passenger.
            /// </summary>
            /// <value>The delete passenger.</value>
            public ImageView DeletePassenger { get; set; }

            /// <summary>
            /// Gets or sets the edit passenger.
            /// </summary>
            /// <value>The edit passenger.</value>
            public ImageView EditPassenger { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="MyView" /> class.
            /// </summary>
            /// <param name="view">The view.</param>
            public MyView(View view) : base(view)
            {
                // Keeps the row's root view alongside the widget references set when the holder is
                // created.
                mainview = view;
            }
        }

    }
}
