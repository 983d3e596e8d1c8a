// Stand-in for Mono.Android's Java.Lang types (plain .NET objects; no JVM behind them).
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequence(int start, int end);
        string ToString();
    }

    public interface IRunnable
    {
        void Run();
    }

    public interface IComparable
    {
        int CompareTo(Java.Lang.Object o);
    }

    public class Object : IJavaObject, IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public virtual Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public virtual int JavaHashCode() => GetHashCode();

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(float value) => new Float(value);
        public static implicit operator Object(string[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(int[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(long[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(bool[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(double[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(float[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(char[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(byte[] value) => value == null ? null : new ArrayHolder(value);
        public static implicit operator Object(Object[] value) => value == null ? null : new ArrayHolder(value);
        public static explicit operator string[](Object value) => (string[])ArrayHolder.Unwrap(value);
        public static explicit operator int[](Object value) => (int[])ArrayHolder.Unwrap(value);
        public static explicit operator long[](Object value) => (long[])ArrayHolder.Unwrap(value);
        public static explicit operator bool[](Object value) => (bool[])ArrayHolder.Unwrap(value);
        public static explicit operator double[](Object value) => (double[])ArrayHolder.Unwrap(value);
        public static explicit operator float[](Object value) => (float[])ArrayHolder.Unwrap(value);
        public static explicit operator char[](Object value) => (char[])ArrayHolder.Unwrap(value);
        public static explicit operator byte[](Object value) => (byte[])ArrayHolder.Unwrap(value);
        public static explicit operator Object[](Object value) => (Object[])ArrayHolder.Unwrap(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => value is Integer i ? i.IntValue() : Convert.ToInt32(value?.ToString());
        public static explicit operator long(Object value) => value is Long l ? l.LongValue() : Convert.ToInt64(value?.ToString());
        public static explicit operator bool(Object value) => value is Boolean b ? b.BooleanValue() : Convert.ToBoolean(value?.ToString());
        public static explicit operator double(Object value) => Convert.ToDouble(value?.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        public static explicit operator float(Object value) => Convert.ToSingle(value?.ToString(), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>A Java array seen as a Java object (what the array conversions of Java.Lang.Object make).</summary>
    internal sealed class ArrayHolder : Object
    {
        internal readonly global::System.Array Value;
        internal ArrayHolder(global::System.Array value) { Value = value; }
        internal static global::System.Array Unwrap(Object o) => o == null ? null : o is ArrayHolder h ? h.Value : throw new global::System.InvalidCastException("not a Java array: " + o.GetType().Name);
        public override string ToString() => "[" + string.Join(", ", global::System.Linq.Enumerable.Cast<object>(Value)) + "]";
    }

    public sealed class Class : Object
    {
        readonly Type type;
        public Class(Type type) { this.type = type; }
        public string Name => type.FullName;
        public string SimpleName => type.Name;
        public override string ToString() => "class " + type.FullName;
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String() : this("") { }
        public String(string value) { this.value = value ?? ""; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public ICharSequence SubSequence(int start, int end) => new String(value.Substring(start, end - start));
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s ? s.value == value : obj is string t && t == value;
        public override int GetHashCode() => value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
        public static implicit operator string(String s) => s?.value;
    }

    public abstract class Number : Object
    {
        public abstract double DoubleValue();
        public virtual int IntValue() => (int)DoubleValue();
        public virtual long LongValue() => (long)DoubleValue();
        public virtual float FloatValue() => (float)DoubleValue();
    }

    /// <summary>As Xamarin's, it is IConvertible (Convert.ToInt32(view.Tag) works on a boxed int tag).</summary>
    public sealed class Integer : Number, System.IConvertible
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        System.IConvertible V => value;
        System.TypeCode System.IConvertible.GetTypeCode() => System.TypeCode.Int32;
        bool System.IConvertible.ToBoolean(System.IFormatProvider p) => V.ToBoolean(p);
        byte System.IConvertible.ToByte(System.IFormatProvider p) => V.ToByte(p);
        char System.IConvertible.ToChar(System.IFormatProvider p) => V.ToChar(p);
        System.DateTime System.IConvertible.ToDateTime(System.IFormatProvider p) => V.ToDateTime(p);
        decimal System.IConvertible.ToDecimal(System.IFormatProvider p) => V.ToDecimal(p);
        double System.IConvertible.ToDouble(System.IFormatProvider p) => V.ToDouble(p);
        short System.IConvertible.ToInt16(System.IFormatProvider p) => V.ToInt16(p);
        int System.IConvertible.ToInt32(System.IFormatProvider p) => value;
        long System.IConvertible.ToInt64(System.IFormatProvider p) => value;
        sbyte System.IConvertible.ToSByte(System.IFormatProvider p) => V.ToSByte(p);
        float System.IConvertible.ToSingle(System.IFormatProvider p) => value;
        string System.IConvertible.ToString(System.IFormatProvider p) => value.ToString(p);
        object System.IConvertible.ToType(System.Type t, System.IFormatProvider p) => V.ToType(t, p);
        ushort System.IConvertible.ToUInt16(System.IFormatProvider p) => V.ToUInt16(p);
        uint System.IConvertible.ToUInt32(System.IFormatProvider p) => V.ToUInt32(p);
        ulong System.IConvertible.ToUInt64(System.IFormatProvider p) => V.ToUInt64(p);
        public static Integer ValueOf(int value) => new Integer(value);
        public static Integer ValueOf(string value) => new Integer(int.Parse(value));
        public static int ParseInt(string value) => int.Parse(value);
        public static string ToString(int value) => value.ToString();
        public override int IntValue() => value;
        public override double DoubleValue() => value;
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.value == value;
        public override int GetHashCode() => value;
        public const int MaxValue = int.MaxValue;
        public const int MinValue = int.MinValue;
    }

    public sealed class Long : Number
    {
        readonly long value;
        public Long(long value) { this.value = value; }
        public static Long ValueOf(long value) => new Long(value);
        public override long LongValue() => value;
        public override double DoubleValue() => value;
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is Long l && l.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Double : Number
    {
        readonly double value;
        public Double(double value) { this.value = value; }
        public static Double ValueOf(double value) => new Double(value);
        public override double DoubleValue() => value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Double d && d.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Float : Number
    {
        readonly float value;
        public Float(float value) { this.value = value; }
        public override double DoubleValue() => value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Float d && d.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Boolean : Object
    {
        readonly bool value;
        public Boolean(bool value) { this.value = value; }
        public static Boolean ValueOf(bool value) => new Boolean(value);
        public bool BooleanValue() => value;
        public override string ToString() => value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action?.Invoke();
    }

    public class Throwable : global::System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, global::System.Exception inner) : base(message, inner) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
        public virtual string LocalizedMessage => Message;
        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, global::System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static long NanoTime() => global::System.Diagnostics.Stopwatch.GetTimestamp() * (1000000000L / global::System.Diagnostics.Stopwatch.Frequency);
        public static string GetProperty(string key) => null;
    }

    public class Thread : Object
    {
        public static void Sleep(long millis) => global::System.Threading.Thread.Sleep((int)millis);
    }
}

namespace Java.Lang.Annotation
{
    /// <summary>Placeholder: the namespace is imported by the app, no type from it is used.</summary>
    public interface IAnnotation { }
}
