/*
 * Holds the raw I/O bytes of one expansion module and converts them to and from a packet as a
 * series of 16-bit words. Both the word count and the read position come from the owning
 * IOObjectExpansion's configuration element. The constructor fills the bytes from a configuration
 * dictionary. FromPacket seeks to the module's offset and reads, and ToPacket writes the same
 * number of words back. Equality compares only the byte size and the byte contents.
 */
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System;
using System.IO;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Serializable structure of the expansion I/O Input data element in Micro810 Deviceprofile
    /// </summary>
    [Serializable]
    public class ExpansionIODataElement : TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.PacketElement
    {
        private IOObjectExpansion expansion_;
        /// <summary>
        /// Raw bytes laid out two per 16-bit word in BitConverter order; empty until Initialize or
        /// FromPacket fills it.
        /// </summary>
        private byte[] data_ = new byte[0];

        public ExpansionIODataElement(IOObjectExpansion expansion, System.Collections.Generic.IDictionary<string, object> configData)
            :base(expansion.FixupTable)
        {
            this.expansion_ = expansion;
            Size = 0;
            this.data_ = new byte[0];
            Initialize(configData);
        }

        #region Private Functions
        private void Initialize(System.Collections.Generic.IDictionary<string, object> configData)
        {
            // SizeOfIOData counts 16-bit words, so Size is in bytes: 3 words give Size 6. The Data
            // entry is cloned so later changes to the caller's array don't reach this element.
            this.Size = int.Parse(configData["SizeOfIOData"].ToString()) * 2;
            var cloned_data = (byte[])((byte[])configData["Data"]).Clone();
            this.data_ = cloned_data;
        }
        #endregion
        public int Size
        {
            get ;
            set ;
        }

        public byte[] Data
        {
            get
            {
                return this.data_;
            }
        }

        //Overridden Functions
        public override void ToPacket(OptimusWriter writer)
        {
            // Size is recomputed from the expansion's current configuration. Exactly SizeOfIOData
            // words are written, so data_ must hold at least twice that many bytes or
            // BitConverter.ToUInt16 throws.
            this.Size = expansion_.ConfigElement.SizeOfIOData * 2;
            if (Size > 0)
            {
                for (int i = 0; i < expansion_.ConfigElement.SizeOfIOData; i++)
                {
                    ushort value = System.BitConverter.ToUInt16(data_, i * 2);
                    writer.Add(value);
                }
            }
        }

        public override void FromPacket(OptimusReader reader)
        {
            //Seek can be called from where the data is downloaded
            //from the controller.
            reader.BaseStream.Seek(
                expansion_.GetConfigElement().AddressOffset * 2,
                SeekOrigin.Begin);
            // The stream now sits at AddressOffset words, doubled into bytes. Each word read is
            // split back into two bytes, so data_ keeps the layout ToPacket reads from.
            this.Size = expansion_.ConfigElement.SizeOfIOData * 2;
            this.data_ = new byte[this.Size];
            for (int i = 0; i < expansion_.ConfigElement.SizeOfIOData; i++)
            {
                // convert into byte array
                byte[] valueb = BitConverter.GetBytes( reader.ReadUInt16());
                this.data_[i*2] = valueb[0];
                this.data_[i * 2 + 1] = valueb[1];
            }
        }

        public void SetData(int size, OptimusReader reader)
        {
            // FromPacket recomputes Size from the expansion's configuration, so the value set here
            // is replaced before the read finishes.
            this.Size = size;
            this.FromPacket(reader);
        }

        #region Overriden Functions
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

            ExpansionIODataElement other = obj as ExpansionIODataElement;
            if (null == other)
            {
                return false;
            }
                       
            // The expansion reference plays no part; two elements are equal when their byte sizes
            // match and their Data arrays compare equal element by element.
            return this.Size == other.Size && TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.ArrayCompare(this.Data, other.Data);
        }

        #endregion
    }
}
