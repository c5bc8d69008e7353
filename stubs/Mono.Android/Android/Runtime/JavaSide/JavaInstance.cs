// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System;
using System.Collections.Generic;

namespace Android.Runtime.JavaSide
{
    // A Java object: its class, its fields, and the C# peer that wraps it.
    internal sealed class JavaInstance
    {
        public JavaInstance(string className)
        {
            ClassName = className;
        }

        public IntPtr Handle { get; set; }

        public string ClassName { get; }

        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();

        public object Value { get; set; }

        public Java.Lang.Object Peer { get; set; }

        public T Get<T>(string field, T fallback)
        {
            return Fields.TryGetValue(field, out object v) && v is T t ? t : fallback;
        }
    }
}
