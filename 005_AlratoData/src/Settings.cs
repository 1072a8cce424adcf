using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Alrato.Data
{
    /// <summary>
    /// Display names ("aliases") of enum values and properties, used wherever values and fields are
    /// shown to the user.
    /// </summary>
    public static class Settings
    {
        static readonly Dictionary<Enum, string> enumAliases = new Dictionary<Enum, string>();

        public static void SetEnumAlias(Enum value, string alias)
        {
            lock (enumAliases)
                enumAliases[value] = alias;
        }

        /// <summary>
        /// Gives the value's name when no alias is set for it.
        /// </summary>
        public static string GetEnumAlias(Enum value)
        {
            string alias;
            lock (enumAliases)
                if (enumAliases.TryGetValue(value, out alias))
                    return alias;
            return value.ToString();
        }

        /// <summary>
        /// Gives the DisplayName of the property, or its name when it has none or does not exist.
        /// </summary>
        public static string GetPropertyAlias(Type type, string propertyName)
        {
            PropertyInfo pi = type == null || string.IsNullOrEmpty(propertyName) ? null : type.GetProperty(propertyName);
            if (pi != null)
                foreach (DisplayNameAttribute a in pi.GetCustomAttributes(typeof(DisplayNameAttribute), true))
                    return a.DisplayName;
            return propertyName;
        }
    }
}
