// Stand-in for Mono.Android's Android.Runtime: the Java-peer interface, JavaCast and the binding attributes.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class
        {
            if (instance == null) return null;
            if (instance is TResult r) return r;
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
        }
    }
}

namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Internet = "android.permission.INTERNET";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }

    /// <summary>The framework's R: ids, layouts and drawables the app names (values as on a device).</summary>
    public sealed class Resource : Java.Lang.Object
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int Content = 16908290;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SimpleListItemSingleChoice = 17367055;
        }

        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
            public const int IcDialogInfo = 17301659;
        }

        public static class Color
        {
            public const int White = 17170443;
            public const int Black = 17170444;
            public const int Transparent = 17170445;
        }

        public static class String
        {
            public const int Ok = 17039370;
            public const int Cancel = 17039360;
        }

        public static class Style
        {
            public const int ThemeDeviceDefaultLightDialog = 16974130;
        }
    }
}
