/*
 * Represents the class level of a CIP object (class 848) that reports a configuration revision. An
 * upload runs the Get action, which becomes one Get Attribute Single request for class attribute
 * 1. The reply comes back through FromPacket, which parses two bytes into revision_. Revision and
 * SupportsAuthentication only read that stored value, so they show the enum's default until a
 * reply has been parsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;
using SELDALOR.Logger;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class IXLConfigClass : CIPObject
    {
        /// <summary>
        /// Set only by FromPacket; nothing else in this class assigns it.
        /// </summary>
        private IXLConfigurationClass_Revision revision_;       

        #region Construction
        public IXLConfigClass()
            : base(848, defaultInstance)
        { }
        #endregion

        #region Properties

        [Category("IXL Configuration Settings")]
        [ReadOnly(true)]
        public IXLConfigurationClass_Revision Revision
        {
            get { return revision_; }
        }

        [ReadOnly(true)]
        [Category("IXL Configuration Settings")]
        public bool SupportsAuthentication
        {
            // True only for revision 2: revision 1 fails the first test and revision 3 fails the
            // second.
            get { return ((int)revision_ > 1) && ((int)revision_ < 3); }
        }

      #endregion


        #region CIPObject Members

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_IXLConfigClass;
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.UPLOAD)
            {
                return new UploadDownloadInfo(
                    eUploadDownload.UPLOAD
                    , new List<Guid>() { SuperTDBConstants.GUID_Get }
                    , 98);
            }

            return null;
        }

        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            // Set and Get are the only actions mapped; any other action GUID yields null rather
            // than an empty list.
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
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }
            // An empty array is rejected the same way as a null one.
            if (data == null || data.Length <= 0)
            {
                throw new ArgumentNullException("data");
            }

            // Only replies to service 0x0E (Get Attribute Single in CIP) are decoded; a reply for
            // any other service code is ignored without error.
            if (cmd.ServiceCode() == 0x0E)
            {
                switch (cmd.Attribute())
                {
                    case REVISION_CLASS_ATTRIB_ID:
                        // Reads two bytes from offset 0 through the shared ParseItem helper, which
                        // receives this object and the property name along with the parsing
                        // delegate.
                        revision_ = ParseItem(data, 0, 2,
                        (array, index, size) =>
                        {
                            return IXLConfigStandardHelper.ParseIXLConfigurationClass_Revision(array, index, size);
                        }, this, "Revision");
                        break;

                    default:
                        // Only class attribute 1 is decoded; a Get reply for any other attribute
                        // id throws.
                        throw new NotImplementedException("class attribute id");
                }
            }
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Service Conversions

        private List<ICIPServiceCommand> GetToServiceConversion()
        {
            List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();

            // The request is addressed to this object's Instance, and FromPacket is passed as the
            // handler that decodes the reply.
            cmdList.Add(GetAttributeSingle(Instance, REVISION_CLASS_ATTRIB_ID, FromPacket));
            return cmdList;
        }

        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();

            return cmdList;
        }

        #endregion


        #region Privates

        private static SELDALOR.Logger.CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private const UInt16 REVISION_CLASS_ATTRIB_ID = 1;

        #endregion
    }
}
