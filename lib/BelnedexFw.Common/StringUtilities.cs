using System;
using System.Globalization;
using System.Reflection;

namespace BelnedexFw.Common
{
    /// <summary>
    /// Message and display-text helpers.
    /// </summary>
    public static class StringUtilities
    {
        /// <summary>
        /// The message filled with its arguments ({0}, {1} ...); with no argument the message is
        /// returned as it is, braces included.
        /// </summary>
        public static string GetMessage(string message, params object[] args)
        {
            if (message == null || args == null || args.Length == 0)
            {
                return message;
            }
            return string.Format(CultureInfo.CurrentCulture, message, args);
        }

        /// <summary>
        /// The display name of an enum value: the Name of its [Display] attribute, else the
        /// member name. The attribute is known by its class name, DisplayAttribute, and its Name
        /// property, so that the program's own attribute and DataAnnotations' are both read.
        /// </summary>
        public static string DisplayName(Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            if (field == null)
            {
                return name;
            }

            foreach (object attribute in field.GetCustomAttributes(false))
            {
                Type type = attribute.GetType();
                if (type.Name == "DisplayAttribute" && type.GetProperty("Name")?.GetValue(attribute) is string displayName)
                {
                    return displayName;
                }
            }
            return name;
        }

        /// <summary>
        /// Substring that does not throw: the part of value from startIndex, at most length
        /// characters; "" when startIndex is past the end.
        /// </summary>
        public static string Substring(string value, int startIndex, int length)
        {
            if (value == null)
            {
                return null;
            }
            if (startIndex >= value.Length)
            {
                return string.Empty;
            }
            return value.Substring(startIndex, Math.Min(length, value.Length - startIndex));
        }
    }
}
