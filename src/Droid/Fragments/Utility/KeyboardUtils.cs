/*
 * Hides the soft keyboard for each given view's window through the input method service of
 * MainActivity.Current; any error is printed to the console instead of thrown.
 */
using System;
using Android.Content;
using Android.Views.InputMethods;

namespace RailApp.Droid.Fragments.Utility
{
    public class KeyboardUtils
    {
        public static void HideKeyboard(
             params Android.Views.View[] view)
        {
            try
            {
                InputMethodManager keyboard = (InputMethodManager)MainActivity.Current.GetSystemService(Context.InputMethodService);
                foreach (var vw in view)
                {
                    // NotAlways leaves showing a keyboard that was opened with the forced flag.
                    keyboard.HideSoftInputFromWindow(vw.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
