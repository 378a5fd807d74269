/*
 * Persists a DPI module's user-definable text and NVS CRC in four forms: XML elements, a V1
 * serializable object, a list of outgoing DPI messages, and parsed DPI configuration data.
 * DsiDpiExtensionsConfigDataV2 holds the values, its Load methods overwrite them and its Save
 * methods write them out. NvsCRCIsValid decides whether the CRC is emitted at all. The plain
 * DsiDpiExtensionsConfigData class is the V1 carrier and holds the text alone, so a V1 round trip
 * drops the CRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DSI.AopSaveLoad;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Serializable so it can be the V1 payload handed out by SaveData(out object, out Version); it
    /// carries no CRC.
    /// </summary>
    [Serializable]
    class DsiDpiExtensionsConfigData
    {
        public string UserText;
    }

    class DsiDpiExtensionsConfigDataV2 : MelvizaModuleDataStore, IStoredDataNativeV1, IModuleDataStoreDpiMessages
    {
        //*NB* this is a Dpi module data store

        const string XmlUserText = "UserText";
        const string XmlNvsCRC = "NvsCRC";

        public string UserText;
        /// <summary>
        /// The NVS CRC value stored in the ModuleDataStore
        /// </summary>
        public uint NvsCRC { get; set; }
        /// <summary>
        /// A flag specifying whether or not the value in 'NvsCRC' is valid
        /// </summary>
        public bool NvsCRCIsValid { get; set; }

        /// <summary>
        /// Parses the given xml reader to the instance level storage of this object.
        /// </summary>
        /// <param name="reader">An XmlTextReader wrapped in XmlReaderEx to parse into this object.</param>
        public override void LoadData(XmlReaderEx reader)
        {
            // Defaults come first so that an element missing from the XML leaves empty text and an
            // invalid CRC rather than a previously held value.
            this.UserText = string.Empty;
            this.NvsCRC = 0;
            this.NvsCRCIsValid = false;

            foreach (string childName in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlUserText:
                        this.UserText = reader.ReadElementContentAsString().TrimNullWhite();
                        break;
                    case XmlNvsCRC:
                        string crcString = reader.ReadElementContentAsString();

                        uint nvsCRC = 0;
                        // The CRC is stored as hex text written by Math2.ToHexString in SaveData;
                        // an unparsable value throws rather than loading a zero CRC marked valid.
                        if(!Math2.TryParseHex(crcString, out nvsCRC))
                        {
                            throw new Exception("Unable to parse NVS CRC from DB: " + crcString);
                        }
                        this.NvsCRC = nvsCRC;
                        this.NvsCRCIsValid = true;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Saves the internal state of this object to the XmlTextWriter given
        /// </summary>
        /// <param name="writer">The XmlTextWriter to write the node into.</param>
        /// <remarks>The Start and End elements of 'this' will be written, the middle will be handled in the 
        /// derived classes.</remarks>
        public override void SaveData(XmlWriter writer)
        {
            // Empty or null text writes no element, and LoadData then restores it as string.Empty,
            // so both come back empty.
            if (!string.IsNullOrEmpty(this.UserText))
                writer.WriteElementString(XmlUserText, this.UserText.BlankOutInvalidXmlChars().TrimNullWhite());

            // The CRC element is written only when valid, so its presence on load is what sets
            // NvsCRCIsValid back to true.
            if (this.NvsCRCIsValid)
            {
                writer.WriteElementString(XmlNvsCRC, Math2.ToHexString(NvsCRC));
            }
        }

        public void LoadData(object v1data, Version savedVersion)
        {
            DsiDpiExtensionsConfigData v1 = (DsiDpiExtensionsConfigData)v1data;
            this.UserText = v1.UserText.TrimNullWhite();
        }

        public void SaveData(out object v1data, out Version savedVersion)
        {
            v1data = new DsiDpiExtensionsConfigData()
            {
                UserText = this.UserText.TrimNullWhite()
            };
            // Tags the V1 object with the V1 version, as only the text field survives this format.
            savedVersion = DsiModuleData.Version1;
        }

        public List<OnlineMessage> Save(IModuleData moduleData, bool writeDefaultData)
        {
            List<OnlineMessage> firstMessages = new List<OnlineMessage>();
            IDsiDpiExtensions dsiDpiExtensions = (IDsiDpiExtensions)moduleData;
            // An unsupported device gets an empty list rather than null, so callers can append
            // without a check.
            if (!dsiDpiExtensions.Supported)
                return firstMessages;

            // The Unicode choice starts from the DeviceInfo flag but is forced off when a
            // connected module exists whose extended support bits lack IsHsDsiDevice; with no
            // connected module the flag alone decides.
            bool useUnicodeUdefText = dsiDpiExtensions.DeviceInfo.Unicode;

            if (dsiDpiExtensions.Node.ConnectedModule.IsNotNull() &&
                !dsiDpiExtensions.Node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.IsHsDsiDevice))
                useUnicodeUdefText = false;

            DpiMessage message;
            if (useUnicodeUdefText)
            {
                message = DsiDpiExtensionsDpiTranslator.GetInternationalUserDefinableTextMessage(dsiDpiExtensions.Port, MessagePriority.Loading);
                message.ServiceData = DpiMessage.StringNToBytes(this.UserText, 0);
            }
            else
            {
                message = DsiDpiExtensionsDpiTranslator.GetUserDefinableTextMessage(dsiDpiExtensions.Port, MessagePriority.Loading);
                // The plain text is encoded in the West Europe code page, padded with spaces to at
                // least 16 characters; for example "Pump" becomes "Pump" plus 12 spaces. Longer
                // text is not cut here.
                message.ServiceData = OtherEncoding.WestEurope.GetBytes(this.UserText.PadRight(16, ' '));
            }
            // Set after both branches, so it applies to the text message only; the CRC message
            // below keeps the service type its factory gives it.
            message.ServiceType = DpiService.SetAttributeSinglePlusNoAck;
            firstMessages.Add(message);

            if (NvsCRCIsValid)
            {
                message = DsiDeviceInfoDpiTranslator.GetNVSCRCMessage(dsiDpiExtensions.Port, MessagePriority.Loading);
                // Written in the platform byte order of BitConverter, matching
                // BitConverter.ToUInt32 in Load.
                message.ServiceData = BitConverter.GetBytes(NvsCRC);
                firstMessages.Add(message);
            }

            return firstMessages;
        }

        public void Load(DpiConfigParsedData data, List<CipMessage> cipMessages)
        {
            //default, will try with udef next
            List<DpiConfigDataPiece> udefPieces = data.GetAllDataPieces((DpiConfigId)DsiDpiExtensionsDpiTranslator.GetUserDefinableTextMessage(0, MessagePriority.Loading));
            // Only the text is reset; if the parsed data has no CRC piece, NvsCRC and
            // NvsCRCIsValid keep whatever they held before.
            this.UserText = string.Empty;
            int index;
            // The plain text pieces take precedence, and the international message is looked up
            // only when no plain piece exists at all; a plain piece with null data leaves the text
            // empty without trying the international one.
            if (udefPieces.Count > 0)
            {
                if (udefPieces[0].Data.IsNotNull())
                {
                    this.UserText = OtherEncoding.WestEurope.GetString(udefPieces[0].Data.ToArray(), 0, udefPieces[0].Data.Count).TrimNullWhite();
                }
            }
            else
            {
                udefPieces = data.GetAllDataPieces((DpiConfigId)DsiDpiExtensionsDpiTranslator.GetInternationalUserDefinableTextMessage(0, MessagePriority.Loading));
                if (udefPieces.Count > 0 && udefPieces[0].Data.IsNotNull())
                {
                    index = 0;
                    DpiMessage.TryGetStringN(udefPieces[0].Data.ToArray(), ref index, out this.UserText);
                    this.UserText = this.UserText.TrimNullWhite();
                }
            }

            //nvs crc
            DpiConfigDataPiece nvsCRCMessageData;
            if (data.TryGetDataPiece((DpiConfigId)DsiDeviceInfoDpiTranslator.GetNVSCRCMessage(0, MessagePriority.Loading), out nvsCRCMessageData))
            {
                // Only the first four bytes of the piece are read as the CRC.
                this.NvsCRC = BitConverter.ToUInt32(nvsCRCMessageData.Data.ToArray(), 0);
                this.NvsCRCIsValid = true;
            }
        }
    }
}
