/*
 * Wraps any managed value in a Java object so it can go where Java.Lang.Object is required, and
 * GetWrappedObject takes it back out.
 */
using Java.Lang;

namespace Daldevel.Utils.Android
{
    public class JavaObjectWrapper<T> : Object
    {
        private T m_obj;

        public JavaObjectWrapper()
        {
        }

        public T obj
        {
            get
            {
                return m_obj;
            }

            set
            {
                m_obj = value;
            }
        }

        public override string ToString()
        {
            return obj.ToString();
        }

        /// <summary>
        /// Returns default(T) when javaObject is null or is not a wrapper for this same T.
        /// </summary>
        public static T GetWrappedObject(Object javaObject)
        {
            JavaObjectWrapper<T> javaWrapper = javaObject as JavaObjectWrapper<T>;
            if (javaWrapper == null)
            {
                return default(T);
            }

            return javaWrapper.obj;
        }
    }

}
