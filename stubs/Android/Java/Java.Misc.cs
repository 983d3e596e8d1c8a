// Stand-in for Mono.Android's Java.Interop attribute and the Java.Security namespaces the app imports.
using System;

namespace Java.Interop
{
    /// <summary>Marks a method exported to Java under a name (used for JavaScript bridge methods).</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.Security
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class GeneralSecurityException : Java.Lang.Exception { }
}

namespace Java.Security.Cert
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public class CertificateException : Java.Security.GeneralSecurityException { }
}
