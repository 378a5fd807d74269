/*
 * Holds one expansion module's entry from the auto-configuration file and decodes it from a
 * reader. FromPacket consumes a fixed 24-byte record and skips three reserved fields. Equals
 * compares every decoded field one by one.
 */
using System;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.BridgedObjects.Micro820.BuildEngine.Micro820.Export;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public sealed class ExpansionIOAutoConfigurationStructureElement
    {
        public enum eDataEcho
        {
            NoEcho = 0,
            EchoOn
        }

        /// <summary>
        /// All fields start at zero and NoEcho, so any two unread elements are equal.
        /// </summary>
        public ExpansionIOAutoConfigurationStructureElement()
        {
            ModuleNumber = 0;
            NumberOfOutputChannel = 0;
            NumberOfInputChannel = 0;
            NumberOfWord = 0;
            VendorID = 0;
            ProductType = 0;
            ProductCode = 0;
            SeriesRevision = 0;
            DataEcho = eDataEcho.NoEcho;
            FeaturesWord0 = 0;
            FeaturesWord1 = 0;
        }

        /// <summary>
        /// Field order must match the packet exactly: bytes 0-1 are ModuleNumber, 8-9 VendorID, 17
        /// the echo flags and 22-23 reserved.
        /// </summary>
        public void FromPacket(BinaryReader reader)
        {
            ModuleNumber = reader.ReadUInt16();
            NumberOfOutputChannel = reader.ReadByte();
            NumberOfInputChannel = reader.ReadByte();
            NumberOfWord = reader.ReadUInt16();
            reader.ReadUInt16(); //word Reserved
            VendorID = reader.ReadUInt16();
            ProductType = reader.ReadUInt16();
            ProductCode = reader.ReadUInt16();
            SeriesRevision = reader.ReadUInt16();
            reader.ReadByte(); //byte Reserved
            // Only the bit with value 2 is kept; every other bit of the byte is discarded.
            DataEcho = (eDataEcho)(reader.ReadByte() & 2);
            FeaturesWord0 = reader.ReadUInt16();
            FeaturesWord1 = reader.ReadUInt16();
            reader.ReadUInt16(); //word Reserved
        }

        /// <summary>
        /// ReadOnly(true) marks ModuleNumber as read-only in property editors that honour
        /// System.ComponentModel attributes; code can still set it.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        public UInt16 ModuleNumber { get; set; }
        public byte NumberOfOutputChannel { get; set; }
        public byte NumberOfInputChannel { get; set; }
        public UInt16 NumberOfWord { get; set; }
        public UInt16 VendorID { get; set; }
        public UInt16 ProductType { get; set; }
        public UInt16 ProductCode { get; set; }
        public UInt16 SeriesRevision { get; set; }
        public eDataEcho DataEcho { get; set; }
        public UInt16 FeaturesWord0 { get; set; }
        public UInt16 FeaturesWord1 { get; set; }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Value equality over all eleven properties, after a reference check and a type check that
        /// make null or another type unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            
            ExpansionIOAutoConfigurationStructureElement other = obj as ExpansionIOAutoConfigurationStructureElement;
            if (other == null)
                return false;

            return ModuleNumber == other.ModuleNumber &&
                 NumberOfOutputChannel == other.NumberOfOutputChannel &&
                 NumberOfInputChannel == other.NumberOfInputChannel &&
                 NumberOfWord == other.NumberOfWord &&
                 VendorID == other.VendorID &&
                 ProductType == other.ProductType &&
                 ProductCode == other.ProductCode &&
                 SeriesRevision == other.SeriesRevision &&
                 DataEcho == other.DataEcho &&
                 FeaturesWord0 == other.FeaturesWord0 &&
                 FeaturesWord1 == other.FeaturesWord1;
;
        }
    }
}
