/*
 * Reflection helpers that read assembly metadata, find properties and fields by name, and read or
 * write their values on any object. GetPropertyValue and HasProperty share the lookup in
 * GetPropertyPropertyInfo, and the XmlIgnore filter relies on GetAttribute. SetPropertyValue does
 * its own lookup and converts non-empty strings to the property's type before assigning. A missing
 * member is reported either as null/false or as an exception, depending on an allowNull flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Daldevel.Utils
{
    public static class ReflectionUtils
    {
        public static string AssemblyCompany
        {
            get
            {
                var customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

                if (customAttributes.Length == 0)
                {
                    return String.Empty;
                }

                var attr = (AssemblyCompanyAttribute)customAttributes[0];

                return attr.Company;
            }
        }

        public static string AssemblyCopyright
        {
            get
            {
                var customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

                if (customAttributes.Length == 0)
                {
                    return String.Empty;
                }

                var attr = (AssemblyCopyrightAttribute)customAttributes[0];

                return attr.Copyright;
            }
        }

        public static string AssemblyDescription
        {
            get
            {
                var customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);

                if (customAttributes.Length == 0)
                {
                    return String.Empty;
                }

                var attr = (AssemblyDescriptionAttribute)customAttributes[0];

                return attr.Description;
            }
        }

        public static string AssemblyExecutable
        {
            get
            {
                // Unlike the attribute getters, this and AssemblyFilePath use the entry assembly,
                // the executable that started the process.
                var entryAssembly = Assembly.GetEntryAssembly();

                return entryAssembly.Location;
            }
        }

        public static string AssemblyFilePath
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();

                // Returns the containing folder; for example, C:\app for C:\app\Tool.exe.
                return Path.GetDirectoryName(entryAssembly.Location);
            }
        }

        public static string AssemblyProduct
        {
            get
            {
                var customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);

                if (customAttributes.Length == 0)
                {
                    return String.Empty;
                }

                var attr = (AssemblyProductAttribute)customAttributes[0];

                return attr.Product;
            }
        }

        public static Version AssemblyVersion => Assembly.GetExecutingAssembly().GetName().Version;

        public static string ExtractDelegateMethodName(this MulticastDelegate delegateMethod)
        {
            if (delegateMethod == null)
            {
                return null;
            }

            // The method name is kept unless it contains "__". In that case it is replaced by the
            // result of StringUtils.GetStringBetween with the "__" and "DisplayClass" markers.
            var name = delegateMethod.Method.Name;

            if (name.Contains("__"))
            {
                name = StringUtils.GetStringBetween(name, 0, "__", "DisplayClass");
            }

            // If that result is null or empty, the declaring type's assembly-qualified name is
            // tried with the same markers. If that name has no "__", the empty or null name is
            // returned.
            if (String.IsNullOrEmpty(name))
            {
                var name2 = delegateMethod.Method.DeclaringType.AssemblyQualifiedName;

                if (name2.Contains("__"))
                {
                    return StringUtils.GetStringBetween(name2, 0, "__", "DisplayClass");
                }
            }

            return name;
        }

        public static List<T> GetAttribute<T>(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                return null;
            }

            // Inherited attributes count too. No match gives null rather than an empty list, so
            // callers must check for null.
            var attributeArray = propertyInfo.GetCustomAttributes(typeof(T), true);

            if (attributeArray.Length == 0)
            {
                return null;
            }

            return attributeArray.Cast<T>().ToList();
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame. Frame 0 is then this method and
        /// frame 1 is its caller, whose name is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            var frame = new StackTrace().GetFrame(1);
            var method = frame.GetMethod();

            return method.Name;
        }

        public static string[] GetProperties<T>()
        {
            // Type.GetProperties() without flags lists public instance and static properties,
            // including inherited ones.
            return typeof(T).GetProperties().Select(n => n.Name).ToArray();
        }

        public static PropertyInfo[] GetPropertyInfos<T>()
        {
            return typeof(T).GetProperties();
        }

        public static PropertyInfo GetPropertyPropertyInfo(object value, string propertyName)
        {
            if (value == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            Type type;

            // A Type argument is searched itself, so passing a Type inspects that type's
            // properties rather than those of System.Type.
            if (value is Type)
            {
                type = value as Type;
            }
            else
            {
                type = value.GetType();
            }

            // Finds public and non-public instance properties only; static properties are not
            // found.
            var propertyInfo = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            return propertyInfo;
        }

        public static object GetPropertyValue(object value, string propertyName)
        {
            // With these defaults a missing property throws, and properties marked XmlIgnore are
            // still read.
            return GetPropertyValue(value, propertyName, false, true);
        }

        public static object GetPropertyValue(object value, string propertyName, bool allowNull, bool allowProtectedData)
        {
            var p = GetPropertyPropertyInfo(value, propertyName);

            if (p == null)
            {
                if (allowNull)
                {
                    return null;
                }

                throw new ArgumentException($"The property {propertyName} does not exists in {value.GetType().Name}.");
            }

            // When protected data is not allowed, a property with XmlIgnoreAttribute, set directly
            // or inherited, reads as null instead of its value.
            if (!allowProtectedData)
            {
                var ignore = GetAttribute<XmlIgnoreAttribute>(p);

                if (ignore != null)
                {
                    if (ignore.Count > 0)
                    {
                        return null;
                    }
                }
            }

            var result = p.GetValue(value, null);

            return result;
        }

        public static bool HasProperty(object value, string propertyName)
        {
            return GetPropertyPropertyInfo(value, propertyName) != null;
        }

        public static object ReadFieldValue(object obj, string fieldName, bool allowNull)
        {
            if (obj == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            var type = obj.GetType();

            // Finds instance fields only. Private fields declared on base classes are not returned
            // by this lookup, so they count as missing.
            var fieldInfo = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (fieldInfo == null)
            {
                if (allowNull)
                {
                    return null;
                }

                throw new ArgumentNullException($"Could not find '{fieldName}' in '{type.Name}'");
            }

            return fieldInfo.GetValue(obj);
        }

        public static object ReadFieldValue(object obj, string fieldName)
        {
            return ReadFieldValue(obj, fieldName, false);
        }

        public static void SetPropertyValue(object obj, string propertyName, object value)
        {
            // The success flag is discarded. With allowNull false a missing property throws, while
            // a null object or empty name does nothing.
            var b = SetPropertyValue(obj, propertyName, value, false);
        }

        public static bool SetPropertyValue(object obj, string propertyName, object value, bool allowNull)
        {
            if (obj == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            var property = obj.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (property == null)
            {
                if (allowNull)
                {
                    return false;
                }

                throw new ArgumentException($"The property {propertyName} does not exists in {obj.GetType().Name}.");
            }

            // Only non-empty strings are converted; other values, including empty strings and
            // null, reach SetValue unchanged. The type checks are exact, so nullable targets such
            // as int? also get the string unchanged.
            if (value is string text && !String.IsNullOrEmpty(text))
            {
                if (property.PropertyType.IsEnum)
                {
                    // Enum.Parse here is case-sensitive and throws for a name it cannot match.
                    value = Enum.Parse(property.PropertyType, text);
                }
                else if (property.PropertyType == typeof(int))
                {
                    // Numbers and dates parse with the current culture. If parsing fails the
                    // original string is kept, and assigning a string to the typed property makes
                    // SetValue throw.
                    if (int.TryParse(text, out int intValue))
                    {
                        value = intValue;
                    }
                }
                else if (property.PropertyType == typeof(double))
                {
                    if (double.TryParse(text, out double doubleValue))
                    {
                        value = doubleValue;
                    }
                }
                else if (property.PropertyType == typeof(Decimal))
                {
                    if (Decimal.TryParse(text, out Decimal decimalValue))
                    {
                        value = decimalValue;
                    }
                }
                else if (property.PropertyType == typeof(DateTime))
                {
                    if (DateTime.TryParse(text, out DateTime datetimeValue))
                    {
                        value = datetimeValue;
                    }
                }
                else if (property.PropertyType == typeof(bool))
                {
                    // Accepts "true" or "false" in any case, then falls back to integers: "0"
                    // gives false and "5" gives true.
                    if (bool.TryParse(text, out var boolValue))
                    {
                        value = boolValue;
                    }
                    else if (int.TryParse(text, out var intValue))
                    {
                        value = intValue != 0;
                    }
                }
            }
            // A property with no setter makes SetValue throw here.
            property.SetValue(obj, value, null);
            return true;
        }
    }
}
