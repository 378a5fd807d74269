/*
 * Parses an uploaded expansion I/O input file into a module count, a per-module word offset table
 * and one byte block per module. FromPacket reads the header through OptimusReader, derives each
 * block's length from the gap to the next offset, and copies the block straight from the buffer.
 * Equality compares base state, the header values and every block. The class also reports how it
 * is uploaded and returns its identifying GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeVersion("1.0")]
    public class ExpansionIOInputData : CIPFile
    {
        /// <summary>
        /// The base constructor arguments are fixed for this file type. A new instance starts with
        /// no modules and empty offset and data collections.
        /// </summary>
        public ExpansionIOInputData():base(344, 255)
        {
            this.NumberOfModules = 0;
            this.AddressOffset = new ushort[0];
            this.InputDatas = new List<byte[]>();
        }

        public ushort NumberOfModules
        {
            get;
            set;
        }

        public ushort[] AddressOffset
        {
            get;
            set;
        }

        public IList<byte[]> InputDatas
        {
            get; set;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // This check handles more than this object wanting to be equal to another object.
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool areEqual = false;
            if (base.Equals(obj))
            {
                ExpansionIOInputData otherInputData = obj as ExpansionIOInputData;
                if (otherInputData != null)
                {
                    // Base equality is checked first. Then the module count, the offset sequence
                    // and the block count must match, and the blocks must be byte-equal in order;
                    // the loop stops at the first differing block.
                    areEqual = this.NumberOfModules == otherInputData.NumberOfModules &&
                        this.AddressOffset.SequenceEqual(otherInputData.AddressOffset);

                    if (areEqual)
                    {
                        areEqual = this.InputDatas.Count == otherInputData.InputDatas.Count;
                    }

                    if (areEqual)
                    {
                        for (int i = 0; i < this.InputDatas.Count; i++)
                        {
                            areEqual = this.InputDatas[i].SequenceEqual(otherInputData.InputDatas[i]);
                            if (!areEqual)
                            {
                                break;
                            }
                        }
                    }
                }

            }
            return areEqual;
        }

        #region Overriden Functions
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            //Checks the data and throws an appropriate exception
            //if any inconsistency is found.
            if (null == data)
            {
                throw new ArgumentNullException("IOAutoConfig.FromPacket(byte[] data");
            }

            if (data.Length <= 0)
            {
                throw new ArgumentException("IOAutoConfig.FromPacket(byte[] data");
            }

            Stream packetStream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(packetStream);

            // Header layout is one word FileSize, one word module count, then one word offset per
            // module. Offsets count words from the start of the whole buffer, header included.
            this.FileSize = reader.ReadUInt16();
            NumberOfModules = reader.ReadUInt16();
            this.AddressOffset = new ushort[NumberOfModules];
            for (int i = 0; i < NumberOfModules; i++)
            {
                this.AddressOffset[i] = reader.ReadUInt16();
            }
            this.InputDatas = new List<byte[]>();
            for (int i = 0; i < NumberOfModules; i++)
            {
                int size;
                // Each block runs from its offset up to the next module's offset, and the last
                // block runs to the end of the buffer. Example: a 20-byte buffer with 2 modules
                // and offsets [4, 7] has 10 words. Module 0 gets words 4–6 (bytes 8–13) and module
                // 1 gets words 7–9 (bytes 14–19). An odd trailing byte is dropped by the integer
                // division.
                if (i + 1 == NumberOfModules)
                {
                    int totalWords = (data.Length / 2);  
                    size = totalWords - this.AddressOffset[i];

                }
                else
                {
                    size = this.AddressOffset[i + 1] - this.AddressOffset[i];
                }

                // A negative size means the offsets do not ascend or the last offset lies past the
                // end. The long arithmetic keeps the end-of-block sum from overflowing before it
                // is compared with data.Length.
                if (size < 0 || ((long)this.AddressOffset[i] * 2) + ((long)size * 2) > data.Length)
                {
                    throw new ArgumentException("IOAutoConfig.FromPacket(byte[] data");
                }

                byte[] arr = new byte[size * 2];
                // Bytes are copied directly from the buffer rather than through the reader, so the
                // reader's position after the header has no effect on the blocks.
                for (int j = 0; j < size*2; j++)
                {
                    ushort index = this.AddressOffset[i];
                    arr[j] = data[index*2 + j];
                }
                this.InputDatas.Add(arr);
            }
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Only the upload direction is described; every other direction returns null.
            if (uploadDownloadType == eUploadDownload.Upload)
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid>(1) { SuperTDBConstants.GUID_Upload }, 28);
            }
            return null;
        }
         
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_ExpansionIOInputData;
        } 

        #endregion

    }
}
