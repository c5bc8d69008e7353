// Stands in for the Java side (the JVM and the Java libraries) behind the Xamarin.Android bindings.
namespace Android.Runtime.JavaSide
{
    // com.valsalin.valsalincore.application.SessionState: a session's number, bookmark, surface and UI listener.
    internal static class SessionStateCode
    {
        public static bool TryInvoke(JavaInstance self, string name, object[] args, out object result)
        {
            result = null;
            switch (name)
            {
                case "<init>" when args.Length == 2:
                    self.Fields["instance"] = args[0];
                    self.Fields["bookmark"] = args[1];
                    return true;
                case "connect":
                    new RdpSession(self).Connect();
                    return true;
                case "describeContents":
                    result = 0;
                    return true;
                case "writeToParcel":
                    JavaParcelCodec.Write(self, (Android.OS.Parcel)((JavaInstance)args[0]).Peer);
                    return true;
            }
            return false;
        }
    }
}
