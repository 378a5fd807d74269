using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using log4net;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Holds all the language specific text strings, and finds the correct one.
    /// </summary>
    internal class TextStrings
    {
        #region Constructor, fields and properties

        /// <summary>
        /// Strings "sorted" (it is a container for organizing) by ID text and then LCID.
        /// </summary>
        private Dictionary<string, SortedList<int, string>> m_Strings = new Dictionary<string, SortedList<int, string>>();

        /// <summary>
        /// Creates the object.
        /// </summary>
        /// <param name="outerNode">Node potentially containing strings.</param>
        public TextStrings(XmlNode outerNode)
        {
            // Strings is optional; without it the object holds no IDs and every GetText call
            // returns false.
            XmlNode stringsNode = DsiXmlLimiting.GetChildNode(outerNode, "Strings");
            if (stringsNode != null)
            {
                foreach (XmlNode stringNode in stringsNode.ChildNodes)
                {
                    if (stringNode.Name != "String")
                    {
                        if (logger.IsWarnEnabled) logger.Warn("Non-String in Strings XmlNode");
                        continue;
                    }

                    // Node attributes are indexed here without a null check, so a String child
                    // that is not an element would throw.
                    var idAttribute = stringNode.Attributes["ID"];
                    if (idAttribute == null)
                    {
                        if (logger.IsWarnEnabled) logger.Warn("No ID for String set");
                        continue;
                    }

                    var id = idAttribute.Value;

                    // Read in whole group of strings
                    m_Strings[id] = GetLanguageStrings(stringNode);
                }
            }
        }

        /// <summary>
        /// Read in XmlNode with language levels in it.
        /// </summary>
        /// <param name="stringSet">XmlNode with language strings</param>
        /// <returns>Container holding read info</returns>
        private SortedList<int, string> GetLanguageStrings(XmlNode stringSet)
        {
            var set = new SortedList<int, string>();
            foreach (XmlNode innerNode in stringSet.ChildNodes)
            {
                if (innerNode is XmlComment) continue; // ignore comments

                if (innerNode.Name != "Text")
                {
                    if (logger.IsWarnEnabled) logger.Warn("Non-Text in string set");
                    continue;
                }

                int lcid;
                // A Text node without an LCID attribute throws a null reference before the parse
                // is tried.
                if (!Math2.TryParseInteger(innerNode.Attributes["LCID"].Value, out lcid))
                    throw new Exception("LCID is not a number");

                // A repeated LCID within one set keeps the last text read.
                set[lcid] = innerNode.InnerText;
            }
            return set;
        }

        private static ILog logger = LogManager.GetLogger(typeof(TextStrings));

        #endregion

        #region Interface (methods)

        /// <summary>
        /// Gets the string corresponding to the current UI culture.
        /// </summary>
        /// <param name="idText">ID of string to find.</param>
        /// <param name="text">String corresponding to language.</param>
        /// <returns>True iff strings was found.</returns>
        /// <remarks>If string for language is not found, string for culture "neutral" with
        ///    same language is returned, and if not found, for language English.</remarks>
        public bool GetText(string idText, out string text)
        {
            // Uses the UI culture, not the formatting culture, so number and date settings do not
            // affect the language chosen.
            var lcid = CultureInfo.CurrentUICulture.LCID;
            return GetText(idText, lcid, out text);
        }

        /// <summary>
        /// Gets the string corresponding to the provided culture ID.
        /// </summary>
        /// <param name="idText">ID of string to find.</param>
        /// <param name="lcid">Culture to get string for.</param>
        /// <param name="text">String corresponding to language.</param>
        /// <returns>True iff strings was found.</returns>
        /// <remarks>If string for language is not found, string for culture "neutral" with
        ///    same language is returned, and if not found, for language English.</remarks>
        public bool GetText(string idText, int lcid, out string text)
        {
            // Set first so the out value is defined when the ID is unknown and the method returns
            // early.
            text = string.Empty;

            SortedList<int, string> set;
            if (!m_Strings.TryGetValue(idText, out set)) return false;

            // Try to find language level of exact culture to use
            if (!set.TryGetValue(lcid, out text))
            {
                // try "Neutral culture"
                if (!set.TryGetValue(CultureHelper.GetNeutralLcid(lcid), out text))
                {
                    // try English
                    if (!set.TryGetValue(0x09, out text))
                    {
                        // give any string if available (so at least something reasonable is
                        // displayed, not just the ID)
                        text = set.Values.FirstOrDefault();
                    }
                }
            }

            // A text found at any step that is empty still counts as not found; no later fallback
            // is tried for it.
            return !string.IsNullOrEmpty(text); // treat empty as not present
        }

        #endregion Interface (methods)
    }
}
