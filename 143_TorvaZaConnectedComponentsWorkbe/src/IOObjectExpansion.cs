/*
 * Represents one expansion module as three packet elements (structure, configuration and data),
 * built from a dictionary of named values or from all-zero defaults. Its slot is the low five bits
 * of the config element's ModuleID. Through IConfigDataAccessor it exposes the module's data bytes
 * as a single named config item, which replaces the data element when set. The IsDirtyChanged
 * event uses the same lock-free subscription pattern as ExpansionIOConfig.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Windows.Forms;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.DataAccessor;

    /// <summary>
    /// Equality is by element content. A subclass is used for power supply modules and keeps these
    /// behaviours.
    /// </summary>
    [Serializable]
    public class IOObjectExpansion : IOObject, IConfigDataAccessor
    {
        /// <summary>
        /// Dictionary keys shared with ExpansionIOConfig, which builds the dictionaries passed to
        /// the element constructors.
        /// </summary>
        public const String ConfigKeyModuleID = "ModuleID"; 
        public const String ConfigKeyNumberOfOutputChannels = "NumberOfOutputChannels";
        public const String ConfigKeyNumberOfInputChannels = "NumberOfInputChannels";
        public const String ConfigKeySizeOfIOData = "SizeOfIOData";
        public const String ConfigKeyVendorID = "VendorID";
        public const String ConfigKeyProductType = "ProductType";
        public const String ConfigKeyProductCode = "ProductCode";
        public const String ConfigKeySeriesRev = "SeriesRev";
        public const String ConfigKeyData = "Data";

        private IOObjectStructureElement objectStructureElement_;

        private ExpansionIOConfigElement configElement_;

        private ExpansionIODataElement dataElement_;

        /// <summary>
        /// Backing delegate for IsDirtyChanged, updated only through the CompareExchange loops
        /// below.
        /// </summary>
        private EventHandler isDirtyChangedHandler_;

        /// <summary>
        /// All values are zero, so the ModuleID is 0 and GetSlotID returns 0 until it is set.
        /// FromPacket uses this constructor before filling the elements.
        /// </summary>
        public IOObjectExpansion()
        {
            IDictionary<String, Object> emptyConfigData = GetEmptyConfigData();
            this.objectStructureElement_ = new IOObjectStructureElement(this.FixupTable, IOObjectStructureElement.eIOType.Expansion, 0);
            this.configElement_          = new ExpansionIOConfigElement(this, emptyConfigData);
            this.dataElement_            = new ExpansionIODataElement(this, emptyConfigData);
        }

        /// <summary>
        /// The same dictionary goes to both element constructors, and the structure element shares
        /// this object's FixupTable.
        /// </summary>
        public IOObjectExpansion(IDictionary<String, Object> configData)
        {
            this.objectStructureElement_ = new IOObjectStructureElement(this.FixupTable, IOObjectStructureElement.eIOType.Expansion, 0);
            this.configElement_          = new ExpansionIOConfigElement(this, configData);
            this.dataElement_            = new ExpansionIODataElement(this, configData);
        }

        public IOObjectStructureElement StructElement { get { return objectStructureElement_; } }

        public ExpansionIOConfigElement ConfigElement { get { return configElement_; } }

        public ExpansionIODataElement DataElement { get { return dataElement_; } }

        /// <summary>
        /// The elements are built from the module's config data in the constructor; a property
        /// grid edit goes through SetConfigItemValue. These have nothing more to do.
        /// </summary>
        public override void Initialize()
        {
        }

        public override void Initialize(XElement xel)
        {
        }

        public override void OnPropertyValueChanged(object o, PropertyValueChangedEventArgs e)
        {
        }

        public override IOObjectStructureElement GetObjectStructureElement()
        {
            return this.objectStructureElement_;
        }

        public override PacketElement GetConfigElement()
        {
            return this.configElement_;
        }

        public override PacketElement GetDataElement()
        {
            return this.dataElement_;
        }

        public override void SetObjectStructureElement(IOObjectStructureElement p)
        {
            // Only the index and type are copied into a new element on this object's FixupTable.
            // This keeps fixups tied to this module and not to the table the source was parsed
            // with.
            IOObjectStructureElement newStrucElement = new IOObjectStructureElement(this.FixupTable);
            newStrucElement.ConfigurationStructureIndex = p.ConfigurationStructureIndex;
            newStrucElement.IOObjectType = p.IOObjectType;

            this.objectStructureElement_ = newStrucElement;
        }

        /// <summary>
        /// Uses an as cast, so a PacketElement of any other type sets the field to null.
        /// </summary>
        public override void SetConfigElement(PacketElement p)
        {
            this.configElement_ = p as ExpansionIOConfigElement;
        }

        public override void SetDataElement(PacketElement p)
        {
            this.dataElement_ = p as ExpansionIODataElement;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the structure, config and data elements in that order and stops at the first
        /// difference.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            IOObjectExpansion objExpansion = obj as IOObjectExpansion;

            if (objExpansion == null)
            {
                return false;
            }

            return this.StructElement.Equals(objExpansion.StructElement)
                && this.ConfigElement.Equals(objExpansion.ConfigElement)
                && this.DataElement.Equals(objExpansion.DataElement);
        }

        /// <summary>
        /// Same mask as ExpansionIOConfig.GetSlotID. For example, ModuleID 0x23 gives slot 3.
        /// </summary>
        public override int GetSlotID()
        {
            return this.configElement_.ModuleID & 31;
        }

        /// <summary>
        /// Every key is present with zero or an empty byte array, so the element constructors find
        /// every key.
        /// </summary>
        private IDictionary<String, Object> GetEmptyConfigData()
        {
            IDictionary<String, Object> configData = new Dictionary<String, Object>();
            configData.Add(ConfigKeyModuleID,                   0);
            configData.Add(ConfigKeyNumberOfOutputChannels,     0);
            configData.Add(ConfigKeyNumberOfInputChannels,      0);
            configData.Add(ConfigKeySizeOfIOData,               0);
            configData.Add(ConfigKeyVendorID,                   0);
            configData.Add(ConfigKeyProductType,                0);
            configData.Add(ConfigKeyProductCode,                0);
            configData.Add(ConfigKeySeriesRev,                  0);
            configData.Add(ConfigKeyData, new byte[0]);
            return configData;
        }

        /// <summary>
        /// Lock-free add and remove that retry until CompareExchange sees the delegate it started
        /// from.
        /// </summary>
        public event EventHandler IsDirtyChanged
        {
            add
            {
                EventHandler handler = this.isDirtyChangedHandler_;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.isDirtyChangedHandler_, value2, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler handler = this.isDirtyChangedHandler_;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.isDirtyChangedHandler_, value2, handler2);
                }
                while (handler != handler2);
            }
        }

		/// <summary>
		/// Only the one item name is known; it returns the data element's bytes, and any other name
		/// gives null.
		/// </summary>
		public object GetConfigItemValue(string name)
		{
			if (name == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED")
			{
                return this.dataElement_.Data;
			}
		return null;
		}

		/// <summary>
		/// The value must be a byte array under the known name. Any other name or type returns
		/// FAILED. A null value under that name throws NullReferenceException at GetType.
		/// </summary>
		public int SetConfigItemValue(string name, object newData)
		{
			int ret = (int)ConfigValidationResult.CONFIG_VALIDATION_RESULT_SUCCEED;
			if (name == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED" && newData.GetType() == typeof(byte[]))
			{
				byte[] data = newData as byte[];
                if (data != null)
                {
                    Dictionary<String, Object> configData = new Dictionary<string, object>();
                    // A new data element is built and replaces the old one. The size is in 16-bit
                    // words, so 8 bytes give 4.
                    configData.Add(ConfigKeySizeOfIOData, data.Length / 2);
                    configData.Add(ConfigKeyData, data);


                    ExpansionIODataElement eb10Data = new ExpansionIODataElement(this, configData);

                    this.SetDataElement(eb10Data);
                }
				else
				{
					ret = (int)ConfigValidationResult.CONFIG_VALIDATION_RESULT_FAILED_WRONGVALUE;
				}
			}
			else
			{
				ret = (int)ConfigValidationResult.CONFIG_VALIDATION_RESULT_FAILED;
			}
			return ret;
		}

		/// <summary>
		/// A single item at key 0, the same name the get and set methods accept.
		/// </summary>
		public SortedList<int, string> GetConfigItemNameList() 
		{
			SortedList<int, string> nameList = new SortedList<int, string>();
			nameList.Add(0, "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
			return nameList;
		}

		/// <summary>
		/// Uses the runtime type, so a power supply module reports its own class name.
		/// </summary>
		public string ConfigObjectName
		{
			get { return this.GetType().ToString(); }
		}

		/// <summary>
		/// byte[] for the single known item, null for any other name.
		/// </summary>
		public Type GetConfigItemType(string name)
		{
			if (name == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED") return typeof(byte[]);
			return null;
		}

    }
}
