/*
 * Typed wrapper over the System.Enum static methods for an enum type T, so callers get T and T[]
 * back without casts.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public static class Enum<T> where T : struct
                                    , IComparable
                                    , IFormattable
                                    , IConvertible
    {
        static Enum()
        {
            // The check runs once per closed T; a non-enum struct T fails on first use with a
            // TypeInitializationException wrapping this ArgumentException.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Type T must be an enum.", "T");
            }
        }

        public static T Parse(string value)
        {
            return Enum<T>.Parse(value, false);
        }

        public static T Parse(string value, bool ignoreCase)
        {
            try
            {
                // A null value raises ArgumentNullException, which derives from ArgumentException,
                // so it is caught and rewrapped too.
                return (T)Enum.Parse(typeof(T), value, ignoreCase);
            }
            catch (ArgumentException ex)
            {
                // The original exception is kept as InnerException, and the new message names both
                // the input and the enum type.
                throw new ArgumentException("Could not parse '" + value + "' into a " +
                    typeof(T).FullName + " enum constant.", ex);
            }
        }

        public static string Format(T value, string format)
        {
            return Enum.Format(typeof(T), value, format);
        }

        public static T[] GetValues()
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        public static string GetName(T value)
        {
            return Enum.GetName(typeof(T), value);
        }

        public static string[] GetNames()
        {
            return Enum.GetNames(typeof(T));
        }

        public static Type GetUnderlyingType()
        {
            return Enum.GetUnderlyingType(typeof(T));
        }

        public static bool IsDefined(object value)
        {
            return Enum.IsDefined(typeof(T), value);
        }
    }
}
