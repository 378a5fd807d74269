/*
 * Holds a controller's I/O configuration as an ordered list of I/O objects and converts it to and
 * from a binary packet. EmbeddedIO, SetEmbeddedIO and the property callback expect the embedded
 * object at index 0. FromPacket rebuilds the list from a header of three UInt16 counts, then one
 * structure element per object, then each object's config and data elements. ToPacket writes the
 * same sections back in list order. AddUPModule, DeleteUPModule and FindModule locate
 * universal-port (UP) modules through the module ID that GetModuleID packs from type and slot, and
 * keep NumberOfUPModules in step with the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using System.Diagnostics.CodeAnalysis;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [global::System.Serializable]
    [TypeVersion("1.0")]
    public class IOConfig : CIPFile
    {
        /// <summary>
        /// Gets a unique module id by type and slot.
        /// </summary>
        /// <remarks>
        /// For example, UP module in slot 1 the module id is 0x42.
        /// </remarks>
        /// <param name="eType">indicates the type of the module</param>
        /// <param name="slot">indicates the slot that the module occupy</param>
        public static UInt16 GetModuleID(IOObjectStructureElement.eIOType eType, uint slot)
        {
            // Packs the type above bit 5 and slot + 1 into the low five bits, then keeps only the
            // low byte; for example a type value of 2 and slot 1 give (2 << 5) | 2 = 0x42. Slot +
            // 1 stays inside the low five bits only for slots 0 to 30, and type values above 7
            // lose their high bits to the mask.
            uint guid = (((uint)eType) << 5) | (slot + 1);
            return (UInt16)(guid & 0xFF);
        }

        /// <summary>
        /// Configuration of IO
        /// </summary>
        private List<IOObject> ioConfigs_ = new List<IOObject>();

        /// <summary>
        /// Indicates the current baud rate of expansion IO which can be modified in device configuration environment.
        /// </summary>
        public enum eExpansionIOBaudRate
        {
            /// <summary>
            /// The maximum value of the device it can bear.
            /// </summary>
            MaximumPossible,

            _125Kbps,

            _250Kbps,

            _500Kbps,

            _1Mbps,

            _2Mbps,

            _4Mbps,

            _8Mbps,

            _16Mbps,
        }

        public IOConfig()
            : base(322, 255u)
        {
            NumberOfExpansionObjects = 0;
            NumberOfUPModules = 0;
            // Enum members have the implicit values 0 through 8 in declaration order, so _16Mbps
            // is stored as 8 and MaximumPossible as 0.
            ExpansionIOBaudRate = (UInt16)eExpansionIOBaudRate._16Mbps;

            // EmbeddedIO reads index 0, so the embedded object has to be the first one added.
            ioConfigs_.Add(new IOObjectEmbedded());
        }

        public IOConfig(List<IOObject> objs)
            : base(322, 255u)
        {
            // The caller's objects are appended in the given order; nothing checks that the first
            // one is embedded, which EmbeddedIO and SetEmbeddedIO assume.
            ioConfigs_.AddRange(objs);

            // UniversalIO returns null rather than an empty collection when no UP object is
            // present, so that case also ends with a count of 0.
            if (UniversalIO == null)
            {
                NumberOfUPModules = 0;
            }
            else
            {
                NumberOfUPModules = (UInt16)UniversalIO.Count;
            }

            // Expansion objects are not counted from the list; the count starts at 0 whatever objs
            // holds.
            NumberOfExpansionObjects = 0;
        }

        /// <summary>
        /// ReadOnly only affects the property grid; the value is still set by the constructors,
        /// FromPacket and the UP add and delete methods, and FromPacket uses it to size the object
        /// list.
        /// </summary>
        [ReadOnly(true)]
        public UInt16 NumberOfExpansionObjects { get; set; }

        [ReadOnly(true)]
        public UInt16 NumberOfUPModules { get; set; }

        /// <summary>
        /// Holds an eExpansionIOBaudRate ordinal as a raw number; nothing here checks that the
        /// value is a defined member.
        /// </summary>
        public UInt16 ExpansionIOBaudRate { get; set; }

        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public IOObjectEmbedded EmbeddedIO
        {
            get
            {
                // Returns null when index 0 is not an IOObjectEmbedded, and throws if the list is
                // empty.
                return ioConfigs_[0] as IOObjectEmbedded;
            }
        }

        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public GenericCollectionTypeDescriptor<IOObject> UniversalIO
        {
            get
            {
                // Filters by the structure element's IOObjectType rather than by CLR type.
                IEnumerable<IOObject> collection = from el in ioConfigs_
                                                   where el.GetObjectStructureElement().IOObjectType == (uint)IOObjectStructureElement.eIOType.UP
                                                   select el;

                if (collection.Count() > 0)
                {
                    // The descriptor wraps a new list, so adding or removing items through it does
                    // not change ioConfigs_, though the objects themselves are shared.
                    return new GenericCollectionTypeDescriptor<IOObject>(new List<IOObject>(collection));
                }

                return null;
            }
        }

        public override void Initialize(TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.ICIPGui cipGui)
        {
            // Register the property values change callback functions
            List<string> propertyList = new List<string>();
            // These labels are the ones OnPropertyValueChanged checks; a label added to one place
            // needs adding to the other.
            propertyList.Add("NumberOfInputFilterConfigurationGroups");
            propertyList.Add("UPModuleName");
            cipGui.RegisterChangedCallback(propertyList);

            // Each object, the embedded one included, is initialized after the callbacks are
            // registered.
            foreach (IOObject oneIOObject in ioConfigs_)
            {
                oneIOObject.Initialize();
            }
        }

        public override void OnPropertyValueChanged(
            object o, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            // Only the two labels registered in Initialize are handled; any other change is
            // ignored.
            if (e.ChangedItem.Label == "NumberOfInputFilterConfigurationGroups")
            {
                // handle the embedded io
                (ioConfigs_[0]).OnPropertyValueChanged(o, e);
            }
            else if (e.ChangedItem.Label == "UPModuleName")
            {
                // The edited property's parent is a UP module's config element, which leads back
                // to its owning module, so the change reaches the right one of several UP modules.
                UPIOConfigElement el = e.ChangedItem.Parent.Value as UPIOConfigElement;

                // handle the UP module
                el.GetIOObject().OnPropertyValueChanged(o, e);
            }
        }

        /// <summary>
        /// Gets download info from current Cip Object.
        /// </summary>
        /// <param name="uploadDownloadType">either upload or download</param>
        /// <returns>UploadDownloadInfo object</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.Download)
            {
                // Both directions pass a one-GUID list and the same number 11; only the direction
                // and the GUID differ.
                return new UploadDownloadInfo(eUploadDownload.Download, new System.Collections.Generic.List<Guid>() { SuperTDBConstants.GUID_Download }, 11);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new System.Collections.Generic.List<Guid>() { SuperTDBConstants.GUID_Upload }, 11);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "obj")]
        public override int GetHashCode()
        {
            // Every instance returns the same hash, which stays consistent with Equals even though
            // Equals compares mutable fields; hashed collections put all IOConfig objects in one
            // bucket.
            return 0;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "obj")]
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            bool isEquals = false;
            // The base class comparison runs first; the IOConfig fields are compared only when it
            // succeeds.
            if (base.Equals(obj))
            {
                IOConfig otherConfig = obj as IOConfig;
                if (null != otherConfig)
                {
                    // SequenceEqual compares the object lists element by element in order using
                    // each object's Equals, so the same modules in a different order are unequal.
                    isEquals = this.NumberOfExpansionObjects == otherConfig.NumberOfExpansionObjects &&
                               this.NumberOfUPModules == otherConfig.NumberOfUPModules &&
                               this.ExpansionIOBaudRate == otherConfig.ExpansionIOBaudRate &&
                               this.ioConfigs_.SequenceEqual(otherConfig.ioConfigs_); 
                }
            }

            return isEquals;
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_IOConfig;
        }

        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            OptimusReader reader = new OptimusReader(ms);

            // Packet header: three UInt16 values in this order, matching the first three writes in
            // ToPacket.
            this.NumberOfExpansionObjects = reader.ReadUInt16();
            this.NumberOfUPModules = reader.ReadUInt16();
            this.ExpansionIOBaudRate = reader.ReadUInt16();

            // For example 0 expansion objects and 2 UP modules give 1 + 0 + 2 = 3 structure
            // elements to read.
            int cnt = 1 /* embedded io is a singleton */ + NumberOfExpansionObjects + NumberOfUPModules;
            // The list is cleared before reading, so an exception partway through leaves it
            // holding only the objects built so far.
            ioConfigs_.Clear();
            for (int i = 0; i < cnt; i++)
            {
                IOObjectStructureElement el = new IOObjectStructureElement(new FixupTable());
                el.FromPacket(reader);

                IOObject oneObject = null;
                switch (el.IOObjectType)
                {
                    case (ushort)IOObjectStructureElement.eIOType.Embedded:
                        oneObject = new IOObjectEmbedded();
                        break;
                    case (ushort)IOObjectStructureElement.eIOType.UP:
                        oneObject = new IOObjectUP(0, null);
                        break;
                    // Only the Embedded and UP types create an object; every other type, Expansion
                    // included, reaches the throw below.
                    default:
                        break;
                }

                if (null != oneObject)
                {
                    oneObject.SetObjectStructureElement(el);
                    ioConfigs_.Add(oneObject);
                }
                else
                {
                    throw new NullReferenceException("Bad data in offline file");
                }
            }

            // Second section: for each object, in the order its structure element was read, its
            // config element, then its data element only when the config's AddressOffset is above
            // zero.
            foreach (IOObject oneObject in ioConfigs_)
            {
                PacketElement configEl = oneObject.GetConfigElement();
                configEl.FromPacket(reader);
                if (configEl.AddressOffset > 0)
                {
                    PacketElement dataEl = oneObject.GetDataElement();
                    dataEl.FromPacket(reader);
                }
            }
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            OptimusWriter writer = new OptimusWriter();

            writer.Add(this.NumberOfExpansionObjects);
            writer.Add(this.NumberOfUPModules);
            writer.Add(this.ExpansionIOBaudRate);
            // All structure elements are written before any config or data element, giving the
            // same section order FromPacket reads.
            foreach (IOObject oneObject in ioConfigs_)
            {
                // Clearing the fixup table before the structure element is written drops entries
                // left from an earlier ToPacket call.
                oneObject.FixupTable.Clear();

                oneObject.GetObjectStructureElement().ToPacket(writer); 
            }

            foreach (IOObject oneObject in ioConfigs_)
            {
                oneObject.GetConfigElement().ToPacket(writer);
                // The data element is written for every object regardless of AddressOffset.
                oneObject.GetDataElement().ToPacket(writer); 

                // Fixup is handed the writer only after this object's config and data elements
                // have been added to it.
                oneObject.Fixup(writer);
            }

            // Hack it, maybe this is not necessary for all cases
            FileSize = (uint)writer.Count;

            // FileSize now equals the length of the returned array.
            return writer.Data.ToArray();
        }

        /// <summary>
        /// Add a UP module.
        /// <para>Don't add a unknown UP module which it's productType and productCode are all zero.</para>
        /// </summary>
        /// <param name="upModule">a UP module which knows its slot position</param>
        public void AddUPModule(IOObjectUP upModule)
        {
            // Inverse of GetModuleID for the slot part: a module ID of 0x42 keeps 0x02 in its low
            // five bits, so mid is 2 and slot is 1.
            int mid = upModule.ConfigElement.ModuleID & 0x1F;   /* The first 5 bits are counting from 1 to 31 */
            int slot = mid - 1;

            // Any module already in the slot is removed before the unknown-module check, so adding
            // an unknown module still empties that slot.
            if (FindModule(IOObjectStructureElement.eIOType.UP, slot) != null)
            {
                DeleteUPModule(slot);
            }

            if (IsUnknownModule(upModule))
            {
                return;
            }

            bool inserted = false;
            // Inserts before the first object whose GetSlotID() - 1 exceeds the new slot, and
            // appends when none does; the loop breaks right after Insert because enumerating the
            // changed list further would throw.
            foreach (IOObject oneObject in ioConfigs_)
            {
                if (slot < oneObject.GetSlotID() - 1)
                {
                    ioConfigs_.Insert(ioConfigs_.IndexOf(oneObject), upModule);
                    inserted = true;
                    break;
                }
            }

            if (!inserted)
            {
                ioConfigs_.Add(upModule);
            }

            // This method and DeleteUPModule keep the count in step with the list.
            NumberOfUPModules++;
        }

        private static bool IsUnknownModule(IOObjectUP upModule)
        {
            // A module counts as unknown only when product type and product code are both zero;
            // one nonzero field is enough for it to be added.
            return (upModule.ConfigElement.ProductType == 0) &&
                (upModule.ConfigElement.ProductCode == 0);
        }

        public void AddUPModule(int slot, IUPModule upModule)
        {
            // The slot is cast to ushort; the other overload takes the slot from the new object's
            // ConfigElement.ModuleID, not from this argument.
            IOObjectUP newIO = new IOObjectUP((ushort)slot, upModule);
            AddUPModule(newIO);
        }

        public void DeleteUPModule(int slot)
        {
            // Removes only the first module whose ID matches; nothing happens when the slot is
            // empty.
            IOObject foundObject = FindModule(IOObjectStructureElement.eIOType.UP, slot);
            if (null != foundObject)
            {
                ioConfigs_.Remove(foundObject);
                NumberOfUPModules--;
            }
        }
        
        /// <summary>
        /// Finds the <see cref="IOObject"/> with the given type and slot. 
        /// </summary>
        /// <param name="type"><see cref="IOObjectStructureElement.eIOType"/></param>
        /// <param name="slot">The slot. -1 represents expansion io</param>
        /// <returns>the <see cref="IOObject"/> that matches the type and slot</returns>
        public IOObject FindModule(IOObjectStructureElement.eIOType type, int slot)
        {
            // Only the UP type is searched; any other type returns null.
            if (type == IOObjectStructureElement.eIOType.UP)
            {
                foreach (IOObject oneModule in ioConfigs_)
                {
                    IOObjectUP upModule = oneModule as IOObjectUP;
                    if (upModule != null && upModule.ConfigElement != null)
                    {
                        UInt16 moduleID = upModule.ConfigElement.ModuleID;
                        // Matches on the full module ID, type bits included, as computed by
                        // GetModuleID.
                        if (moduleID == GetModuleID(IOObjectStructureElement.eIOType.UP, (uint)slot))
                        {
                            return upModule;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Orders UP objects first, then expansion, then embedded last; null objects sort before
        /// all others, and source types other than Embedded and Expansion are compared as UP.
        /// </summary>
        internal int CompareModuleBySlot(IOObject source, IOObject target)
        {
            if (source == null)
            {
                if (target == null)
                {
                    return 0;
                }

                return -1;
            }

            if (target == null)
            {
                return 1;
            }

            IOObjectStructureElement.eIOType sourceType = (IOObjectStructureElement.eIOType)source.GetObjectStructureElement().IOObjectType;
            IOObjectStructureElement.eIOType targetType = (IOObjectStructureElement.eIOType)target.GetObjectStructureElement().IOObjectType;

            if (sourceType == IOObjectStructureElement.eIOType.Embedded)
            {
                if (targetType != IOObjectStructureElement.eIOType.Embedded)
                {
                    return 1;
                }

                return 0;
            }

            if (sourceType == IOObjectStructureElement.eIOType.Expansion)
            {
                if (targetType == IOObjectStructureElement.eIOType.Embedded)
                {
                    return -1;
                }

                if (targetType == IOObjectStructureElement.eIOType.UP)
                {
                    return 1;
                }

                return 0;
            }

            if (targetType == IOObjectStructureElement.eIOType.Embedded)
            {
                return -1;
            }

            if (targetType == IOObjectStructureElement.eIOType.Expansion)
            {
                return -1;
            }

            UPIOConfigElement sourceEl = source.GetConfigElement() as UPIOConfigElement;
            UPIOConfigElement targetEl = target.GetConfigElement() as UPIOConfigElement;
            // A UP object without a UPIOConfigElement sorts before those that have one.
            if (sourceEl == null)
            {
                if (targetEl == null)
                {
                    return 0;
                }

                return -1;
            }

            if (targetEl == null)
            {
                return 1;
            }

            // For two UP modules the type bits are equal, so the order follows slot + 1 in the low
            // bits, e.g. 0x41 before 0x42.
            return sourceEl.ModuleID.CompareTo(targetEl.ModuleID);
        }

        /// <summary>
        /// Set the embedded io.
        /// </summary>
        /// <remarks>
        /// When the controller device is reset in project library, we need to reset the embedded io if the
        /// motion controller is changed, it will be worked only when the controller device is created or opened.
        /// </remarks>
        /// <param name="embeddedIO">the embedded io</param>
        public void SetEmbeddedIO(IOObjectEmbedded embeddedIO)
        {
            if (ioConfigs_ != null)
            {
                // Replaces index 0 in place, leaving the rest of the list and the counts
                // untouched; the list must not be empty.
                ioConfigs_[0] = embeddedIO;
            }
        }
    }
}
