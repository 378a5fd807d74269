/*
 * Holds the configuration record for the module in one UP slot and converts it to and from a
 * packet. The constructor computes ModuleID for the slot and then fills the other fields. It
 * prefers the IOObjectUP already in the device's IOConfig when its product matches, and otherwise
 * uses a module taken from the UniversalPortConfig or the one passed in. ToPacket writes an
 * 18-byte layout and records breadcrumbs in the shared FixupTable, and FromPacket reads that
 * layout back. A nested editor class gives UPModuleName a drop-down edit style.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class UPIOConfigElement : PacketElement
    {
        public enum eOutputType
        {
            DontCare = 0,
            Relay_W,
            _24VDC_Source_B,
            _24VDC_Sink_V,
            _24VDC_SourceAndRelay_X,
            _24VDC_SinkAndRelay_Y,
        }

        public enum eInputType
        {
            DontCare = 0,
            AC_A,
            _24VDC_Q,
        }

        public enum ePS
        {
            DontCare = 0,
            _24VDC_B,
        }

        /// <summary>
        /// The IO object that owns this element. GetIOObject returns it, and FromPacket uses its
        /// structure element to find where to read.
        /// </summary>
        IOObjectUP up_;

        /// <summary>
        /// The base class receives the owner's FixupTable, which ToPacket later writes breadcrumbs
        /// into.
        /// </summary>
        public UPIOConfigElement(IOObjectUP up, ushort slot, IUPModule upModule)
            : base(up.FixupTable)
        {
            up_ = up;
            this.ModuleID = IOConfig.GetModuleID(IOObjectStructureElement.eIOType.UP, slot);
            this.AddressOffsetOfDataElement = UInt16.MaxValue;	// Fake the value for TCI file. NoOp for CIP file.
            if (null == upModule)
            {
                // A null module is marked with the invalid physical ID; Initialize then falls back
                // to whatever module the device configuration supplies.
                this.UPModuleID = PPICDConstants.ModulePhysicalID_INVALID;
            }
            else
            {
                this.UPModuleID = upModule.PhysicalID;
            }
            this.Initialize(slot, upModule);
        }

        /// <summary>
        /// Chooses the source of the field values. It first takes the module from the
        /// UniversalPortConfig at this slot when the slot is within NumberOfUniversalPort, and uses
        /// upModule only if none is found. When an IOConfig exists, it may copy from the IOObjectUP
        /// already at the slot instead. Without an IOConfig, it always copies from upModule.
        /// </summary>
        private void Initialize(int slot, IUPModule upModule)
        {
            IUPIOModule module = null;
            UniversalPortConfig config = DeviceInfo.Instance.FindObject<UniversalPortConfig>((configObj) =>
            {
                return configObj.GetGuid() == SuperTDBConstants.GUID_UPConfig;
            });

            if (config != null)
            {
                if ((slot >= 0) && (slot < config.NumberOfUniversalPort))
                {
                    module = config.Modules[slot].UPModule as IUPIOModule;
                }
            }

            IOConfig ioConfig = DeviceInfo.Instance.FindObject<IOConfig>((i) =>
            {
                return (i.GetGuid() == SuperTDBConstants.GUID_IOConfig);
            });
            
            if (null != ioConfig)
            {
                // This is a direct cast, so an object of another type returned by FindModule
                // throws InvalidCastException, while null passes through.
                IOObjectUP ioObjectUP = (IOObjectUP)ioConfig.FindModule(IOObjectStructureElement.eIOType.UP, slot);
                if (null == module)
                {
                    module = upModule as IUPIOModule;
                }

                if (null != ioObjectUP && null != module)
                {
                    // For example, an existing object with ProductCode 5 and ProductType 10 is
                    // kept when the module also has 5 and 10. It is also kept when the module
                    // reports 0 for both values. Otherwise the module's values replace it.
                    if ((ioObjectUP.ConfigElement.ProductCode == module.ProductCode && ioObjectUP.ConfigElement.ProductType == module.ProductType) || IsUnknownModule(module))
                    {
                        Init(ioObjectUP);
                        return;
                    }
                }
                // Reached when the existing object is missing or does not match. If module is also
                // null, Init returns at once and the fields keep their defaults.
                Init(module);
                return;
            }

            // Without an IOConfig, any module found in the UniversalPortConfig is replaced by
            // upModule here.
            module = upModule as IUPIOModule;
            Init(module);
        }

        /// <summary>
        /// A module reporting both ProductType and ProductCode as 0 is treated as unknown, so it
        /// never overrides an existing configured object.
        /// </summary>
        private bool IsUnknownModule(IUPIOModule upIOModule)
        {
            return (upIOModule.ProductType == 0 && upIOModule.ProductCode == 0);
        }

        /// <summary>
        /// Copies the existing object's fields, including its AddressOffset, so a matching module
        /// keeps the address it already has.
        /// </summary>
        private void Init(IOObjectUP upIOObject)
        {
            if (upIOObject == null)
            {
                return;
            }

            this.UPModuleName = upIOObject.ConfigElement.UPModuleName;
            this.NumberOfInputChannels = upIOObject.ConfigElement.NumberOfInputChannels;
            this.NumberOfOutputChannels = upIOObject.ConfigElement.NumberOfOutputChannels;
            this.SizeOfIOData = upIOObject.ConfigElement.SizeOfIOData;
            this.VendorID = upIOObject.ConfigElement.VendorID;
            this.ProductType = upIOObject.ConfigElement.ProductType;
            this.ProductCode = upIOObject.ConfigElement.ProductCode;
            this.UISupport = upIOObject.ConfigElement.UISupport;
            this.SeriesRev = upIOObject.ConfigElement.SeriesRev;
            this.AddressOffsetOfDataElement = upIOObject.ConfigElement.AddressOffset;
        }

        /// <summary>
        /// The module's values are narrowed to byte and ushort. UISupport becomes true only when
        /// the module reports exactly 1, and the address offset goes back to the placeholder.
        /// </summary>
        private void Init(IUPIOModule upIOModule)
        {
            if (upIOModule == null)
            {
                return;
            }

            this.UPModuleName = upIOModule.Name;
            this.NumberOfInputChannels = (byte)upIOModule.NumInputChan;
            this.NumberOfOutputChannels = (byte)upIOModule.NumOutputChan;
            this.SizeOfIOData = (ushort)upIOModule.NumOfConfigByte;
            this.VendorID = (ushort)upIOModule.VendorID;
            this.ProductType = (ushort)upIOModule.ProductType;
            this.ProductCode = (ushort)upIOModule.ProductCode;
            this.UISupport = (upIOModule.UISupport == 1);
            this.SeriesRev =(ushort) upIOModule.ModuleRev;
            this.AddressOffsetOfDataElement = UInt16.MaxValue;	// Fake the value for TCI file. NoOp for CIP file.
        }

        /// <summary>
        /// Reads the same fields from XML attributes, each of which must be present, since
        /// Attribute returns null for a missing one and .Value then throws. ModuleID and UPModuleID
        /// are left as they were.
        /// </summary>
        public override void Initialize(XElement xel)
        {
            UPModuleName = xel.Attribute("name").Value;
            NumberOfInputChannels = Utility.ByteParse(xel.Attribute("NumInputChan").Value);
            NumberOfOutputChannels = Utility.ByteParse(xel.Attribute("NumOutputChan").Value);
            this.SizeOfIOData = Utility.UInt16Parse(xel.Attribute("NumOfConfigByte").Value);
            VendorID = Utility.UInt16Parse(xel.Attribute("VendorID").Value);
            ProductType = Utility.UInt16Parse(xel.Attribute("ProductType").Value);
            ProductCode = Utility.UInt16Parse(xel.Attribute("ProductCode").Value);
            UISupport = (0 != Utility.ByteParse(xel.Attribute("UISupport").Value));
            UInt16 utemp;
            // ModuleRev goes through StringToNumber into a temporary, because a property cannot be
            // passed as an out argument.
            Utility.StringToNumber(xel.Attribute("ModuleRev").Value, out utemp);
            SeriesRev = utemp;
            this.AddressOffsetOfDataElement = UInt16.MaxValue;	// Fake the value for TCI file. NoOp for CIP file.
        }

#region Public services
        public IOObject GetIOObject()
        {
            return up_;
        }
#endregion

#region Public properties
        [Editor(typeof(UPModuleNameTypeEdit), typeof(UITypeEditor))]
        public String UPModuleName { get; set; }

        /// <summary>The controller does not fault when this plug-in module is missing.</summary>
        public bool IsOptionalModule { get; set; }

        [ReadOnly(true)]
        [TypeConverter(typeof(HexTypeConverter))]
        public UInt16 ModuleID { get; set; }

        public byte NumberOfOutputChannels { get; set; }

        public Byte NumberOfInputChannels { get; set; }

        [Obsolete()]
        public byte NumberOfOutputConfigChannels { get; set; }

        [Obsolete()]
        public byte NumberOfInputConfigChannels { get; set; }

        public UInt16 SizeOfIOData { get; set; }

        [ReadOnly(true)]
        public UInt16 VendorID { get; set; }

        public UInt16 ProductType { get; set; }

        public UInt16 ProductCode { get; set; }

        [ReadOnly(true)]
        [TypeConverter(typeof(HexTypeConverter))]
        public UInt16 SeriesRev { get; set; }

        [TypeConverter(typeof(HexTypeConverter))]
        public UInt16 AddressOffsetOfDataElement { get; set; }

        public bool UISupport { get; set; }
        public int UPModuleID { get; set; }
        /// <summary>
        /// Exposes AddressOffsetOfDataElement through the base class's AddressOffset. The attribute
        /// hides the duplicate from property browsing.
        /// </summary>
        [Browsable(false)]
        public override System.UInt16 AddressOffset {
            get {
                return AddressOffsetOfDataElement;
            }
        }
#endregion

#region Equality & HashCode
        /// <summary>
        /// A constant hash gives every instance the same value. This stays consistent with Equals
        /// however the compared fields change.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Compares ModuleID, channel counts, SizeOfIOData, VendorID, ProductType, ProductCode and
        /// SeriesRev. UPModuleName, UISupport, IsOptionalModule, UPModuleID and the address offset
        /// are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            UPIOConfigElement element = obj as UPIOConfigElement;
            if (element == null)
            {
                return false;
            }

            return ((this.ModuleID == element.ModuleID) &&
                (this.NumberOfOutputChannels == element.NumberOfOutputChannels) &&
                (this.NumberOfInputChannels == element.NumberOfInputChannels) &&
                (this.SizeOfIOData == element.SizeOfIOData) &&
                (this.VendorID == element.VendorID) &&
                (this.ProductType == element.ProductType) &&
                (this.ProductCode == element.ProductCode) &&
                (this.SeriesRev == element.SeriesRev));              
        }
#endregion

#region Packet operations
        public override void FromPacket(OptimusReader reader)
        {
            // On a Micro810 controller nothing is read from the packet; only the address offset is
            // reset to 0.
            if (DeviceInfo.Instance.Controller.IsMicro810())
            {
                this.AddressOffsetOfDataElement = 0;
                // This is identical to the device default (hardcoded) setting.
                // This assignment is to replace the earlier overwrite that causes under-flow
            }
            else
            {
                // Seek past the object header
                reader.BaseStream.Seek(up_.GetObjectStructureElement().ConfigurationStructureIndex * 2, System.IO.SeekOrigin.Begin);

                // The read order mirrors ToPacket, 18 bytes in all: ModuleID 2, output channels 1,
                // input channels 1, SizeOfIOData 2, padding 2, then vendor, type, code, revision
                // and offset at 2 bytes each. The seek above treats ConfigurationStructureIndex as
                // a count of 16-bit words, so index 6 starts reading at byte 12.
                this.ModuleID = reader.ReadUInt16();
                this.NumberOfOutputChannels = reader.ReadByte();
                this.NumberOfInputChannels = reader.ReadByte();
                this.SizeOfIOData = reader.ReadUInt16();
                reader.ReadUInt16();    // Padding

                this.VendorID = reader.ReadUInt16();
                this.ProductType = reader.ReadUInt16();
                this.ProductCode = reader.ReadUInt16();
                this.SeriesRev = reader.ReadUInt16();
                this.AddressOffsetOfDataElement = reader.ReadUInt16();
            }
        }

        /// <summary>
        /// Writes the same 18-byte layout that FromPacket reads. The breadcrumb offsets are
        /// writer.Count narrowed to ushort, so the writer must still be below 65536 bytes at both
        /// points.
        /// </summary>
        public override void ToPacket(OptimusWriter writer)
        {
            // Record the offset of the StructureObj 
            fixup_.PickupBreadcrumb(FixupTable.eSubElement.StructureObj, (ushort)writer.Count);

            writer.Add(this.ModuleID);
            writer.Add(this.NumberOfOutputChannels);
            writer.Add(this.NumberOfInputChannels);
            writer.Add(this.SizeOfIOData);
            writer.Add((UInt16) 0); //Padding

            writer.Add(this.VendorID);
            writer.Add(this.ProductType);
            writer.Add(this.ProductCode);
            writer.Add(this.SeriesRev);

            // Record the offset of the ConfigObj 
            fixup_.DropBreadcrumb(FixupTable.eSubElement.ConfigObj, (ushort)writer.Count);
            // Sits 16 bytes after the StructureObj breadcrumb, and its own offset is what the
            // ConfigObj breadcrumb just recorded.
            writer.Add(this.AddressOffsetOfDataElement);
        }
#endregion
    }

    /// <summary>
    /// The editor named by UPModuleName's Editor attribute. Its constructor has no access modifier,
    /// so it is private.
    /// </summary>
    class UPModuleNameTypeEdit : UITypeEditor
    {
        System.Windows.Forms.Design.IWindowsFormsEditorService editorSvc_;

        bool bEscape_;

        UPModuleNameTypeEdit()
            : base()
        {
        }

        /// <summary>
        /// Reports a drop-down edit style for every context.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
    }
}
