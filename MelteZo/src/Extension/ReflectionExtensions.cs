/*
 * Reads and writes properties by name through reflection, including non-public ones and those
 * declared on base types. Both accessors resolve the property with the private lookup and throw
 * ArgumentOutOfRangeException when nothing is found.
 */
using System.Reflection;

namespace MelteZo.Extension
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// Walks from type up the base chain and stops at the first match. A null type, or no match
        /// on any level, returns null.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            PropertyInfo propInfo = null;
            do
            {
                // GetProperty already returns inherited public and protected properties, but not
                // private ones declared on a base class. The climb up BaseType is what reaches
                // those.
                propInfo = type?.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type?.BaseType;
            }
            while (propInfo == null && type != null);

            return propInfo;
        }

        /// <summary>
        /// The property of that name on the object's type or a base type, public or not; null when
        /// there is none.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(this object obj, string propertyName) =>
            GetPropertyInfo(obj.GetType(), propertyName);

        /// <summary>
        /// A null obj throws ArgumentNullException, and a null propertyName makes GetProperty throw
        /// ArgumentNullException too.
        /// </summary>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));

            Type objType = obj.GetType();
            PropertyInfo propInfo = GetPropertyInfo(objType, propertyName);
            // Properties of value types come back boxed as object.
            return propInfo == null ? throw new ArgumentOutOfRangeException(nameof(propertyName), $"Couldn't find property {propertyName} in type {objType.FullName}") : propInfo.GetValue(obj, null);
        }

        public static void SetPropertyValue(this object obj, string propertyName, object val)
        {
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));

            Type objType = obj.GetType();
            PropertyInfo propInfo = GetPropertyInfo(objType, propertyName);
            if (propInfo == null)
            {
                throw new ArgumentOutOfRangeException(nameof(propertyName), $"Couldn't find property {propertyName} in type {objType.FullName}");
            }

            // SetValue throws ArgumentException when the property has no setter or when val cannot
            // be assigned to the property's type.
            propInfo.SetValue(obj, val, null);
        }
    }
}
