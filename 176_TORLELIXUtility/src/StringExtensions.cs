using System;

namespace TORLELIX.Utility
{
    public static class StringExtensions
    {
        /// <summary>
        /// Ordinal comparison that also accepts a null left side.
        /// </summary>
        public static bool EqualsOrdinal(this string value, string other, bool ignoreCase = false)
        {
            return string.Equals(value, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Joins the words of a text with underscores, e.g. "Safety Output" gives "Safety_Output".
        /// </summary>
        public static string CombineWithUnderline(string value)
        {
            if (value == null)
            {
                return null;
            }
            return string.Join("_", value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
