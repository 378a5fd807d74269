/*
 * Converts between the System.Xml and LINQ to XML node models by serializing through a writer or a
 * reader.
 */
using System.Xml;
using System.Xml.Linq;

namespace SELDALOR.IOFramework
{
    public static class XmlExtension
    {
        public static XElement GetXElement(this XmlNode node)
        {
            XDocument xDoc = new XDocument();
            using (XmlWriter xmlWriter = xDoc.CreateWriter())
                node.WriteTo(xmlWriter);
            return xDoc.Root;
        }

        /// <summary>
        /// Returns the whole XmlDocument that holds the element, not the element itself; use
        /// DocumentElement to reach the element.
        /// </summary>
        public static XmlNode GetXmlNode(this XElement element)
        {
            using (XmlReader xmlReader = element.CreateReader())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlReader);
                return xmlDoc;
            }
        }
    }
}
