using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using SELDALOR.BridgedObjects;
using ZalveLia.Acf.VsxBase.Utility;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// InterruptObject
    /// </summary>
    public class UserInterruptObjects : BridgedInterruptData
    {
        /// <summary>
        /// InterruptGroups
        /// </summary>
        public IEnumerable<string> InterruptGroups
        {
            get
            {
                // Each group appears once, in the order its first type occurs.
                List<string> groups = new List<string>();
                foreach (InterruptType type in this.InterruptTypes)
                {
                    string group = type.GetGroup();
                    if(!groups.Contains(group))
                    {
                        groups.Add(group);
                    }
                }
                return groups;
            }
        }

        /// <summary>
        /// InterruptObject
        /// </summary>
        public UserInterruptObjects()
        {
            // If the bridge does not hold BridgedInterruptData, the lists are left as the base
            // class sets them.
            var value = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.UserInterrupts);

            BridgedInterruptData readValue = value as BridgedInterruptData;
            if (readValue != null)
            {
                this.InterruptList = readValue.InterruptList;
                this.InterruptTypes = readValue.InterruptTypes;
                this.PouList = readValue.PouList;
            }
        }

        /// <summary>
        /// ReadUserIterrupt
        /// </summary>
        public bool ReadUserIterrupt()
        {
            bool retStatus = false;
            try
            {
                // Evaluation short-circuits: a later read runs only if the earlier ones returned
                // true.
                if (this.ReadInstanceOfInterrupts() && this.ReadInterruptTypes() && this.ReadPOUList())
                {
                    retStatus = true;
                }
            }
            catch
            {
                // Any exception from the reads is replaced by a bare ArgumentException, and the
                // original exception is not kept as the inner exception.
                throw new ArgumentException();
            }
            return retStatus;
        }

        public bool ReadInstanceOfInterrupts()
        {
            bool retStatus = false;
            return retStatus;
        }
        public bool ReadInterruptTypes()
        {
            bool retStatus = false;
            return retStatus;
        }
        public bool ReadPOUList()
        {
            bool retStatus = false;
            return retStatus;
        }
        public bool ApplyData()
        {
            return true;
        }

        /// <summary>
        /// InterruptTypeNameOf
        /// </summary>
        public string InterruptTypeNameOf(InterruptEntry entry)
        {
            InterruptType type = this.InterruptTypeOf(entry);
            if(type!=null)
            {
                return type.Name;
            }
            // Returns an empty string, not null, when the entry has no known type.
            return "";
        }

        /// <summary>
        /// PouNameAssignedTo
        /// </summary>
        public string PouNameAssignedTo(InterruptEntry entry)
        {
            PouEntry pou = this.PouAssignedTo(entry);
            if(pou!= null)
            {
                return pou.Name;
            }
            // Returns an empty string, not null, when no program is assigned.
            return "";
        }

        /// <summary>
        /// GetSpecificTypeEntryList
        /// </summary>
        public List<InterruptEntry> GetSpecificTypeEntryList(string groupName)
        {
            List<InterruptEntry> specificInterrupt = new List<InterruptEntry>();
            foreach (InterruptEntry entry in this.InterruptList)
            {
                InterruptType type = this.InterruptTypeOf(entry);
                // Entries whose type cannot be resolved are never included.
                if (type != null && type.IsInGroup(groupName))
                {
                    specificInterrupt.Add(entry);
                }
            }

            return specificInterrupt;
        }

        /// <summary>
        /// GetSpecificEntryInstance
        /// </summary>
        public InterruptEntry GetSpecificEntryInstance(int _refInstance)
        {
            // Returns null when no entry has that instance; the first match wins if instances
            // repeat.
            return this.InterruptList.FirstOrDefault(entry => entry.InterruptInstance == _refInstance);
        }

        /// <summary>
        /// GetSpecificTypelist
        /// </summary>
        public List<InterruptType> GetSpecificTypelist(string groupName)
        {
            List<InterruptType> specificTypelist = new List<InterruptType>();
            foreach(InterruptType type in this.InterruptTypes)
            {
                if(type.IsInGroup(groupName))
                {
                    specificTypelist.Add(type);
                }
            }

            return specificTypelist;

        }

        public bool IsPOUUsed(int interruptInstance, long POUid)
        {
            bool isPOUUsed = false;
            foreach (InterruptEntry entry in this.InterruptList)
            {
                // Program numbers are compared, not names. The entry with the given instance is
                // skipped, so an interrupt does not count as a user of its own program. Entries
                // without a resolvable type are ignored.
                if (entry.PouNumber == POUid)
                {
                    var typeEntry = this.InterruptTypeOf(entry);
                    if (typeEntry != null && entry.InterruptInstance != interruptInstance)
                    {
                        isPOUUsed = true;
                    }
                }

            }
            return isPOUUsed;
        }

        public bool IsInterruptUsed(InterruptType type)
        {
            bool isInterruptUsed = false;
            foreach (InterruptEntry entry in this.InterruptList)
            {
                var typeEntry = this.InterruptTypeOf(entry);
                // Types are matched by name, not by reference.
                if (typeEntry != null && typeEntry.Name == type.Name)
                {
                    isInterruptUsed = true;
                }
            }
            return isInterruptUsed;
        }

        /// <summary>
        /// UpdatePrograms
        /// </summary>
        public void UpdatePrograms()
        {
            var value = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.UserInterrupts);

            var readValue = value as BridgedInterruptData;
            // When the bridge holds no interrupt data, both lists are left unchanged.
            if(null == readValue)
            {
                return;
            }

            // Remove all the POUs from the POU list
            this.PouList.Clear();

            // Populate POU list from the CCW program list
            this.PouList.AddRange(readValue.PouList);

            //find POU for the InterruptEntry and assign the POUNumber with the new POUNumber from CCW program list.
            foreach(var item in this.InterruptList)
            {
                // Entries are re-linked by program name, because program numbers can change when
                // the program list is rebuilt. An entry whose name is no longer found keeps its
                // old number, which VerifyUserInterrupt then reports.
                if (!string.IsNullOrEmpty(item.AssignedPou))
                {
                    var POU = this.PouList.Find(data => data.Name == item.AssignedPou);
                    if (null != POU)
                    {
                        if (item.PouNumber != POU.PouNumber)
                        {
                            item.PouNumber = POU.PouNumber;
                        }
                    }
                }
            }
        }

        private bool VerifyUserInterrupt()
        {
            // Refreshes the program numbers first, so the check runs against the current program
            // list.
            this.UpdatePrograms();

            bool valid = true;
            foreach (var entry in this.InterruptList)
            {
                // Continues after the first failure, so every broken link gets its own output
                // line.
                var pou = this.PouList.Find(data => data.PouNumber == entry.PouNumber);
                if (pou == null)
                {
                    VsOutput.PrintToOutputWindow(string.Format(DataAndMetadataRes.UserInterruptInvalidMessage, this.InterruptTypeNameOf(entry)), true);
                    valid = false;
                }
            }
            return valid;
        }

        public void Commit()
        {
            // The result only produces output-window messages; the commit runs whether or not
            // every link is valid.
            this.VerifyUserInterrupt();
            CCWSingleton.Instance.GetCCWBridgeManager().Commit(CCWBridgeManagerConstants.UserInterrupts, this);
        }

        // The page's calls with the project's resource: the program list comes through the bridge, so the resource
        // only names whose programs they are.
        public UserInterruptObjects(ZalveLia.Acf.Control.IAcfResource resource)
            : this()
        {
        }

        public void UpdatePrograms(ZalveLia.Acf.Control.IAcfResource resource)
        {
            this.UpdatePrograms();
        }

        /// <summary>Re-links the entries to their programs by name after programs were renamed or renumbered.</summary>
        public void UpdateProgramsWhenNameChanges(ZalveLia.Acf.Control.IAcfResource resource)
        {
            this.UpdatePrograms();
        }

        public void Commit(ZalveLia.Acf.Control.IAcfResource resource)
        {
            this.Commit();
        }

        /// <summary>The type of the entry, or null when the entry has no known type.</summary>
        public InterruptType GetInterruptType(InterruptEntry entry)
        {
            return this.InterruptTypeOf(entry);
        }
    }
    
    /// <summary>
    /// TrimPotData structure
    /// </summary>
    [System.Serializable()]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class TrimPotData : IPacketElement
    {
        /// <summary>
        /// The ID packs a slot number in bits 8 to 12 and a channel number in bits 0 to 3; bits 4
        /// to 7 and 13 to 15 belong to neither. For example, ID 0x0A03 gives slot 10 and channel 3.
        /// </summary>
        const ushort SLOTID_MASK = 0x1F00;
        const ushort CHANID_MASK = 0x0F;

        /// <summary>
        /// ID
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(HexTypeConverter))]
        public ushort ID
        {
            get;
            set;
        }

        /// <summary>
        /// LowerLimit
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(HexTypeConverter))]
        public ushort LowerLimit
        {
            get;
            set;
        }

        /// <summary>
        /// UpperLimit
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(HexTypeConverter))]
        public ushort UpperLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Value
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(HexTypeConverter))]
        public ushort Value
        {
            get;
            set;
        }

        /// <summary>
        /// TrimPotData Constructor
        /// </summary>
        public TrimPotData()
        {
        }

        /// <summary>
        /// ToPacket
        /// </summary>
        public void ToPacket(OptimusWriter writer)
        {
            // Field order and width must match FromPacket: four 16-bit values, eight bytes in all.
            writer.Add(ID);
            writer.Add(LowerLimit);
            writer.Add(UpperLimit);
            writer.Add(Value);
        }

        /// <summary>
        /// FromPacket
        /// </summary>
        public void FromPacket(OptimusReader reader)
        {
            ID = reader.ReadUInt16();
            LowerLimit = reader.ReadUInt16();
            UpperLimit = reader.ReadUInt16();
            Value = reader.ReadUInt16();
        }

        /// <summary>
        /// Returns the ChannelID portion of the trim pot's ID
        /// </summary>
        /// <param name="trimPotID">The trim pot's ID</param>
        /// <returns>The ChannelID portion of the trim pot's ID</returns>
        public static byte GetChannelID(ushort trimPotID)
        {
            // Only the low four bits are kept, so the channel is always 0 to 15.
            return (byte) (trimPotID & CHANID_MASK);
        }

        /// <summary>
        /// Returns the SlotID portion of the trim pot's ID
        /// </summary>
        /// <param name="trimPotID">The trim pot's ID</param>
        /// <returns>The SlotID portion of the trim pot's ID</returns>
        public static byte GetSlotID(ushort trimPotID)
        {
            // Masks first, then shifts, so the result always fits in five bits (0 to 31). For
            // example, 0x1F05 gives 0x1F, which is 31.
            return (byte)((trimPotID & SLOTID_MASK)>>8);
        }

        /// <summary>
        /// GetHashCode 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equals 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // If both are the same instance, return true
            if(Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // If the other object is null or not a TrimPotData, return false
            TrimPotData other = obj as TrimPotData;
            if ((other == null))
            {
                return false;
            }

            // Check equality of each value type member
          return (ID == other.ID &&
                  LowerLimit == other.LowerLimit &&
                  UpperLimit == other.UpperLimit &&
                  Value == other.Value);
        }        
    }

    /// <summary>
    /// Structure for defining the Hard Fault Layout
    /// </summary>
    [System.Serializable()]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public struct HardFaultInformation
    {
        /// <summary>
        /// Controller Mode
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Controller Mode")]
        [ReadOnly(true)]
        public UInt16 ControllerMode { get; set; }

        /// <summary>
        /// Index of Hard Fault
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Index Of Hard Fault")]
        [ReadOnly(true)]
        public UInt16 IndexOfHardFault { get; set; }

        /// <summary>
        /// Fault Code
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Fault Code")]
        [ReadOnly(true)]
        public UInt16 FaultCode { get; set; }

        /// <summary>
        /// Test ID
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Test ID")]
        [ReadOnly(true)]
        public UInt16 TestID { get; set; }

        /// <summary>
        /// Fault Source
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Fault Source")]
        [ReadOnly(true)]
        public byte FaultSource { get; set; }

        /// <summary>
        /// New Error Flag
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("New Error Flag")]
        [ReadOnly(true)]
        public byte NewErrorFlag { get; set; }

        /// <summary>
        /// Fault Address
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Fault Address")]
        [ReadOnly(true)]
        public UInt32 FaultAddress { get; set; }       

        /// <summary>
        /// System Stack Pointer
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("System Stack Pointer")]
        [ReadOnly(true)]
        public UInt32 SystemStackPointer { get; set; }       

        /// <summary>
        /// Free Form Area
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Free Form Area")]
        [ReadOnly(true)]
        public UInt64 FreeFormArea { get; set; }
        
        /// <summary>
        /// Boot Reset Reason
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Boot Reset Reason")]
        [ReadOnly(true)]
        public byte BootResetReason { get; set; }

        /// <summary>
        /// Boot Watchdog Reset Occured
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("Boot Watchdog Reset Occured")]
        [ReadOnly(true)]
        public byte BootWatchdogResetOccured { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        [Category("Hard Fault Information")]
        [Description("CRC")]
        [ReadOnly(true)]
        public UInt16 CRC { get; set; }      
    };

    /// <summary>
    /// Structure for defining the Non-Hard Faults Layout
    /// </summary>
    [System.Serializable()]
    public struct NonHardFaultInformation
    {
        /// <summary>
        /// Controller Mode
        /// </summary>
        [Category("Non-Hard Fault Information")]
        [Description("Controller Mode")]
        [ReadOnly(true)]
        public UInt16 ControllerMode { get; set; }

        /// <summary>
        /// Fault Code
        /// </summary>
        [Category("Non-Hard Fault Information")]
        [Description("Fault Code")]
        [ReadOnly(true)]
        public UInt16 FaultCode { get; set; }

        /// <summary>
        /// CRC
        /// </summary>
        [Category("Non-Hard Fault Information")]
        [Description("CRC")]
        [ReadOnly(true)]
        public UInt16 CRC { get; set; }       
    }

    /// <summary>
    /// Fault information
    /// </summary>
    [System.Serializable()]
    [TypeVersionAttribute("1.0")]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class TechnicalSupportFaultLog : CIPFile
    {
        /// <summary>
        /// Hard Faults Array
        /// </summary>
        public HardFaultInformation[] hardFaultInformationLogArray;

        /// <summary>
        /// Non Hard Faults Struct
        /// </summary>
        public NonHardFaultInformation nonHardFaultInformationLog;

        /// <summary>
        /// File instance 314 with a fixed file size of 324 bytes
        /// </summary>
        public TechnicalSupportFaultLog()
            : base(314, 324u)
        {
            ProcessorCatalogNumber = "";
            BootFWVersion = 0;
            OSFWVersion = 0;
            StartIndexForHardFault = 0;
            NumberOfHardFault = 0;
            // Always exactly 10 entries, matching the 10 records FromPacket reads.
            hardFaultInformationLogArray = new HardFaultInformation[10];

            for (int i = 0; i < 10; i++)
            {
                hardFaultInformationLogArray[i].ControllerMode = 0;
                hardFaultInformationLogArray[i].IndexOfHardFault = 0;
                hardFaultInformationLogArray[i].FaultCode = 0;
                hardFaultInformationLogArray[i].TestID = 0;
                hardFaultInformationLogArray[i].FaultSource = 0x00;
                hardFaultInformationLogArray[i].NewErrorFlag = 0x00;
                hardFaultInformationLogArray[i].FaultAddress = 0;
                hardFaultInformationLogArray[i].SystemStackPointer = 0;
                hardFaultInformationLogArray[i].FreeFormArea = 0;
                hardFaultInformationLogArray[i].BootResetReason = 0x00;
                hardFaultInformationLogArray[i].BootWatchdogResetOccured = 0x00;
                hardFaultInformationLogArray[i].CRC = 0;
            }
            nonHardFaultInformationLog.ControllerMode = 0;
            nonHardFaultInformationLog.FaultCode = 0;
            nonHardFaultInformationLog.CRC = 0;
        }

        /// <summary>
        /// Processor Catalog Number
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("Processor Catalog Number")]
        [ReadOnly(true)]
        public string ProcessorCatalogNumber { get; set; }

        /// <summary>
        /// BootFWVersion
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("Boot firmware version")]
        [ReadOnly(true)]
        public UInt16 BootFWVersion { get; set; }

        /// <summary>
        /// OSFWVersion
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("OS firmware version")]
        [ReadOnly(true)]
        public UInt16 OSFWVersion { get; set; }

        /// <summary>
        /// StartIndexForHardFault
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("Start index for hard fault")]
        [ReadOnly(true)]
        public UInt16 StartIndexForHardFault { get; set; }

        /// <summary>
        /// NumberOfHardFault
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("Number of hard fault")]
        [ReadOnly(true)]
        public UInt16 NumberOfHardFault { get; set; }

        /// <summary>
        /// HardFaultInformationLogArray
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("Hard fault infromation")]
        [ReadOnly(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public HardFaultInformation[] HardFaultInformationLogArray { get { return hardFaultInformationLogArray; } }
        
        /// <summary>
        /// NonHardFaultInformationLog
        /// </summary>
        [Category("Technical Support Fault Log")]
        [Description("Non-Hard fault infromation")]
        [ReadOnly(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public NonHardFaultInformation NonHardFaultInformationLog { get { return nonHardFaultInformationLog; } }

        #region Implemented methods
        /// <summary>
        /// Get the Guid associated with this file type
        /// </summary>
        /// <returns>The Guid</returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_TechSupportFaultLog;
        }

        /// <summary>
        /// Constructs blobs to be used as packets to send to Device Services
        /// </summary>
        /// <param name="cmd">The command of the packet</param>
        /// <returns>A byte array containing the new packet</returns>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Initializes an instance of CIPFile from a byte stream
        /// </summary>
        /// <param name="cmd">The command to be handled</param>
        /// <param name="data">The byte stream to create the CIPFile from</param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // The length is checked before any read, so the fixed layout below never runs past the
            // end of the buffer. Null, empty or wrongly sized data throws ArgumentException.
            if ((data == null) || (data.Count() != FileSize))
            {
                throw new ArgumentException();
            }
            MemoryStream stream = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(stream);
            // Layout: a 10-character catalog number, then four 16-bit header fields. Each
            // hard-fault record below takes 30 bytes, 10 records take 300, and the non-hard-fault
            // block takes 6. The total is 18 + 300 + 6 = 324, which matches FileSize only if the
            // ten characters take one byte each.
            ProcessorCatalogNumber = new String(reader.ReadChars(10));
            BootFWVersion = reader.ReadUInt16();
            OSFWVersion = reader.ReadUInt16();
            StartIndexForHardFault = reader.ReadUInt16();
            NumberOfHardFault = reader.ReadUInt16();

            // Always reads exactly 10 records, whatever NumberOfHardFault says. The count and
            // start index are stored but not used to limit the loop.
            for (int i = 0; i < 10; i++)
            {
                // The property returns the array itself, and array elements are variables, so
                // these assignments change the stored structs in place.
                HardFaultInformationLogArray[i].ControllerMode = reader.ReadUInt16();
                HardFaultInformationLogArray[i].IndexOfHardFault = reader.ReadUInt16();
                HardFaultInformationLogArray[i].FaultCode = reader.ReadUInt16();
                HardFaultInformationLogArray[i].TestID = reader.ReadUInt16();
                HardFaultInformationLogArray[i].FaultSource = reader.ReadByte();
                HardFaultInformationLogArray[i].NewErrorFlag = reader.ReadByte();
                HardFaultInformationLogArray[i].FaultAddress = reader.ReadUInt32();
                HardFaultInformationLogArray[i].SystemStackPointer = reader.ReadUInt32();
                HardFaultInformationLogArray[i].FreeFormArea = reader.ReadUInt64();
                HardFaultInformationLogArray[i].BootResetReason = reader.ReadByte();
                HardFaultInformationLogArray[i].BootWatchdogResetOccured = reader.ReadByte();
                HardFaultInformationLogArray[i].CRC = reader.ReadUInt16();
            }
            // Written through the field, because the NonHardFaultInformationLog property returns a
            // copy of the struct. Assigning through it would not change this object.
            nonHardFaultInformationLog.ControllerMode = reader.ReadUInt16();
            nonHardFaultInformationLog.FaultCode = reader.ReadUInt16();
            nonHardFaultInformationLog.CRC = reader.ReadUInt16();
        }

        /// <summary>
        /// GetHashCode 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equals 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {            
            // If both are the same instance, return true
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool bAreEqual = false;

            // If the object passed is not a type of this class and if its members are not equal to this instance, return false.
            if (base.Equals(obj))
            {
                TechnicalSupportFaultLog tslObj = obj as TechnicalSupportFaultLog;
                if (tslObj != null)
                {
                    bAreEqual =
                        ProcessorCatalogNumber == tslObj.ProcessorCatalogNumber &&
                        BootFWVersion == tslObj.BootFWVersion &&
                        OSFWVersion == tslObj.OSFWVersion &&
                        StartIndexForHardFault == tslObj.StartIndexForHardFault &&
                        NumberOfHardFault == tslObj.NumberOfHardFault &&
                        hardFaultInformationLogArray.SequenceEqual(tslObj.hardFaultInformationLogArray) &&
                        nonHardFaultInformationLog.Equals(tslObj.nonHardFaultInformationLog);
                }                
            }
            return bAreEqual;
        }

        /// <summary>        
        /// Get upload download information
        /// </summary>
        /// <param name="uploadDownloadType">uploadDownloadType</param>
        /// <returns>UploadDownloadInfo</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == (eUploadDownload.Upload))
            {
                // Only Upload is described; any other type returns null.
                return new UploadDownloadInfo(uploadDownloadType, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 18);
            }
            return null;
        }
        #endregion
    }

     /// <summary>
    /// Class for conversion between the read bits to the CCW data
    /// </summary>
    [Serializable()]
    public class MotionAxisPhysicalID
    {
        private const int ModuleTypeBitOffset = 13;
        private const int SlotNumberBitOffset = 8;
        private const int AxisTypeBitOffset = 4;
        private const int ChannelNumberBitOffset = 0;

        /// <summary>
        /// Module type
        /// </summary>
        public UInt16 ModuleType
        {
            get;
            set;
        }

        /// <summary>
        /// Slot number
        /// </summary>
        public UInt16 SlotNumber
        {
            get;
            set;
        }
        
        /// <summary>
        /// Axis type
        /// </summary>
        public UInt16 AxisType
        {
            get;
            set;
        }
        
        /// <summary>
        /// Channel number
        /// </summary>
        public UInt16 ChannelNumber
        {
            get;
            set;
        }

        /// <summary>
            /// Constructor for MotionAxisPhysicalID class
            /// </summary>
            /// <param name="physicalID">Input value</param>
        public MotionAxisPhysicalID(UInt16 physicalID)
        {
            this.ID = physicalID;
        }

        /// <summary>
        /// Get or set ID
        /// </summary>
        public UInt16 ID
        {
            get
            {
                return (UInt16)((this.ModuleType << MotionAxisPhysicalID.ModuleTypeBitOffset) | (this.SlotNumber << MotionAxisPhysicalID.SlotNumberBitOffset) | (this.AxisType << MotionAxisPhysicalID.AxisTypeBitOffset) | this.ChannelNumber);
            }

            set
            {
                // Compares against the ID packed from the current parts, so an equal value leaves
                // the parts untouched. In the constructor all parts start at 0, so an input of 0
                // also leaves them at 0.
                if (this.ID != value)
                {
                    // Masks with 0xf, but only three bits remain above bit 13 in a 16-bit value,
                    // so the module type is 0 to 7. For example, 0x2A31 gives module 1, slot 10,
                    // axis type 3 and channel 1.
                    this.ModuleType = (UInt16)((value >> MotionAxisPhysicalID.ModuleTypeBitOffset) & 0xf);
                    this.SlotNumber = (UInt16)((value >> MotionAxisPhysicalID.SlotNumberBitOffset) & 0x001f);
                    this.AxisType = (UInt16)((value >> MotionAxisPhysicalID.AxisTypeBitOffset) & 0x0f);
                    this.ChannelNumber = (UInt16)(value & 0x0f);
                }
            }
        }        
    }

      /// <summary>
    /// FeedbackMotionStatus class for status attributes for a Feedback Only axis
    /// </summary>
    [TypeVersionAttribute("8.0")]
    public class FeedbackMotionStatus : CIPFile, IEquatable<FeedbackMotionStatus>
    {
        #region Private Constant

        #region Byte offsets
        private const int AxisIdByteOffset = 0;
        private const int FlagByteOffset = 2;
        private const int AxisStateInnerByteOffset = 0;
        private const int ErrorIdByteOffset = 4;
        private const int ActualPositionByteOffset = 8;
        private const int ActualVelocityByteOffset = 12;
        #endregion

        #region Bit offsets
        private const int AxisErrorFlagBitOffset = 15;
        private const int ConstantVelocityFlagBitOffset = 10;
        private const int AcceleratingFlagBitOffset = 9;
        private const int DeceleratingFlagBitOffset = 8;
        #endregion

        #endregion

        /// <summary>
        /// Constructor for FeedbackMotionStatus class
        /// </summary>
        /// <param name="fileInstance">File instance id</param>
        public FeedbackMotionStatus(ushort fileInstance)
            : base(fileInstance, 24u)
        {
            this.AxisId = 0;
            this.AxisErrorFlag = false;
            this.ConstantVelocityFlag = false;
            this.AcceleratingFlag = false;
            this.DeceleratingFlag = false;
            this.AxisState = 0;
            this.ErrorId = 0;
            this.ActualPosition = 0.0f;
            this.ActualVelocity = 0.0f;
        }
        
        #region Instance Properties        
        /// <summary>
        /// Gets or sets Axis ID
        /// </summary>
        public UInt16 AxisId 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets the axis is in error flag
        /// </summary>
        public bool AxisErrorFlag 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets the axis is in constant velocity flag
        /// </summary>
        public bool ConstantVelocityFlag 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets the axis is in accelerating flag
        /// </summary>
        public bool AcceleratingFlag
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets a value indicating whether the axis is in decelerating flag
        /// </summary>
        public bool DeceleratingFlag 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets the axis state
        /// </summary>
        public SELDALOR.Micro800.Motion.MotionControl AxisState 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets a value indicating the axis error identification
        /// </summary>
        public ushort ErrorId 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets a value indicating the actual axis position
        /// </summary>
        public float ActualPosition 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Gets or sets a value indicating the actual axis velocity
        /// </summary>
        public float ActualVelocity
        {
            get; 
            set; 
        }
        #endregion

        /// <summary>
        /// Returns an instance of a CIP file's associated upload/download information
        /// </summary>
        /// <param name="uploadDownloadType">The type of upload/download service being used</param>
        /// <returns>An instance of IUploadDownloadInfo constructed with the file's upload/download information</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Upload)
            {
                // Only Upload is described; any other type returns null.
                return new UploadDownloadInfo(uploadDownloadType, new List<Guid>() { SuperTDBConstants.GUID_Upload }, 25);
            }

            return null;
        }

        /// <summary>
        /// Initializes an instance of CIPFile from a byte stream
        /// </summary>
        /// <param name="cmd">The command to be handled</param>
        /// <param name="data">The byte stream to create the CIPFile from</param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // The packet is big-endian, while BitConverter reads in machine order. Each value is
            // therefore read and then swapped. There is no length check: null data throws
            // ArgumentNullException, and data shorter than 16 bytes throws from BitConverter.
            // Bytes 6 and 7 are not read.
            this.AxisId = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, AxisIdByteOffset));                                    

            // After the swap, bit 15 is the error flag, bit 10 constant velocity, bit 9
            // accelerating and bit 8 decelerating.
            UInt16 flags = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, FlagByteOffset));            
            this.AxisErrorFlag = BitMath.BitIsSet(flags, AxisErrorFlagBitOffset);
            this.ConstantVelocityFlag = BitMath.BitIsSet(flags, ConstantVelocityFlagBitOffset);
            this.AcceleratingFlag = BitMath.BitIsSet(flags, AcceleratingFlagBitOffset);
            this.DeceleratingFlag = BitMath.BitIsSet(flags, DeceleratingFlagBitOffset);
            // Byte 0 of GetBytes is the low byte on a little-endian machine, so the axis state is
            // taken from bits 0 to 7 of the swapped flags.
            this.AxisState = (SELDALOR.Micro800.Motion.MotionControl)Convert.ToUInt16(BitConverter.GetBytes(flags)[AxisStateInnerByteOffset]);

            this.ErrorId = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, ErrorIdByteOffset));
            this.ActualPosition = BigEndian.SwapSingle(BitConverter.ToSingle(data, ActualPositionByteOffset));
            this.ActualVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, ActualVelocityByteOffset));            
        }

        /// <summary>
        /// Constructs blobs to be used as packets to send to Device Services
        /// </summary>
        /// <param name="cmd">The command of the packet</param>
        /// <returns>A byte array containing the new packet</returns>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get the Guid associated with this file type.
        /// </summary>
        /// <returns>The Guid</returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_CIPFBMotionStatus;
        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Determines whether an instance of this class equals the other instance of the same class type.
        /// </summary>
        /// <param name="other">The instance of this class to compare with</param>
        /// <returns>True or false from the comparison</returns>
        public bool Equals(FeedbackMotionStatus other)
        {
            if (other == null)
            {
                return false;
            }

            bool areEqual = this.AxisId == other.AxisId &&
                            this.AxisErrorFlag == other.AxisErrorFlag &&
                            this.ConstantVelocityFlag == other.ConstantVelocityFlag &&
                            this.AcceleratingFlag == other.AcceleratingFlag &&
                            this.DeceleratingFlag == other.DeceleratingFlag &&
                            this.AxisState == other.AxisState &&
                            this.ErrorId == other.ErrorId &&
                            Math.Abs(this.ActualPosition - other.ActualPosition) < float.Epsilon &&
                            Math.Abs(this.ActualVelocity - other.ActualVelocity) < float.Epsilon;

            return areEqual;
        }

        /// <summary>
        /// Determines whether an instance of this class equals the other instance of the same class type.
        /// </summary>
        /// <param name="obj">The instance of this class to compare with</param>
        /// <returns>True or false from the comparison</returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null))
            {
                return false;
            }

            // If both are the same instance, return true
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a derived class never equals this
            // one here.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            return this.Equals(obj as FeedbackMotionStatus);
        }
    }    
}
