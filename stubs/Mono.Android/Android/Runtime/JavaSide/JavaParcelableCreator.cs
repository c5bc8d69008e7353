// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
using Android.OS;

namespace Android.Runtime.JavaSide
{
    // The CREATOR of a Parcelable Java class: builds a new instance through its (Parcel) constructor.
    internal sealed class JavaParcelableCreator : Java.Lang.Object, IParcelableCreator
    {
        readonly string className;

        public JavaParcelableCreator(string className)
        {
            this.className = className;
        }

        public Java.Lang.Object CreateFromParcel(Parcel source)
        {
            JavaInstance created = JavaVM.New(className);
            JavaVM.Invoke(created, "<init>", "(Landroid/os/Parcel;)V", new object[] { JavaVM.Of(source) });
            return (Java.Lang.Object)JavaVM.PeerOf(created, typeof(Java.Lang.Object));
        }
    }
}
