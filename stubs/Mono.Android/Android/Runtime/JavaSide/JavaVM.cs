// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime.JavaSide
{
    // The in-process JVM: a handle table, classes and member ids, argument decoding from JNI signatures,
    // dispatch to the Java library code (JavaLibrary), to C# implementors of Java interfaces, and to
    // getter/setter pairs that keep what was set.
    internal static unsafe class JavaVM
    {
        static readonly object sync = new object();
        static readonly Dictionary<IntPtr, JavaInstance> handles = new Dictionary<IntPtr, JavaInstance>();
        static readonly Dictionary<string, JavaInstance> classes = new Dictionary<string, JavaInstance>();
        static readonly List<JavaMember> members = new List<JavaMember>();
        static Dictionary<string, Type> boundTypes;
        static long next = 0x1000;

        public static JavaInstance New(string className)
        {
            var instance = new JavaInstance(className);
            lock (sync)
            {
                instance.Handle = new IntPtr(next += 8);
                handles[instance.Handle] = instance;
            }
            return instance;
        }

        public static IntPtr Allocate(string className) => New(className).Handle;

        public static JavaInstance Get(IntPtr handle)
        {
            lock (sync)
            {
                return handle != IntPtr.Zero && handles.TryGetValue(handle, out JavaInstance i) ? i : null;
            }
        }

        public static JavaInstance FindClass(string name)
        {
            lock (sync)
            {
                if (!classes.TryGetValue(name, out JavaInstance k))
                {
                    k = New("java/lang/Class");
                    k.Value = name;
                    classes[name] = k;
                }
                return k;
            }
        }

        public static string ClassName(IntPtr jclass) => (string)Get(jclass).Value;

        public static IntPtr MemberId(IntPtr jclass, string name, string signature)
        {
            lock (sync)
            {
                members.Add(new JavaMember(ClassName(jclass), name, signature));
                return new IntPtr(members.Count);
            }
        }

        public static JavaMember Member(IntPtr id)
        {
            lock (sync)
            {
                return members[(int)id - 1];
            }
        }

        public static object FromHandle(IntPtr handle)
        {
            JavaInstance i = Get(handle);
            return i != null && i.ClassName == "java/lang/String" ? i.Value : i;
        }

        public static IntPtr ToHandle(object value)
        {
            switch (value)
            {
                case null:
                    return IntPtr.Zero;
                case string s:
                    JavaInstance str = New("java/lang/String");
                    str.Value = s;
                    return str.Handle;
                case JavaInstance i:
                    return i.Handle;
                case Java.Lang.Object o:
                    return o.Handle;
                default:
                    throw new ArgumentException("not a Java reference: " + value);
            }
        }

        public static JavaInstance Of(Java.Lang.Object o) => o == null ? null : Get(o.Handle);

        public static List<char> ParameterKinds(string signature)
        {
            var kinds = new List<char>();
            for (int p = 1; signature[p] != ')'; p++)
            {
                char c = signature[p];
                while (c == '[')
                {
                    c = signature[++p];
                }
                if (c == 'L')
                {
                    p = signature.IndexOf(';', p);
                }
                kinds.Add(signature[p] == ';' ? 'L' : c);
            }
            return kinds;
        }

        static object[] Decode(string signature, JValue* args)
        {
            List<char> kinds = ParameterKinds(signature);
            var values = new object[kinds.Count];
            for (int n = 0; n < kinds.Count; n++)
            {
                JValue v = args[n];
                switch (kinds[n])
                {
                    case 'Z': values[n] = v.z != 0; break;
                    case 'I': case 'S': case 'B': case 'C': values[n] = v.i; break;
                    case 'J': values[n] = v.j; break;
                    case 'F': values[n] = v.f; break;
                    case 'D': values[n] = v.d; break;
                    default: values[n] = FromHandle(v.l); break;
                }
            }
            return values;
        }

        public static object Call(IntPtr self, IntPtr methodId, JValue* args)
        {
            JavaMember m = Member(methodId);
            return Invoke(Get(self), m.Name, m.Signature, args == null ? new object[0] : Decode(m.Signature, args));
        }

        public static void Construct(IntPtr self, string signature, JValue* args)
        {
            Invoke(Get(self), "<init>", signature, args == null ? new object[0] : Decode(signature, args));
        }

        public static IntPtr GetField(IntPtr self, IntPtr fieldId)
        {
            JavaInstance target = Get(self);
            string name = Member(fieldId).Name;
            if (name == "CREATOR" && !target.Fields.ContainsKey(name))
            {
                target.Fields[name] = Of(new JavaParcelableCreator((string)target.Value));
            }
            return ToHandle(target.Fields.TryGetValue(name, out object v) ? v : null);
        }

        public static void SetField(IntPtr self, IntPtr fieldId, IntPtr value)
        {
            Get(self).Fields[Member(fieldId).Name] = FromHandle(value);
        }

        // A Java call: the library's own code first, then a C# implementor, then getter/setter storage.
        public static object Invoke(JavaInstance self, string name, string signature, object[] args)
        {
            if (JavaLibrary.TryInvoke(self, name, signature, args, out object result))
            {
                return result;
            }
            if (self.Peer != null && IsImplementedInCSharp(self.Peer.GetType()) && TryCallPeer(self.Peer, name, signature, args, out result))
            {
                return result;
            }
            if (name == "<init>")
            {
                if (signature == "(Landroid/os/Parcel;)V")
                {
                    JavaParcelCodec.Read(self, (Android.OS.Parcel)((JavaInstance)args[0]).Peer);
                }
                return null;
            }
            string returns = signature.Substring(signature.IndexOf(')') + 1);
            string property = name.StartsWith("get") ? name.Substring(3) : name.StartsWith("is") ? name.Substring(2) : null;
            if (property != null && args.Length == 0 && returns != "V")
            {
                string key = char.ToLowerInvariant(property[0]) + property.Substring(1);
                if (!self.Fields.TryGetValue(key, out object value))
                {
                    value = DefaultOf(returns);
                    if (value != null)
                    {
                        self.Fields[key] = value;
                    }
                }
                return value;
            }
            if (name.StartsWith("set") && args.Length == 1 && returns == "V")
            {
                self.Fields[char.ToLowerInvariant(name[3]) + name.Substring(4)] = args[0];
                return null;
            }
            throw new NotSupportedException("Java method not available: " + self.ClassName + "." + name + signature);
        }

        static object DefaultOf(string type)
        {
            switch (type[0])
            {
                case 'Z': return false;
                case 'I': return 0;
                case 'J': return 0L;
                case 'F': return 0f;
                case 'D': return 0d;
            }
            string cls = type.Substring(1, type.Length - 2);
            if (JavaLibrary.IsLibraryClass(cls))
            {
                JavaInstance created = New(cls);
                Invoke(created, "<init>", "()V", new object[0]);
                return created;
            }
            return null;
        }

        static bool IsImplementedInCSharp(Type type)
        {
            var reg = type.GetCustomAttribute<RegisterAttribute>(false);
            return reg != null && !reg.DoNotGenerateAcw && reg.Name.StartsWith("mono/");
        }

        static bool TryCallPeer(object peer, string name, string signature, object[] args, out object result)
        {
            foreach (Type itf in peer.GetType().GetInterfaces())
            {
                foreach (MethodInfo m in itf.GetMethods())
                {
                    var reg = m.GetCustomAttribute<RegisterAttribute>(false);
                    if (reg == null || reg.Name != name || reg.Signature != signature)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    var converted = new object[ps.Length];
                    for (int n = 0; n < ps.Length; n++)
                    {
                        converted[n] = args[n] is JavaInstance ji ? PeerOf(ji, ps[n].ParameterType) : args[n];
                    }
                    result = m.Invoke(peer, converted);
                    result = result is Java.Lang.Object o ? Of(o) : result;
                    return true;
                }
            }
            result = null;
            return false;
        }

        // The C# object for a Java object: its peer, else a new wrapper of the bound type (or interface invoker).
        public static object PeerOf(JavaInstance instance, Type type)
        {
            if (instance == null)
            {
                return null;
            }
            if (instance.Peer != null && type.IsInstanceOfType(instance.Peer))
            {
                return instance.Peer;
            }
            Type wrapper = type;
            if (type.IsInterface)
            {
                string connector = type.GetCustomAttribute<RegisterAttribute>(false).Connector;
                wrapper = type.Assembly.GetType(connector.Replace('/', '+'), true);
            }
            else if (BoundType(instance.ClassName) is Type bound && type.IsAssignableFrom(bound))
            {
                wrapper = bound;
            }
            return Activator.CreateInstance(wrapper, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { instance.Handle, JniHandleOwnership.DoNotTransfer }, null);
        }

        static Type BoundType(string className)
        {
            lock (sync)
            {
                if (boundTypes == null)
                {
                    boundTypes = new Dictionary<string, Type>();
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try
                        {
                            types = a.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = e.Types.Where(t => t != null).ToArray();
                        }
                        foreach (Type t in types.Where(t => t.IsClass))
                        {
                            var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                            if (reg != null && reg.DoNotGenerateAcw)
                            {
                                boundTypes[reg.Name] = t;
                            }
                        }
                    }
                }
                return boundTypes.TryGetValue(className, out Type found) ? found : null;
            }
        }

        public static string JniName(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                var reg = t.GetCustomAttribute<RegisterAttribute>(false);
                if (reg != null)
                {
                    return reg.Name;
                }
            }
            return "java/lang/Object";
        }
    }
}
