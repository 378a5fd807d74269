using System;
using System.Text;

namespace BRIROTO.BasicObjects
{
    /// <summary>
    /// String-like helpers on StringBuilder.
    /// </summary>
    internal static class StringBuilderExtensions
    {
        /// <summary>
        /// Removes all trailing occurrences of the given characters, as String.TrimEnd does.
        /// </summary>
        public static StringBuilder TrimEnd(this StringBuilder sb, params char[] trimChars)
        {
            int length = sb.Length;
            while (length > 0 && Array.IndexOf(trimChars, sb[length - 1]) >= 0)
                length--;
            sb.Length = length;
            return sb;
        }
    }
}
