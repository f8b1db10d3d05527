using System;
using System.ComponentModel.DataAnnotations;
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
        /// member name.
        /// </summary>
        public static string DisplayName(Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            if (field == null)
            {
                return name;
            }

            var display = (DisplayAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayAttribute));
            if (display != null && display.GetName() != null)
            {
                return display.GetName();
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
