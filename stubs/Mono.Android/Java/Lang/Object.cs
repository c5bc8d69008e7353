// Stands in for the Android host's Java.Lang.Object, the base of the Java-side objects.
namespace Java.Lang
{
    public class Object
    {
        public Object()
        {
        }
    }
}
