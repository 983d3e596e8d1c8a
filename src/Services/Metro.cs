/*
 * Declares Metro, a class with no fields, properties or methods.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RailApp.Services;

namespace RailApp.Services
{
    public class Metro
    {

    }
}
