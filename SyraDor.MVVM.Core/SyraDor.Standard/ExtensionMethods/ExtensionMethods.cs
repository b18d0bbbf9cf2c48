/*
 * Gives display text for any value. A string is returned as is, an enum member gives its
 * Description attribute when it has one, anything else gives ToString, and null gives an empty
 * string.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace SyraDor.Standard.ExtensionMethods
{
    public static class ExtensionMethods
    {
        public static string GetDescription(this object value)
        {
            if (value is string text)
                return text;

            if (value is Enum)
            {
                var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
                if (attribute != null)
                    return attribute.Description;
            }

            return value?.ToString() ?? string.Empty;
        }
    }
}
