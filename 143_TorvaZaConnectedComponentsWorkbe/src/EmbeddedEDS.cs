/*
 * Stores the raw bytes of a device file in Text without interpreting them. FromPacket rejects a
 * null or empty buffer and otherwise copies every byte. Equals additionally requires base equality
 * and identical Text contents, and the object is offered for upload only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeVersion("1.0")]
    class EmbeddedEDS : CIPFile
    {
        public EmbeddedEDS()
            : base(200, 0)
        {
        }


        [Category("Embedded EDs Settings")]
        public byte[] Text 
        { 
            get; 
            set; 
        } 



        public override Guid GetGuid() 
        {
            return SuperTDBConstants.GUID_EDS;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Because of this throw, Text is left unchanged when the device returns nothing.
            if (data == null || data.Count() == 0)
            {
                throw new ArgumentException();
            }

            MemoryStream stream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(stream);

            // Reads exactly data.Count() bytes, the whole buffer, so Text length equals the packet
            // length.
            Text = reader.ReadBytes(data.Count());
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Reference equality short-circuits; otherwise both base equality and a byte-by-byte Text
        /// comparison must hold.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            
            bool eq = false;
            if (base.Equals(obj))
            {
                EmbeddedEDS other = obj as EmbeddedEDS;
                if (other != null)
                {
                    eq = base.Equals(obj) && Utility.ArrayCompare(Text, other.Text);
                }
            }
            return eq;
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Download requests fall through to null.
            if (uploadDownloadType == eUploadDownload.Upload)
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 19);

            return null;
        }
    }
}
