/*
 * Reads a public property named "Instance" by reflection and returns it as T, or null otherwise.
 */
using System.Reflection;
using Java.Lang;

namespace Daldevel.Utils.Android
{
	public static class ObjectTypeUtils
	{
		public static T Cast<T>(this Object obj) where T : class
		{
			PropertyInfo val = obj.GetType().GetProperty("Instance");
			if (val != null)
			{
				return val.GetValue(obj, null) as T;
			}

			return default(T);
		}
	}
}
