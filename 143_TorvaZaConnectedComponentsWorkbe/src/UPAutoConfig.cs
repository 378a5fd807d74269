/*
 * Stores the module configuration of each universal port as a CIP file and converts it to and from
 * a packet made of a 16-bit port count followed by one UPModuleConfig record per port. The count
 * and the module array are kept together. Setting NumberOfUniversalPort or Modules resizes the
 * array and recomputes FileSize from the count, and FromPacket goes through the count setter
 * before reading each record into the existing configs. Only upload gives directions, and download
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms.Design;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using DataAccessorInterface = TorvaZa.ConnectedComponentsWorkbench.DataAccessorInterface;
using SELDALOR.Logger;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// UPAutoConfig class.
    /// This used to store the Universal Port auto configuration data read from the device.
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    public class UPAutoConfig : CIPFile
    {
        /// <summary>
        /// The port count; whenever it is nonzero, m_ModuleArray has exactly this many entries.
        /// </summary>
        private ushort m_NumberOfUP;

        /// <summary>
        /// Null while the count is zero. New slots are filled with fresh configs whose ModuleID is
        /// 0xFFFF.
        /// </summary>
        private UPModuleConfig[] m_ModuleArray;

        #region Constructors

        public UPAutoConfig()
            :base(311,0x00)
        {
            m_NumberOfUP = 0;
            m_ModuleArray = null;
        }

        /// <summary>
        /// Create an UPAutoConfig with some number of UP's defined.
        /// </summary>
        /// <param name="numberOfUP">Number of UP's to have in object</param>
        public UPAutoConfig(ushort numberOfUP)
            :this()
        {
            // At most five ports are accepted here, and a larger count throws before any state
            // changes.
            if (numberOfUP > 5)
            {
                throw new ArgumentException();
            }

            // After this() the count is 0, so a request for zero ports skips this block and leaves
            // the array null.
            if (m_NumberOfUP != numberOfUP)
            {
                if (numberOfUP == 0)
                {
                    m_ModuleArray = null;
                }
                else
                {
                    m_ModuleArray = new UPModuleConfig[numberOfUP];
                    for (int i = 0; i < numberOfUP; ++i)
                    {
                        m_ModuleArray[i] = new UPModuleConfig();
                        m_ModuleArray[i].ModuleID = 0xFFFF;
                    }
                }
                m_NumberOfUP = numberOfUP;
            }
        }

        #endregion

        /// <summary>
        /// The number of Universal Ports ot store.
        /// </summary>
        public ushort NumberOfUniversalPort
        {
            get
            {
                return m_NumberOfUP;
            }

            set
            {
                // When the value equals the current count nothing happens, FileSize included.
                if (m_NumberOfUP != value)
                {
                    if (value == 0)
                    {
                        m_ModuleArray = null;
                    }
                    else
                    {
                        UPModuleConfig[] tmp = new UPModuleConfig[value];
                        for (int i = 0; i < value; ++i)
                        {
                            tmp[i] = new UPModuleConfig();
                            tmp[i].ModuleID = 0xFFFF;
                        }
                        if (m_ModuleArray != null && m_NumberOfUP != 0)
                        {
                            // Existing configs are kept by reference up to the smaller of the old
                            // and new counts. Going from 2 to 4 keeps entries 0 and 1 and adds two
                            // placeholders, and going from 4 to 1 keeps only entry 0.
                            Array.Copy(m_ModuleArray, tmp, (m_NumberOfUP < value) ? m_NumberOfUP : value);
                        }
                        m_ModuleArray = tmp;
                    }
                    m_NumberOfUP = value;
                    // The file size is one count field plus one fixed-length record per port, so 3
                    // ports give 3 * UPMInfoBytesLen + UPMNumBytesLen.
                    FileSize = ( (m_NumberOfUP * PPICDConstants.UPMInfoBytesLen) + PPICDConstants.UPMNumBytesLen);
                }
            }
        }

        public UPModuleConfig[] Modules
        {
            get
            {
                return m_ModuleArray;
            }

            set
            {
                // A null array is rejected before the count or the stored array changes.
                if (null == value)
                {
                    throw new ArgumentNullException("UPAutoConfig.Modules.Set(value)");
                }

                // When the length changes, the array is rebuilt and each incoming element is
                // checked for null. With an equal length the existing array is reused without that
                // check.
                if (m_NumberOfUP != value.Length)
                {
                    m_NumberOfUP = (ushort)value.Length;
                    m_ModuleArray = new UPModuleConfig[m_NumberOfUP];
                    for (int i = 0; i < m_NumberOfUP; ++i)
                    {
                        if (null == value[i])
                        {
                            throw new ArgumentNullException(String.Format("UPAutoConfig.ModuleIDs.set : value[{0}] is null", i));
                        }

                        m_ModuleArray[i] = new UPModuleConfig();
                        m_ModuleArray[i].ModuleID = 0xFFFF;
                    }
                }
                // Copies element references, so the stored configs are the caller's objects while
                // the array holding them is this object's own.
                Array.Copy(value, m_ModuleArray, m_NumberOfUP);
                FileSize = ((m_NumberOfUP * PPICDConstants.UPMInfoBytesLen) + PPICDConstants.UPMNumBytesLen);

            }
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_UPAutoConfig;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // if a null if stored, then throw error
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // if the data is empty, then throw error
            if (data.Length <= 0)
            {
                throw new ArgumentException("data is empty.");
            }

            MemoryStream memStream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(memStream);

            // Going through the property resizes the array to the uploaded count, and configs kept
            // for the first ports are then overwritten below.
            NumberOfUniversalPort = reader.ReadUInt16();
            // The setter skips FileSize when the count is unchanged, so it is recomputed here in
            // every case.
            FileSize = (m_NumberOfUP * PPICDConstants.UPMInfoBytesLen) + PPICDConstants.UPMNumBytesLen;//Make sure that filesize should be as per the uploaded data.

            // A packet shorter than the count demands is rejected before any record is read, so 2
            // ports need at least 2 * UPMInfoBytesLen + UPMNumBytesLen bytes.
            if (data.Length < FileSize)
            {
                throw (new ArgumentException());
            }

            // Each config reads its own record from the shared reader, so ports are filled in
            // packet order, and a count of 0 reads nothing.
            for (int i = 0; i < m_NumberOfUP; i++)
            {
                m_ModuleArray[i].FromPacket(reader);
            }
        }


        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();

            // Writes the count and then each port's record in array order, the same layout
            // FromPacket reads.
            writer.Add(m_NumberOfUP);

            for (int i = 0; i < m_NumberOfUP; ++i)
            {
                m_ModuleArray[i].ToPacket(writer);
            }

            // FileSize is reset from the count on every write rather than taken from the written
            // length.
            FileSize = ( (m_NumberOfUP * PPICDConstants.UPMInfoBytesLen) + PPICDConstants.UPMNumBytesLen);

            return writer.Data.ToArray();
        }

        /// <summary>
        /// Tells how the UPAutoConfig object is able to be uploaded and downloaded from the device.
        /// If uploadDownload hints such an operation then a set of directions is returned.
        /// </summary>
        /// <param name="uploadDownloadType"></param>
        /// <returns>Upload/download directions or null</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Only an upload request gives directions, and any other request, download included,
            // returns null.
            if (uploadDownloadType == eUploadDownload.Upload)
            {
                return new UploadDownloadInfo(eUploadDownload.Upload,
                    new List<Guid> { SuperTDBConstants.GUID_Upload },
                    4);
            }
            return null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool eq = false;
            if (base.Equals(obj))
            {
                UPAutoConfig other = obj as UPAutoConfig;
                if (other != null)
                {
                    // After base equality holds, both the port count and the module arrays must
                    // match, as judged by Utility.ArrayCompare.
                    eq =
                        NumberOfUniversalPort == other.NumberOfUniversalPort &&
                        Utility.ArrayCompare(Modules, other.Modules);
                }
            }

            return eq;
        }
    /// <summary>
    /// A logger for this class, keyed by the declaring type found through reflection when the class
    /// is initialised.
    /// </summary>
    private static SELDALOR.Logger.CCWLogger logger_ = SELDALOR.Logger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
