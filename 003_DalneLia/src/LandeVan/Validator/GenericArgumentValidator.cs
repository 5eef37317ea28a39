using System;

namespace DalneLia.LandeVan.Validator
{
    public static class GenericArgumentValidator<T> where T : struct
    {
        /// <summary>
        /// Casts a string to specified enu value.
        /// </summary>
        /// <exception  cref="ArgumentException">Thrown when value cannot be cast.</exception>
        public static T CastToEnum(string value, string message = "", bool ignoreCase = true)
        {
            var msg = string.IsNullOrEmpty(message) ?
                                $"{ArgumentValidatorMessage.DefaultCastingFailedMessage} [{value}] to [{typeof(T)}]." : message;

            T parsedResult;
            if (Enum.TryParse(value, ignoreCase, out parsedResult) == false) // Cannot be cast from string to designated type.
            {
                throw new ArgumentException(msg);
            }

            int eTypeInt;
            if (int.TryParse(value, out eTypeInt) && !Enum.IsDefined(typeof(T), eTypeInt)) // Parse int missed
            {
                throw new ArgumentException(msg);
            }

            // Pass, cast success.
            return parsedResult;
        }

        public static T CastToEnumWithDefault(string value, T defaultEnum, bool ignoreCase = true)
        {
            T parsedResult;
            if (Enum.TryParse(value, ignoreCase, out parsedResult) == false) // Cannot be cast from string to designated type.
            {
                return defaultEnum;
            }

            int eTypeInt;
            if (int.TryParse(value, out eTypeInt) && !Enum.IsDefined(typeof(T), eTypeInt)) // Parse int missed
            {
                return defaultEnum;
            }

            // Pass, cast success.
            return parsedResult;
        }

        public static T CastNameToEnumWithDefault(string value, T defaultEnum, bool ignoreCase = true)
        {
            T parsedResult;
            if (Enum.TryParse(value, ignoreCase, out parsedResult) == false ||
                IsInteger(value)) // Cast failed or name is integer
            {
                parsedResult = defaultEnum;
            }

            // Pass, cast success.
            return parsedResult;
        }

        private static bool IsInteger(string value)
        {
            int eTypeInt;
            return int.TryParse(value, out eTypeInt);
        }
    }
}
