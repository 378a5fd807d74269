using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// The wrapper class for .NET XmlSerializer, so the object can be save to XML file or
    /// recruit from an XML file. Refer to
    /// http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer%28VS.80%29.aspx.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1053", Justification = "Not accessible to users, only code.  Callers will access via Profile.GetPropertyGroupValues<T>.")]
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "Utility type that consists of generic static methods which are inline.")]
    public static class ObjectXMLSerializer<T> where T : class
    {
        /// <summary>
        /// Recruit the object from XElement.
        /// </summary>
        /// <param name="element">The XML element which stores the state of the object.</param>
        /// <returns>The recruited object or NULL.</returns>
        public static T LoadFromXElement(XElement element)
        {
            T result = null;
            Type objectType = typeof(T);

            XmlRootAttribute xRoot = new XmlRootAttribute();
            // The root name is taken from the element, so an element with any name can be read as
            // T; its namespace is set as the root namespace.
            xRoot.ElementName = element.Name.LocalName;
            xRoot.Namespace = element.Name.NamespaceName;
            xRoot.IsNullable = true;

            XmlSerializer serializer = new XmlSerializer(objectType, xRoot);

            using (XmlReader reader = element.CreateReader())
            {
                // A type mismatch gives null from the as cast; malformed content makes Deserialize
                // throw instead.
                result = serializer.Deserialize(reader) as T;
            }

            return result;
        }
    }
}
