/*
 * Exposes the IXL configuration object's keyed state and owner ID as read-only, parsed from device
 * replies. An upload maps to one Get action. ActionToServiceConversion turns that action into a
 * single Get Attributes All command, and the command's reply flows back into FromPacket.
 * FromPacket decodes either a full reply (service 0x01) or a single-attribute reply (0x0E) into
 * the two backing fields.
 */
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class IXLConfiguration : CIPObject
    {
        private const ushort KEYED_STATE_ATTRIB_ID = 1;
        private const ushort OWNER_ID_ATTRIB_ID = 2;

        private const int RESPONSE_VERSION_OFFSET = 0;
        private const int KEYED_STATE_OFFSET = 2;
        private const int OWNER_ID_OFFSET = 4;

        public IXLConfiguration()
            : base(848, 1)
        {
        }

        KeyedState keyedState_;

        [ReadOnly(true)]
        [Category("IXL Configuration Settings")]
        public KeyedState KeyedState
        {
            get
            {
                return keyedState_;
            }
        }

        string ownerIDString_ = "";

        [ReadOnly(true)]
        [Category("IXL Configuration Settings")]
        public string OwnerIDString
        {
            get
            {
                return ownerIDString_;
            }
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_IXLConfig;
        }


        /// <summary>
        /// Only uploads are described, as one Get action; any other type yields null.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Upload)
            {
                return new UploadDownloadInfo(eUploadDownload.Upload,
                    new List<Guid> { SuperTDBConstants.GUID_Get }, 99);
            }
            return null;
        }

        /// <summary>
        /// Actions other than Set and Get yield null rather than an empty list.
        /// </summary>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (action == SuperTDBConstants.GUID_Set)
            {
                return SetToServiceConversion();
            }
            else if (action == SuperTDBConstants.GUID_Get)
            {
                return GetToServiceConversion();
            }
            return null;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            if (cmd == null) { throw new ArgumentNullException("cmd"); }
            // An empty array is rejected with the same exception as a null one.
            if (data == null || data.Length <= 0) { throw new ArgumentNullException("data"); }
            // Service codes other than 0x01 and 0x0E fall through without changing any state.
            if (cmd.ServiceCode() == 0x01)
            {
                // Full-reply layout: bytes 0-1 hold the format version, bytes 2-3 the keyed state,
                // and the owner ID string starts at byte 4. Only the MicroLogix format is decoded.
                // Any other version throws before either field changes.
                IXLConfig_GetAttributesAll_FormatVersion formatVersion
                    = ParseItem(data, 0, 2, (array, index, size) => (IXLConfig_GetAttributesAll_FormatVersion)BitConverter.ToUInt16(array, index), this, "FormatVersion");

                if (formatVersion == IXLConfig_GetAttributesAll_FormatVersion.eMicroLogix)
                {
                    keyedState_ = ParseItem(data, 2, 2, (array, index, size) => (KeyedState)BitConverter.ToUInt16(array, index), this, "KeyedState");

                    ownerIDString_ = ParseString2(data, 4, this, "OwnerIDString");
                }
                else
                {
                    throw new NotImplementedException("response format version");
                }
            }
            else if (cmd.ServiceCode() == 0x0E)
            {
                // A single-attribute reply holds just that value from byte 0. Attribute 1 fills
                // the keyed state, attribute 2 fills the owner ID, and any other id throws.
                switch (cmd.Attribute())
                {
                    case KEYED_STATE_ATTRIB_ID:
                        keyedState_ = ParseItem(data, 0, 2, (array, index, size) => (KeyedState)BitConverter.ToUInt16(array, index), this, "KeyedState");
                        break;
                    case OWNER_ID_ATTRIB_ID:
                        ownerIDString_ = ParseString2(data, 0, this, "OwnerIDString");
                        break;
                    default:
                        throw new NotImplementedException("attribute id");
                }
            }
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            throw new NotImplementedException();
        }

        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            // FromPacket is passed as the reply handler, so the response fills this same object.
            return new List<ICIPServiceCommand> { GetAttributesAll(Instance, FromPacket) };
        }

        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            return new List<ICIPServiceCommand> ();
        }

        private static SELDALOR.Logger.CCWLogger logger_ = SELDALOR.Logger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
