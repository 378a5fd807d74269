using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.ComponentModel;
using System;
using SELDALOR.Logger;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Provides the configuration element for an expansion IO module.
    /// </summary>
    [Serializable]
    public class ExpansionIOConfigElement : PacketElement
    {
        /// <summary>
        /// The expansion IO parent.
        /// </summary>
        private IOObjectExpansion expansionIO_;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="expansionIO">The expansion IO against which this element is defined.</param>
        /// <param name="configData">A dictionary of key-value pairs containing the configuration data.</param>
        public ExpansionIOConfigElement(IOObjectExpansion expansionIO, IDictionary<String, Object> configData)
            : base(expansionIO.FixupTable)
        {
            this.expansionIO_ = expansionIO;
            // ModuleID is parsed here rather than in Initialize. Every key read must be present
            // and hold a number that fits, or Parse or the indexer throws.
            this.ModuleID = ushort.Parse(configData["ModuleID"].ToString());
            // 0xFFFF marks the data offset as not yet assigned. It is set later by FromPacket or
            // ToPacket.
            this.AddressOffsetOfDataElement = 0xFFFF;


            Initialize(configData);
        }

        /// <summary>
        /// Initializes the configuration element from a key-value pair dictionary
        /// </summary>
        /// <param name="configData">A dictionary of key-value pairs containing the configuration data.</param>
        private void Initialize(IDictionary<String, Object> configData)
        {
            this.NumberOfOutputChannels = byte.Parse(configData["NumberOfOutputChannels"].ToString());
            this.NumberOfInputChannels = byte.Parse(configData["NumberOfInputChannels"].ToString());
            this.SizeOfIOData = ushort.Parse(configData["SizeOfIOData"].ToString());
            this.VendorID = ushort.Parse(configData["VendorID"].ToString());
            this.ProductType = ushort.Parse(configData["ProductType"].ToString());
            this.ProductCode = ushort.Parse(configData["ProductCode"].ToString());
            this.SeriesRev = ushort.Parse(configData["SeriesRev"].ToString());
        }

        public IOObject GetIOObject()
        {
            return expansionIO_;
        }

        /// <summary>
        /// Number of output channels in the IO Expansion module.
        /// </summary>
        public byte NumberOfOutputChannels { get; set; }

        /// <summary>
        /// Number of input channels in the IO Expansion module.
        /// </summary>
        public byte NumberOfInputChannels { get; set; }

        /// <summary>
        /// The size of the IO mapped in the IO Expansion module.
        /// </summary>
        public ushort SizeOfIOData { get; set; }

        /// <summary>
        /// The vendor ID of the IO Expansion Module.
        /// </summary>
        [ReadOnly(true)]
        public ushort VendorID { get; set; }

        /// <summary>
        /// The product type of the IO Expansion module.
        /// </summary>
        public ushort ProductType { get; set; }

        /// <summary>
        /// The product code of the IO expansion module.
        /// </summary>
        public ushort ProductCode { get; set; }

        /// <summary>
        /// The product series of this IO expansion module.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter))]
        [ReadOnly(true)]
        public ushort SeriesRev { get; set; }

        /// <summary>
        /// The address offset of the data element of this IO expansion module.
        /// </summary>
        [TypeConverter(typeof(HexTypeConverter))]
        public ushort AddressOffsetOfDataElement { get; set; }

        /// <summary>
        /// The module ID of the I/O expansion module.
        /// </summary>
        [ReadOnly(true)]
        [TypeConverter(typeof(HexTypeConverter))]
        public ushort ModuleID { get; set; }

        /// <summary>The cycle, counted from 0, on which the module's first scan falls (see ScanPriorityParser).</summary>
        public ushort ScanInit { get; set; }

        /// <summary>Cycles skipped between two scans of the module (see ScanPriorityParser).</summary>
        public ushort ScanInterval { get; set; }

        /// <summary>The controller does not fault when this module is missing.</summary>
        public bool IsOptionalModule { get; set; }

        /// <summary>The module's optional setting is valid (see ExpansionIOConfig.ValidateExpansionModulesOptionalStatus).</summary>
        public bool IsOptionalStatusValid { get; set; } = true;

        /// <summary>
        /// The address offset of the expansion IO module.
        /// </summary>
        [Browsable(false)]
        public override ushort AddressOffset { get { return this.AddressOffsetOfDataElement; } }
        

        /// <summary>
        /// The hash is constant so it always agrees with the field-based Equals below, even though
        /// these fields can be changed. The cost is that hashed lookups degrade to linear scans.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            ExpansionIOConfigElement other = obj as ExpansionIOConfigElement;
            if (other == null)
            {
                return false;
            }

            // Identity compares the module ID and product fields only. Channel counts, IO size and
            // the data offset are ignored.
            return this.VendorID == other.VendorID &&
                this.ProductType == other.ProductType &&
                this.ProductCode == other.ProductCode &&
                this.SeriesRev == other.SeriesRev &&
                this.ModuleID == other.ModuleID;
        }

        /// <summary>
        /// Initializes itself from a data reader.
        /// </summary>
        /// <param name="reader">The data reader.</param>
        public override void FromPacket(OptimusReader reader)
        {
            // the Micro830,Micro810 and Micro820 controllers do not support this object.
            // Need to do the below workaround instead.
            if (DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820() || DeviceInfo.Instance.Controller.IsMicro830())
            {
                // On these controllers nothing is read from the packet. The offset is set to 0 and
                // every other field keeps its constructor value.
                this.AddressOffsetOfDataElement = 0x00;
                return;
            }

            // The structure index counts 16-bit words, so it is doubled to get a byte position.
            // For example, index 10 seeks to byte 20.
            reader.BaseStream.Seek(this.expansionIO_.GetObjectStructureElement().ConfigurationStructureIndex * 2, SeekOrigin.Begin);

            ////    Module ID
            this.ModuleID = reader.ReadUInt16();
            ////    #Output
            this.NumberOfOutputChannels = reader.ReadByte();
            ////    #Input
            this.NumberOfInputChannels = reader.ReadByte();
            ////    IO Data Size
            this.SizeOfIOData = reader.ReadUInt16();
            ////    Number of Configuration Words
            reader.ReadUInt16();
            ////    Vendor
            this.VendorID = reader.ReadUInt16();
            ////    ProdType
            this.ProductType = reader.ReadUInt16();
            ////    ProdCode
            this.ProductCode = reader.ReadUInt16();
            ////    Rev
            this.SeriesRev = reader.ReadUInt16();

            this.AddressOffsetOfDataElement = reader.ReadUInt16();
        }

        /// <summary>
        /// Convert the data into Packet send to device .
        /// </summary>
        /// <param name="writer"></param>
        public override void ToPacket(OptimusWriter writer)
        {
            // Records where this structure begins so the fixup table can patch references to it
            // later.
            this.fixup_.PickupBreadcrumb(FixupTable.eSubElement.StructureObj, (ushort)writer.Count);

            writer.Add(this.ModuleID);
            writer.Add(this.NumberOfOutputChannels);
            writer.Add(this.NumberOfInputChannels);
            writer.Add(this.SizeOfIOData);
            writer.Add((ushort)0); //numConfigWords
            writer.Add(this.VendorID);
            writer.Add(this.ProductType);
            writer.Add(this.ProductCode);
            writer.Add(this.SeriesRev);

            if (this.SizeOfIOData != 0)
            {
                // Offset, in words, of the data that follows the offset field itself. For example,
                // with 20 bytes written so far, (20+2)/2 = 11.
                this.AddressOffsetOfDataElement = (ushort)((writer.Count + 2) / 2); //size needs to be even
            }
            else
            {
                // A module with no IO data gets offset 0 rather than a position in the packet.
                this.AddressOffsetOfDataElement = 0;
            }
            writer.Add(this.AddressOffsetOfDataElement);
        }
    }
}
