/*
 * Static guard helpers. They throw ArgumentNullException for null or empty arguments and
 * ArgumentException for text that does not parse as Int32. A non-throwing variant falls back to a
 * default value instead.
 */
using System;

namespace DalneLia.LandeVan.Validator
{
    public static class ArgumentValidator
    {
        public static string DefaultNullValueMessage => "cannot be null.";
        public static string DefaultNullOrEmptyValueMessage => "cannot be null or empty";

        public static void NotNull(object value, string parameterName, string message = "")
        {
            // A null or empty custom message falls back to the parameter name plus the default
            // text, e.g. "count cannot be null.".
            var msg = string.IsNullOrEmpty(message) ? parameterName + " " + DefaultNullValueMessage : message;

            if (value == null)
            {
                throw new ArgumentNullException(parameterName, msg);
            }
        }

        /// <summary>
        /// Returns the value unchanged so it can be checked and assigned in one expression; an
        /// empty string also throws ArgumentNullException.
        /// </summary>
        public static string NotNullOrEmpty(string value, string parameterName, string message = "")
        {
            var msg = string.IsNullOrEmpty(message) ? parameterName + " " + DefaultNullOrEmptyValueMessage : message;

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(parameterName, msg);
            }

            return value;
        }

        public static int CastToInt32(string value, string message="")
        {
            var msg = string.IsNullOrEmpty(message) ?
                $"{ArgumentValidatorMessage.DefaultCastingFailedMessage} [{value}] to Int32." : message;

            var ret = 0;
            // TryParse rejects text outside the Int32 range, so "2147483648" throws here, as does
            // null.
            if (int.TryParse(value, out ret) == false)
            {
                throw new ArgumentException(msg);
            }

            return ret;
        }

        public static int CastToInt32WithDefault(string value, int defaultInt)
        {
            var ret = 0;
            if (int.TryParse(value, out ret) == false)
            {
                // Any parse failure, including null input, yields the default; e.g. ("abc", 7)
                // returns 7 while (" 12 ", 7) returns 12.
                ret = defaultInt;
            }

            return ret;
        }
    }
}
