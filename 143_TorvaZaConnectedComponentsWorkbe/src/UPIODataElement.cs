using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Micro800Exceptions = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.Exceptions;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// UPIO 
    /// </summary>
    [Serializable]
    public class UPIODataElement : PacketElement
    {
        /// <summary>
        /// The owning UP object. ToPacket and FromPacket take the data size and word offset from
        /// its config element.
        /// </summary>
        private IOObjectUP up_;

        private byte[] data_ = new byte[0];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="up">Up IOObjectUP</param>
        /// <param name="slot">The slot number</param>
        /// <param name="upModule">The UP Module</param>
        public UPIODataElement(IOObjectUP up, int slot,IUPModule upModule)
            : base(up.FixupTable)
        {
            up_ = up;

            // initial UP IO data
            Size = 0;
            // Cleared here so that a module that is not an IUPIOModule, or one with no config
            // bytes, leaves Size at 0 and Data null.
            data_ = null;

            // Initial UP IO data again, in case the default DataElement is AOI-default data with non-zore element
            Initialize(slot, upModule);
        }


        /// <summary>
        /// The size of Data
        /// </summary>
        [ReadOnly(true)]
        public int Size { get; set; }

        /// <summary>
        /// the data
        /// </summary>
        [ReadOnly(true)]
        public byte[] Data
        {
            get
            {
                return data_;
            }
            set
            {
                data_ = value;
            }
        }

        /// <summary>
        /// Initial the default value of data_ element
        /// More:  This function will initial UPIO data with "Device default" and "User save" value for smart up.
        /// </summary>
        /// <param name="slot">The slot number</param>
        /// <param name="upModule">The UP module into the slot</param>
        private void Initialize(int slot, IUPModule upModule)
        {
            // Only IO modules carry config data. Any other module returns early, keeping the empty
            // state set by the constructor.
            IUPIOModule upioModule = upModule as IUPIOModule;

            if (upioModule == null)
            {
                return;
            }

            UniversalPortConfig upconfig = DeviceInfo.Instance.FindObject<UniversalPortConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_UPConfig);

            UPModuleConfig upModuleConfig = upconfig == null ? null : upconfig.Modules[slot];

            IOConfig iInfo = DeviceInfo.Instance.FindObject<IOConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_IOConfig);
            IOObjectUP upIO = iInfo == null ? null : (IOObjectUP)iInfo.FindModule(IOObjectStructureElement.eIOType.UP, slot);

            // When the slot's existing module config matches this module's physical ID and vendor
            // ID, the saved data is reused. Otherwise the module's device defaults are used.
            if (upModuleConfig != null && upIO != null && upModuleConfig.ModuleID == upioModule.PhysicalID && upModuleConfig.VendorID == upioModule.VendorID )
            {
  
                // NB: This is smart up and both high protect ID and Vender ID matched, initial it with "User save" value - in SRAM or in EEPROM

                data_ = upIO.DataElement.data_;
                // This takes the existing element's array by reference, so both elements hold the
                // same array.
                Size = upIO.DataElement.Size;

            }
            else
            {
                // initial it with "Device default" value
                // NB: Both of type number and module (physical id and vender id) was setup in IODM
                if (upioModule.NumOfConfigByte > 0)
                {
                    Size = upioModule.NumOfConfigByte;
                    data_ = new byte[Size];
                    // Size comes from NumOfConfigByte, while Data takes the contents of
                    // DefConfData.
                    data_ = upioModule.DefConfData.ToArray();
                }
            }
        }


        /// <summary>
        /// Encapsulate the UPIO Configure element to OptimusWriter
        /// </summary>
        /// <param name="writer">the OptimusWriter packet</param>
        public override void ToPacket(OptimusWriter writer)
        {
            // Size is re-read from the config element on every write, so a value set earlier by
            // the constructor or SetData does not decide what is written.
            Size = up_.ConfigElement.SizeOfIOData;

            // The breadcrumb records where this data starts in the writer, or 0 when nothing is
            // written.
            fixup_.PickupBreadcrumb(FixupTable.eSubElement.ConfigObj, Size > 0 ? (ushort)writer.Count : (ushort)0);

            if (Size > 0)
            {
                writer.AddRange(data_);

                // Odd lengths get one pad byte to stay word aligned; for example, 5 data bytes are
                // written as 6. This matches the word-based AddressOffset used on read.
                if (Size % 2 == 1)
                {
                    // ALWAYS output an even number of bytes
                    writer.Add(0);
                }
            }
        }


        /// <summary>
        /// Decode UPIO Configure element from OptimusReader packet
        /// </summary>
        /// <param name="reader">OptimusReader packet</param>
        public override void FromPacket(OptimusReader reader)
        {
            // AddressOffset counts 16-bit words, so the byte position is twice it; for example,
            // offset 10 seeks to byte 20.
            reader.BaseStream.Seek(up_.GetConfigElement().AddressOffset * 2, System.IO.SeekOrigin.Begin);
            // Exactly SizeOfIOData bytes are read, and any pad byte written by ToPacket is left in
            // the stream.
            Size = up_.ConfigElement.SizeOfIOData;
            data_ = new byte[Size];
            reader.Read(data_, 0, Size);
        }

        /// <summary>
        /// Setup the UPIO data to UP and IO configuration
        /// </summary>
        /// <param name="size">The size of data</param>
        /// <param name="reader">The OptimusReader packet</param>
        public void SetData(int size, OptimusReader reader)
        {
            // FromPacket sets Size again from the config element after this assignment.
            Size = size;
            FromPacket(reader);
        }

        /// <summary>
        /// UPIODataElement is the data object, and do not care of the children (if have). 
        /// UPIODataElement is different with the other IODataElement (i.e IO module configure like EIP IO Module. IO module can track the child element) 
        ///  P.S. Subelement will be fixup  be up's configure element (Please takcle SetDirtyTrue in UPIODataElement)
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// This function is used to compare Upio Data To container in objectinspector
        /// </summary>
        /// <param name="obj">The comparing object</param>
        /// <returns>Return true if this instance is equal to obj value; Otherwise, false</returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            UPIODataElement upioDataElement = obj as UPIODataElement;

            if (upioDataElement == null)
            {
                return false;
            }
            // Elements are equal when Size and the byte contents match; a same-reference or
            // non-UPIODataElement argument is settled first.
            return Size == upioDataElement.Size && Utility.ArrayCompare(this.Data, upioDataElement.Data);
        }
    }
}
