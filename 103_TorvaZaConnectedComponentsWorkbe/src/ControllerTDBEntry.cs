using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Class containing the RawTDB information for a controller
    /// </summary>
    internal class ControllerTDBEntry
    {
        #region Static Attributes

        /// <summary>
        /// TDBLogger used for logging TDB related traces/errors
        /// </summary>
        private static CCWLogger logger = null;

        #endregion

        #region Private fields

        /// <summary>
        /// Invariant formatting makes numeric attributes parse the same under any user locale.
        /// </summary>
        private readonly IFormatProvider invNumberFmt = CultureInfo.InvariantCulture.NumberFormat;

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a new controller RawTDB entry.
        /// </summary>
        /// <param name="elem">An XML tree element containing the controller RawTDB data.</param>
        internal ControllerTDBEntry(XElement elem)
        {
            //If input parameter is null, throw an exception
            Utility.VerifyParamNotNull(elem, "elem");

            //If this is not a controller element, throw an exception
            if (elem.Name.LocalName != MetaDataXMLConstants.Controller)
            {
                throw new ArgumentException(String.Format("XElement '{0}' is not a controller element.",
                    elem.Name.LocalName));
            }

            XElement rawTDBElem = elem.Element(MetaDataXMLConstants.RawTDB);
            if (rawTDBElem == null)
            {
                throw new ArgumentException("Controller XElement does not contain the expected RawTDB child element.");
            }

            //Read the UniqueKey attribute value
            XAttribute uniqueKeyAttr = elem.Attribute(MetaDataXMLConstants.UniqueKey);
            if (uniqueKeyAttr == null)
            {
                throw new ArgumentException("Controller XElement does not contain a UniqueKey element");
            }
            UniqueKey = uniqueKeyAttr.Value;

            //Read the TargetName attribute value
            XAttribute targetNameAttr = elem.Attribute(MetaDataXMLConstants.TargetName);
            if (targetNameAttr == null)
            {
                throw new ArgumentException("Controller XElement does not contain a TargetName element");
            }
            TargetName = targetNameAttr.Value;

            //Parse all sub-attributes (format: {AttrName, AttrValue})
            Attributes = rawTDBElem.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
            // Unlike the checked attributes, a missing TemplateFile attribute throws
            // NullReferenceException. A RawTDB attribute with the same name makes Add throw.
            Attributes.Add(MetaDataXMLConstants.TemplateFile, elem.Attribute(MetaDataXMLConstants.TemplateFile).Value);

            //Parse CustomFields tag elements
            XElement customFieldsElem = elem.Element(MetaDataXMLConstants.CustomFields);
            // A missing CustomFields element throws NullReferenceException rather than
            // ArgumentException.
            CustomFields = customFieldsElem.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);

            //Read catalog ID
            if (CustomFields.ContainsKey(MetaDataXMLConstants.CatalogID))
            {
                CatalogID = CustomFields[MetaDataXMLConstants.CatalogID];
            }
            else
            {
                throw new ArgumentException("Controller XElement does not contain a CatalogID element");
            }

            //Build product ID
            UInt16 productCode = GetAttrValue(MetaDataXMLConstants.ProdCode, (UInt16)0);
            // The indexer throws KeyNotFoundException when RawTDB has no firmware version
            // attribute.
            MajorMinorRevision firmwareOSVersion = new MajorMinorRevision(Attributes[MetaDataXMLConstants.FWOSVersion]);
            ProductID = CIPProductID.ABPLCProductID(CatalogID, productCode, firmwareOSVersion);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Catalog ID (e.g.: 2080-LC50-24QBB)
        /// </summary>
        public String CatalogID { get; private set; }

        /// <summary>
        /// Unique key defined in the XML TDB (usually composed of DeviceName.Vendor)
        /// </summary>
        public String UniqueKey { get; set; }

        /// <summary>
        /// Target name given in the TDB (e.g.: "Compact GuardLogix 5370").
        /// </summary>
        public String TargetName { get; private set; }

        /// <summary>
        /// ABPLC product ID
        /// </summary>
        public CIPProductID ProductID { get; private set; }

        /// <summary>
        /// Additional attributes derived from the raw TDB information, indexed by attribute name.
        /// </summary>
        public IDictionary<String, String> Attributes { get; private set; }

        /// <summary>
        /// XML Attributes indexed by name.
        /// </summary>
        public IDictionary<String, String> CustomFields { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Check for the presence of the specified raw TDB attribute.
        /// </summary>
        /// <param name="attrName"></param>
        /// <returns></returns>
        public Boolean ContainsAttr(String attrName)
        {
            // Null names report false instead of letting the dictionary throw.
            return (attrName != null) ? Attributes.ContainsKey(attrName) : false;
        }

        /// <summary>
        /// Retrieve the value of the specified raw TDB attribute, converted to the specified data type.
        /// </summary>
        /// <typeparam name="T">Data type</typeparam>
        /// <param name="attrName">Raw TDB attribute name.</param>
        /// <param name="defaultValue">Value returned if the attribute is not defined in the raw TDB, 
        /// or if the attribute cannot be converted to the target type.</param>
        /// <returns></returns>
        public T GetAttrValue<T>(String attrName, T defaultValue) where T : IConvertible
        {
            T attrValue;
            String strValue = (ContainsAttr(attrName)) ? Attributes[attrName] : null;

            if (!String.IsNullOrEmpty(strValue))
            {
                if (typeof(T) == typeof(String))
                {
                    // Strings are returned unchanged, with no parsing and no hex handling.
                    attrValue = (T)(Object)strValue;
                }
                else if (strValue.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Hex values go through Int32. A value that fits Int32 but not T makes
                    // ChangeType throw OverflowException, which is not caught on this path.
                    Int32 intValue = Utility.ParseAsInt32(strValue, defaultValue.ToInt32(invNumberFmt), false);
                    attrValue = (T)Convert.ChangeType(intValue, typeof(T), invNumberFmt);
                }
                else
                {
                    try
                    {
                        attrValue = (T)Convert.ChangeType(strValue, typeof(T), invNumberFmt);
                    }
                    catch (Exception e)
                    {
                        // Any conversion failure falls back to the default and is only logged at
                        // debug level.
                        attrValue = defaultValue;
                        Logger.DebugFormat("{0} while converting attribute '{1}' to type {2}.",
                            e.GetType().Name, attrName, typeof(T).Name);
                    }
                }
            }
            else
            {
                // An attribute that is absent or empty gives the default, with nothing logged.
                attrValue = defaultValue;
            }

            return attrValue;
        }

        public override bool Equals(object obj)
        {
            Boolean isEqual = false;

            ControllerTDBEntry otherEntry = obj as ControllerTDBEntry;
            if (otherEntry != null)
            {
                // Two entries are equal when their product ids match, even if their unique keys or
                // target names differ. GetHashCode follows the same rule.
                isEqual = ProductID.Equals(otherEntry.ProductID);
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            return ProductID.GetHashCode();
        }

        public override String ToString()
        {
            return String.Format("{0} ({1})", GetType().Name, CatalogID);
        }

        #endregion

        /// <summary>
        /// Class' static logger
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected internal static CCWLogger Logger
        {
            get
            {
                // Lazy initialisation is unsynchronised. A race can only create the logger twice,
                // and the second assignment simply replaces the first.
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }
    }
}
