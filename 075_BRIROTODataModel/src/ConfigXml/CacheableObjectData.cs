/*
 * Pairs a cacheable object's Type with the XML node holding its configuration; both properties
 * stay settable after construction.
 */
using System;
using System.Diagnostics;
using System.Xml;

namespace BRIROTO.DataModel.ConfigXml
{
    [DebuggerStepThrough]
    class CacheableObjectData
    {
        public Type CacheableObject { get; set; }

        public XmlNode XmlData { get; set; }

        public CacheableObjectData(Type cacheableObject, XmlNode xmlData)
        {
            CacheableObject = cacheableObject;
            XmlData = xmlData;
        }
    }
}
