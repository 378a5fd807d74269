/*
 * Provides the XML lookups that the configuration parser relies on. The two child lookups scan
 * only direct children, compare element names case-insensitively and take the first match, while
 * attribute lookup is exact-case. Missing items give null or an empty string, but a null node or a
 * blank name throws MSPPackageException.
 */
using System;
using System.Xml;
using SELDALOR.MSP.Globalization;

namespace SELDALOR.MSP.PackageToolBase
{
    public class MSPXMLFileNodeManager : IMSPXMLFileNodeManager
    {
        public XmlNode GetChildNodeByName(XmlNode ParentNode, string nodeName)
        {
            if (string.IsNullOrWhiteSpace(nodeName) ||
                ParentNode == null)
            {
                throw new MSPPackageException("Get child node failed.");
            }

            if (ParentNode.HasChildNodes == true)
            {
                foreach (XmlNode childNode in ParentNode.ChildNodes)
                {
                    // Example: nodeName "helps" matches <Helps>; a second <Helps> under the same
                    // parent is never reached.
                    if (string.Equals(childNode.Name, nodeName, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        return childNode;
                    }
                }
            }
            return null;
        }


        public string GetChildValueByName(XmlNode ParentNode, string childCaption)
        {
            //throw an exception when calling Method failed cause the packing operation failed.
            if (string.IsNullOrWhiteSpace(childCaption) ||
                ParentNode == null)
            {
                throw new MSPPackageException("Get child value failed.");
            }

            if (ParentNode.HasChildNodes == true)
            {
                foreach (XmlNode childNode in ParentNode.ChildNodes)
                {
                    if (string.Equals(childNode.Name, childCaption, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        // InnerText concatenates the text of all descendants, so nested markup is
                        // flattened into one string.
                        return childNode.InnerText;
                    }
                }
            }
            return string.Empty;
        }

        public string GetAttributeValue(XmlNode node, string attrCaption)
        {
            if (string.IsNullOrWhiteSpace(attrCaption) ||
                node == null)
            {
                throw new MSPPackageException("Get attribute value failed.");
            }
            // Attributes is null for non-element nodes such as comments, so those give an empty
            // string.
            if(node.Attributes != null
                &&  node.Attributes.GetNamedItem(attrCaption) != null)
            {
                // An absent attribute and one with an empty value both give an empty string, so
                // callers cannot tell them apart.
                return node.Attributes.GetNamedItem(attrCaption).Value;
            }

            return string.Empty;
        }

        public XmlNodeList GetNodeListByNodeName(XmlNode parentNode, string nodeName)
        {
            // Unlike the other lookups, this searches all descendants and matches names
            // case-sensitively; the cast throws InvalidCastException if parentNode is not an
            // element.
            XmlNodeList nodeList = ((XmlElement)parentNode).GetElementsByTagName(nodeName);

            if (nodeList.Count == 0)
            {
                throw new MSPPackageException("Can't get node list.");
            }

            return nodeList;
        }
    }
}
