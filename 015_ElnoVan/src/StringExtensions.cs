namespace ElnoVan
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;

    public static class StringExtensions
    {
        /// <summary>
        /// Trims white space and null characters from both ends; null stays null.
        /// </summary>
        public static string TrimNullWhite(this string text)
        {
            if (text == null)
                return null;
            int start = 0;
            int end = text.Length;
            while (start < end && (text[start] == '\0' || char.IsWhiteSpace(text[start])))
                start++;
            while (end > start && (text[end - 1] == '\0' || char.IsWhiteSpace(text[end - 1])))
                end--;
            return text.Substring(start, end - start);
        }

        /// <summary>
        /// Control characters (as a device's fixed-width texts carry) become blanks.
        /// </summary>
        public static string ReplaceBadCharacters(this string text)
        {
            if (text == null)
                return null;
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char c in text)
                builder.Append(char.IsControl(c) ? ' ' : c);
            return builder.ToString();
        }

        /// <summary>
        /// Characters that XML cannot hold become blanks; valid surrogate pairs stay.
        /// </summary>
        public static string BlankOutInvalidXmlChars(this string text)
        {
            if (text == null)
                return null;
            StringBuilder builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (XmlConvert.IsXmlChar(c))
                    builder.Append(c);
                else if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], c))
                {
                    builder.Append(c).Append(text[i + 1]);
                    i++;
                }
                else
                    builder.Append(' ');
            }
            return builder.ToString();
        }

        /// <summary>
        /// The index of the first character that is none of anyOf, or -1.
        /// </summary>
        public static int IndexNotOfAny(this string text, params char[] anyOf)
        {
            return IndexNotOfAny(text, anyOf, StringComparison.Ordinal);
        }

        public static int IndexNotOfAny(this string text, char[] anyOf, StringComparison comparisonType)
        {
            for (int i = 0; i < text.Length; i++)
            {
                string c = text.Substring(i, 1);
                bool found = false;
                foreach (char allowed in anyOf)
                {
                    if (string.Equals(c, allowed.ToString(), comparisonType))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The bytes as two-digit hex separated by blanks, e.g. "01 A2"; at most maxBytes of them.
        /// </summary>
        public static string ToByteString(this IEnumerable<byte> bytes, int maxBytes = int.MaxValue)
        {
            StringBuilder builder = new StringBuilder();
            int count = 0;
            foreach (byte b in bytes)
            {
                if (count == maxBytes)
                    break;
                if (count > 0)
                    builder.Append(' ');
                builder.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                count++;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Matches text against a composite format such as "Port {0} P{1}". On a match, sections
        /// holds the format's literal parts and values the text standing in each placeholder.
        /// </summary>
        public static bool TryParseFormattedString(this string text, string format, out IList<string> sections, out IList<string> values)
        {
            sections = new List<string>();
            values = new List<string>();
            if (text == null || format == null)
                return false;

            StringBuilder pattern = new StringBuilder("^");
            int last = 0;
            foreach (Match placeholder in Regex.Matches(format, @"\{\d+(,-?\d+)?(:[^}]*)?\}"))
            {
                string literal = format.Substring(last, placeholder.Index - last);
                sections.Add(literal);
                pattern.Append(Regex.Escape(literal)).Append("(.*?)");
                last = placeholder.Index + placeholder.Length;
            }
            string tail = format.Substring(last);
            sections.Add(tail);
            pattern.Append(Regex.Escape(tail)).Append('$');

            Match match = Regex.Match(text, pattern.ToString(), RegexOptions.Singleline);
            if (!match.Success)
            {
                sections.Clear();
                return false;
            }
            for (int i = 1; i < match.Groups.Count; i++)
                values.Add(match.Groups[i].Value);
            return true;
        }

        /// <summary>
        /// Removes the given characters from the end of the builder; the same builder is returned.
        /// </summary>
        public static StringBuilder TrimEnd(this StringBuilder builder, params char[] trimChars)
        {
            int length = builder.Length;
            while (length > 0 && Array.IndexOf(trimChars, builder[length - 1]) >= 0)
                length--;
            builder.Length = length;
            return builder;
        }
    }
}
