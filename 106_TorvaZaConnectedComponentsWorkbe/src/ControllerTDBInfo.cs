/*
 * Wraps the TDB XML element of one controller, looked up by unique key through TDBInfoProvider,
 * and exposes its raw attributes as typed read-only properties. The constructor loads
 * SourceController first and only then builds CustomFields from its CustomFields child, so
 * CustomFields stays null when no element was returned. Most properties read one attribute of the
 * RawTDB child through GetTDBAttribute, which substitutes a per-property default (0, the text 0.1,
 * or an empty string) for a missing or empty attribute. Nothing is cached: every property read
 * queries the XML again, and FWOSRevision and IsFeedbackMotionSupported build a new object on each
 * read.
 */
#region

using System;
using System.CodeDom;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

#endregion

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// This class defines controller TDB information which is mainly static
    /// data.
    /// </summary>
    public class ControllerTDBInfo
    {
        public ControllerTDBInfo(string UniqueKey)
        {
            // The order matters: SetCustomFields reads SourceController, so it must run after this
            // assignment.
            SourceController = TDBInfoProvider.Instance.GetCurrentControllerTDB(UniqueKey);
            SetCustomFields();
        }

        #region Properties

        /// <summary>
        /// Unlike the other properties, this reads the attribute on the SourceController element
        /// itself rather than on its RawTDB child, and it returns an empty string when the
        /// attribute is absent.
        /// </summary>
        public string UniqueKey
        {
            get
            {
                if (SourceController.Attribute(MetaDataXMLConstants.UniqueKey) == null)
                {
                    return string.Empty;
                }
                return SourceController.Attribute(MetaDataXMLConstants.UniqueKey).Value;
            }
        }

        public CustomFields CustomFields { get; private set; }

        public XElement SourceController { get; private set; }

        /// <summary>
        /// Like every integer property below, this returns 0 when RawTDB lacks the attribute or its
        /// value is empty.
        /// </summary>
        public int BaseProdType
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.BaseProdType, 0);
            }
        }

        public int ProdCode
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.ProdCode, 0);
            }
        }

        public int Series
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.Series, 0);
            }
        }

        public int TDBVersion
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.TDBVersion, 0);
            }
        }

        /// <summary>
        /// The default here is the text 0.1, not 0, and MajorMinorRevision parses whichever text is
        /// returned.
        /// </summary>
        public MajorMinorRevision FWOSRevision
        {
            get
            {
                return new MajorMinorRevision(GetTDBAttribute(MetaDataXMLConstants.FWOSVersion, @"0.1"));
            }
        }

        public int NumEmIn
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumEmIn, 0);
            }
        }

        public int NumEmOut
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumEmOut, 0);
            }
        }

        public int NumFilGp
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumFilGp, 0);
            }
        }

        public int NumLatGp
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumLatGp, 0);
            }
        }

        public int NumPTO
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumPTO, 0);
            }
        }

        public int NumHSC
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumHSC, 0);
            }
        }

        public int NumEII
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumEII, 0);
            }
        }

        public int NumEIICfg
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumEIICfg, 0);
            }
        }

        public int NumSTI
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumSTI, 0);
            }
        }

        public int NumEmSer
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumEmSer, 0);
            }
        }

        public int NumEmEth
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumEmEth, 0);
            }
        }

        public int NumUPM
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumUPM, 0);
            }
        }

        public int NumNEO
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.NumNEO, 0);
            }
        }

        public int TotalInt
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.TotalInt, 0);
            }
        }

        public int MaxUserMemory
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.MaxUsrMem, 0);
            }
        }

        public int MaxUserDataMemory
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.MaxUserDataMem, 0);
            }
        }

        public int MaxLCDVariable
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.MaxLCDVar, 0);
            }
        }

        /// <summary>
        /// This is the raw attribute text, empty when the attribute is absent, and it is the input
        /// that IsFeedbackMotionSupported hands to the parser.
        /// </summary>
        public string HSCPlugInSupportValue
        {
            get
            {
                return GetTDBAttribute(MetaDataXMLConstants.HSCPlugInSupport, string.Empty);
            }
        }

        public bool IsFeedbackMotionSupported
        {
            get
            {
                // The attribute is parsed again on every read, so the result always reflects the
                // current XML.
                HSCSupportedModeParser parser = new HSCSupportedModeParser(HSCPlugInSupportValue);
                return parser.IsFeedbackModeSupported();
            }
        }

        #endregion

        #region Private Methods

        private void SetCustomFields()
        {
            // When GetCurrentControllerTDB returned null, this is skipped and CustomFields keeps
            // its default null value.
            if (SourceController != null)
            {
                this.CustomFields = new CustomFields(SourceController.Element(@"CustomFields"));
            }
        }

        /// <summary>
        /// Try to get the attribute value from SourceController
        /// </summary>
        /// <typeparam name="T">Value type for the attribute.</typeparam>
        /// <param name="attributeID"></param>
        /// <param name="defaultValue">Default value for the attribute if value is not found or can't be converted</param>
        /// <returns></returns>
        private T GetTDBAttribute<T>(string attributeID, T defaultValue) where T : IConvertible
        {
            // Returns defaultValue when there is no SourceController or the RawTDB child has no
            // attribute with this ID.
            if (SourceController == null || SourceController.Element("RawTDB").Attribute(attributeID) == null)
            {
                return defaultValue;
            }

            // An empty value also yields the default; for example NumHSC="" gives 0, while a
            // missing NumHSC attribute gives 0 through the check above.
            if (SourceController.Element("RawTDB").Attribute(attributeID).Value != string.Empty)
            {
                // Convert.ChangeType converts the attribute text to T using the current culture;
                // for example "4" becomes the int 4 for the count properties.
                return (T)Convert.ChangeType(SourceController.Element("RawTDB").Attribute(attributeID).Value, typeof(T));
            }

            return defaultValue;
        }

        #endregion
    }
}
