/*
 * Null-tolerant helpers for reading XElement attributes with a fallback value, and for comparing
 * an attribute to a string or an integer.
 */
using System;
using System.Xml.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public static class XElementWrapperExtension
    {
        public static string AttributeOrDefault(this XElement el, string attrName, string defaultValue)
        {
            string val = defaultValue;

            if (el != null)
            {
                XAttribute attr = el.Attribute(attrName);
                // An attribute that is present but empty also yields defaultValue, just like a
                // missing attribute or a null element.
                if (attr != null && attr.Value != string.Empty)
                {
                    val = attr.Value;
                }
            }

            return val;
        }

        /// <summary>
        /// The attribute text, or defaultValue when it is absent or empty, is handed to
        /// Utility.ParseAsInt32 along with 0 and false.
        /// </summary>
        public static int GetAttributeValue(this XElement el, string attrName, string defaultValue)
        {
            // string -> attribute/defaultValue
            // int    -> defaultValue
            int defVal = Utility.ParseAsInt32(el.AttributeOrDefault(attrName, defaultValue), 0, false);
            return defVal;
        }

        public static bool AttributeEquals(this XElement el, string attrName, string testValue)
        {
            bool equals = false;

            if (el != null)
            {
                XAttribute attr = el.Attribute(attrName);
                if (attr != null)
                {
                    // This is an ordinal, case-sensitive comparison; a missing attribute gives
                    // false even when testValue is null.
                    equals = object.Equals(attr.Value, testValue);
                }
            }

            return equals;
        }

        public static bool AttributeEquals(this XElement el, string attrName, int testValue)
        {
            bool equals = false;

            if (el != null)
            {
                XAttribute attr = el.Attribute(attrName);
                if (attr != null)
                {
                    // defaultVal is chosen never to equal testValue: a testValue of 0 gives -1,
                    // and any other value gives 0.
                    int defaultVal = (testValue == 0 ? -1 : 0);
                    equals = (Utility.ParseAsInt32(attr.Value, defaultVal, false) == testValue);
                }
            }
            
            return equals;
        }
    }
}
