/*
 * Loads localized texts from a "Strings" XML element and looks them up by a (For, ID) pair and a
 * culture LCID. The constructor reads each "String" child into a table that maps the pair to its
 * texts sorted by LCID, logging and skipping malformed entries. GetText then picks the best text
 * for the requested culture or the current UI culture, falling back in several steps.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class LocalizedStrings
    {
        /// <summary>
        /// Dictionary key with value equality on both strings, so a lookup with a fresh instance
        /// finds the stored entry; null fields are equal to null.
        /// </summary>
        private class ForAndId
        {
            public string For;
            public string Id;

            public override int GetHashCode()
            {
                return IntHashAlgorithm.GetHashCode(For, Id);
            }

            public override bool Equals(object obj)
            {
                var convert = obj as ForAndId;
                if (Object.ReferenceEquals(convert, null))
                {
                    return false;
                }
                return ((For == convert.For) && (Id == convert.Id));
            }
        }

        /// <summary>
        /// Each (For, ID) pair maps to its texts keyed by LCID; a repeated pair replaces the
        /// earlier set.
        /// </summary>
        private Dictionary<ForAndId, SortedList<uint, string>> m_strings = new Dictionary<ForAndId, SortedList<uint, string>>();

        public LocalizedStrings(XmlNode outerNode)
        {
            XmlNode stringsParent = DpiNodeXml.GetChildNode(outerNode, "Strings");
            if (stringsParent == null)
            {
                // Without a Strings element the table stays empty and every lookup returns false.
                return;
            }

            foreach (XmlNode oneSet in stringsParent.ChildNodes)
            {
                ForAndId newEntry;
                XmlAttribute attr;
                if (oneSet.Name != "String")
                {
                    if (DpiNodeXml.logger.IsWarnEnabled)
                    {
                        DpiNodeXml.logger.Warn("Non-String in Strings XmlNode");
                    }
                    continue;
                }

                newEntry = new ForAndId();
                attr = oneSet.Attributes["For"];
                if (attr == null)
                {
                    if (DpiNodeXml.logger.IsWarnEnabled)
                    {
                        DpiNodeXml.logger.Warn("No 'For' in String set");
                    }
                    continue;
                }
                newEntry.For = attr.Value;

                attr = oneSet.Attributes["ID"];
                if (attr == null)
                {
                    if (DpiNodeXml.logger.IsWarnEnabled)
                    {
                        DpiNodeXml.logger.Warn("No ID for String set");
                    }
                    continue;
                }
                newEntry.Id = attr.Value;

                // Entries missing For or ID are skipped; an entry with no usable Text children is
                // still stored, with an empty list.
                m_strings[newEntry] = GetLanguageStrings(oneSet);
            }
        }

        private SortedList<uint, string> GetLanguageStrings(XmlNode stringSet)
        {
            SortedList<uint, string> langData = new SortedList<uint, string>();
            XmlAttribute attr;
            uint tempLcid;

            foreach (XmlNode oneNode in stringSet.ChildNodes)
            {
                // Comments are skipped silently, other non-Text nodes with a warning.
                if (oneNode is XmlComment)
                {
                    continue;
                }

                if (oneNode.Name != "Text")
                {
                    if (DpiNodeXml.logger.IsWarnEnabled)
                    {
                        DpiNodeXml.logger.Warn("Non-Text in string set");
                    }
                    continue;
                }

                attr = oneNode.Attributes["LCID"];
                if (attr == null)
                {
                    if (DpiNodeXml.logger.IsWarnEnabled)
                    {
                        DpiNodeXml.logger.Warn("No LCID for text XmlNode");
                    }
                    continue;
                }

                if (!DpiNodeXml.TryParseUInt(attr.Value, out tempLcid))
                {
                    if (DpiNodeXml.logger.IsWarnEnabled)
                    {
                        DpiNodeXml.logger.Warn("LCID is not a number");
                    }
                    continue;
                }

                // A repeated LCID keeps the last text.
                langData[tempLcid] = oneNode.InnerText;
            }

            return langData;
        }

        public bool GetText(string forText, string idText, out string text)
        {
            // Uses the current UI culture's LCID for the lookup.
            int currentUiLcid = CultureInfo.CurrentUICulture.LCID;
            return GetText(forText, idText, currentUiLcid, out text);
        }

        /// <summary>
        /// Tries the exact LCID, then the neutral LCID from CultureHelper, then 0x09, then the
        /// smallest LCID present, because SortedList orders Values by key. Example: a set holding
        /// only 1036 and 1040 returns the 1036 text when no earlier step matches. Returns false
        /// with empty text only when the pair is unknown or its set has no text.
        /// </summary>
        public bool GetText(string forText, string idText, int lcid, out string text)
        {
            text = String.Empty;
            SortedList<uint, string> langData;
            var id = new ForAndId() { For = forText, Id = idText };
            if (!m_strings.TryGetValue(id, out langData))
            {
                return false;
            }

            if (!langData.TryGetValue((uint) lcid, out text))
            {
                if (!langData.TryGetValue((uint) CultureHelper.GetNeutralLcid(lcid), out text))
                {
                    // Default to English
                    if (!langData.TryGetValue(0x09, out text))
                    {
                        // attempt to grab the first element (regardless of LCID)
                        if (langData.Count > 0)
                        {
                            text = langData.Values[0];
                        }
                        else
                        {
                            text = String.Empty;
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
