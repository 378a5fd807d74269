/*
 * Multi-value converter that runs an XPath query over the XML document owning the bound nodes.
 * values[0] is the node collection and values[1] the query string. Missing or mistyped input, or a
 * failing query, yields null instead of an exception.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Xml;

namespace SELDALOR.QuickStart
{
    class XPathConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.Length < 2)
                {
                    return null;
                }

                var nodes = values[0] as IEnumerable;
                if (nodes == null)
                {
                    return null;
                }

                var path = values[1] as string;
                if (path == null)
                {
                    return null;
                }

                // The query runs from the document root, not from the nodes; the first node with
                // an owner document supplies it. A non-XmlNode item makes Cast throw, and the
                // catch turns that into null.
                var document = nodes
                               .Cast<XmlNode>()
                               .Where(node => node.OwnerDocument != null)
							   .Select(node => node.OwnerDocument)
							   .FirstOrDefault();

                return document == null ? null : document.SelectNodes(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
