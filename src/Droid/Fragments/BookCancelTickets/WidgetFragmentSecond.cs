/*
 * Shows a single image in a zoomable TouchImageView, taking its drawable resource id from the
 * "drawable" entry of the fragment's arguments. The view is inflated once and reused on later
 * visits, and the image is set again each time the view is created. It hides any open soft
 * keyboard when the view is destroyed.
 */
namespace RailApp.Droid.Fragments.BookCancelTickets
{
    using Android.Content;
    using Android.Content.Res;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Views;
    using Android.Views.InputMethods;
    using RailApp.Droid.Fragments.Utility;
    using System;

    /// <summary>
    /// WidgetFragmentSecond
    /// </summary>
    /// <seealso cref="Android.Support.V4.App.Fragment" />
    public class WidgetFragmentSecond : Fragment
    {
        /// <summary>
        /// The context
        /// </summary>
        private Context context;

        /// <summary>
        /// The widget image
        /// </summary>
        private TouchImageView widgetImage;
        /// <summary>
        /// The root view
        /// </summary>
        private View rootView;
        /// <summary>
        /// Called when [attach].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void OnAttach(Context context)
        {
            // Stores the attaching context in a field; nothing else in this class reads it.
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
            // Callers are expected to pass a bundle with an int under "drawable"; a null bundle
            // leaves Arguments unset and no image is set.
            var fragment = new WidgetFragmentSecond();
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
            // Inflates on the first call only. A failure is logged and leaves widgetImage null.
            if (rootView == null)
            {
                try
                {
                    rootView = inflater.Inflate(Resource.Layout.widget_fragment_image, container, false);
                    widgetImage = rootView.FindViewById<TouchImageView>(Resource.Id.imageView);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
            else
            {
                // A reused view still belongs to its old container and must be detached before
                // Android can attach it again.
                var parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                {
                    parent.RemoveView(rootView);
                }
            }

            var bundle = this.Arguments;
            if (bundle != null)
            {
                // Bundle.GetInt returns 0 when the key is absent.
                int resourceId = bundle.GetInt("drawable");

                try
                {
                    widgetImage.SetImageResource(resourceId);
                }
                catch (Resources.NotFoundException ex)
                {
                    // An id that is not a drawable resource is only logged, leaving the image
                    // empty.
                    Console.WriteLine(ex);
                }
            }

            return rootView;
        }

        /// <summary>
        /// Called when [destroy view].
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            try
            {
                // Hides a keyboard left open from this screen; failures are only logged.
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
    }
}
