// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
namespace Android.Runtime.JavaSide
{
    // A method or field id, named by its class, name and JNI signature.
    internal sealed class JavaMember
    {
        public JavaMember(string className, string name, string signature)
        {
            ClassName = className;
            Name = name;
            Signature = signature;
        }

        public string ClassName { get; }

        public string Name { get; }

        public string Signature { get; }
    }
}
