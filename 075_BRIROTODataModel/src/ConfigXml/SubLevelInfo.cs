using System;
using System.Xml;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel.ConfigXml
{
    /// <summary>
    /// Class SubLevelInfo
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class SubLevelInfo<T>
    {
        /// <summary>
        /// The XML attribute naming the ID part range for this sub-level
        /// </summary>
        internal const string m_strXmlTag_SubPartRange = "SubPartRange";

        /// <summary>
        /// Gets the level-specific range of ID's the sub-info applies to
        /// </summary>
        public IdPartRange SubLevelId { get; private set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public T Data { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubLevelInfo&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public SubLevelInfo(T data)
        {
            // This constructor covers the full ID range, unlike parsed sub-levels, which must name
            // their own.
            SubLevelId = IdPartRange.FullRange;
            Data = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubLevelInfo&lt;T&gt;"/> class.
        /// </summary>
        private SubLevelInfo()
        {
        }


        /// <summary>
        /// Attempts to parse the <see cref="SubLevelInfo{T}" />
        /// </summary>
        /// <param name="xmlNode">The XML node.</param>
        /// <param name="parseData">The function to parse the level-specific data.</param>
        /// <returns>
        /// The parsed data
        /// </returns>
        public static ResponseMessage<SubLevelInfo<T>> TryParse(XmlNode xmlNode, Func<XmlNode, ResponseMessage<T>> parseData)
        {
            //set the parent-child relationship
            XmlAttribute subPartAttrib = xmlNode.Attributes[m_strXmlTag_SubPartRange];
            // SubPartRange is required; a sub-level without it fails instead of falling back to
            // the full range.
            if (subPartAttrib.IsNull() || subPartAttrib.Value.IsNull())
                return new ResponseMessage<SubLevelInfo<T>>(new ExceptionResult(new Exception("No Part range specified in sub-level")));

            //create a range object from the string
            ResponseMessage<IdPartRange> subLevelInfo = IdPartRange.TryParse(subPartAttrib.Value);
            if (subLevelInfo.ResultInfo.IsSuccess == false)
                return new ResponseMessage<SubLevelInfo<T>>(subLevelInfo);

            //create the sub-level info
            SubLevelInfo<T> subData = new SubLevelInfo<T>();
            // The range is parsed before the data, so a bad range fails without calling the data
            // parser.
            subData.SubLevelId = subLevelInfo.ResponseData;

            //parse the data
            ResponseMessage<T> parsedData = parseData(xmlNode);
            // A failure in the data parser is passed on, and no half-built sub-level is returned.
            if (parsedData.ResultInfo.IsSuccess == false)
                return new ResponseMessage<SubLevelInfo<T>>(parsedData);

            //save the data
            subData.Data = parsedData.ResponseData;

            return new ResponseMessage<SubLevelInfo<T>>(subData, DateTime.UtcNow);
        }
    }
}
