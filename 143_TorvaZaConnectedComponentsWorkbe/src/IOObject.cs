/*
 * Defines an abstract I/O object that exposes a structure element, a configuration packet element
 * and a data packet element through get and set pairs, and owns a fixup table it can apply to an
 * OptimusWriter. IOObjectUP fills this contract with UP elements built from a slot and a module.
 * It also exposes its data bytes to a generic config-data accessor under one fixed item name. Two
 * property-grid converters follow: one shows a collection by its ConvertName, and the other turns
 * a calibration element into a "Multiplier/OffsetValue" string and parses it back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable, TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public abstract class IOObject
    {
        /// <summary>
        /// Created once for each object and exposed read-only; the structure elements built in
        /// IOObjectUP are given this same table.
        /// </summary>
        private FixupTable fixup_ = new FixupTable();

        public IOObject()
        {
        }

        public FixupTable FixupTable
        {
            get { return fixup_; }
        }

        /// <summary>
        /// Delegates entirely to the table's own Fixup on the given writer.
        /// </summary>
        public void Fixup(OptimusWriter writer)
        {
            fixup_.Fixup(writer);
        }

        #region Abstract methods

        public abstract void OnPropertyValueChanged(object o, PropertyValueChangedEventArgs e);

        /// <summary>
        /// Each Get/Set pair lets callers read or replace one of the three elements; the
        /// implementation decides whether a replacement is stored as given or copied.
        /// </summary>
        public abstract IOObjectStructureElement GetObjectStructureElement();
        public abstract PacketElement GetConfigElement();
        public abstract PacketElement GetDataElement();
        public abstract void SetObjectStructureElement(IOObjectStructureElement p);
        public abstract void SetConfigElement(PacketElement p);
        public abstract void SetDataElement(PacketElement p);

        public abstract void Initialize();

        public abstract void Initialize(XElement xel);
        public abstract int GetSlotID();

        #endregion
    }
	
    [Serializable, TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class IOObjectUP : IOObject, SELDALOR.DataAccessor.IConfigDataAccessor
    {
        private IOObjectStructureElement objectStructureElement_;
        private UPIOConfigElement configElement_;
        private UPIODataElement dataElement_;

        public IOObjectUP()
        {
            // The parameterless form uses slot 0 and no module for both packet elements.
            ushort s = 0;

            objectStructureElement_ = new IOObjectStructureElement(this.FixupTable, IOObjectStructureElement.eIOType.UP, 0);
            configElement_ = new UPIOConfigElement(this, s, null);
            dataElement_ = new UPIODataElement(this,s, null);
        }

        public IOObjectUP(ushort slot, IUPModule upModule)
        {
            // The structure element is always created with type UP and a last argument of 0,
            // whatever slot is given; only the packet elements receive the slot and the module.
            objectStructureElement_ = new IOObjectStructureElement(this.FixupTable, IOObjectStructureElement.eIOType.UP, 0);
            configElement_ = new UPIOConfigElement(this, slot, upModule);
            dataElement_ = new UPIODataElement(this, slot, upModule);
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public IOObjectStructureElement StructElement
        {
            get { return objectStructureElement_; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public UPIOConfigElement ConfigElement
        {
            get { return configElement_; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public UPIODataElement DataElement
        {
            get { return dataElement_; }
        }

        #region Overridden methods

        /// <summary>
        /// Property-grid edits, XML initialisation and plain initialisation do nothing for this
        /// type.
        /// </summary>
        public override void OnPropertyValueChanged(object o, PropertyValueChangedEventArgs e)
        {
        }

        public override void Initialize(XElement xel)
        {
        }

        public override void Initialize()
        {
        }
 
        public override IOObjectStructureElement GetObjectStructureElement()
        {
            return objectStructureElement_;
        }
        public override PacketElement GetConfigElement()
        {
            return configElement_;
        }
        public override PacketElement GetDataElement()
        {
            return dataElement_;
        }

        /// <summary>
        /// Builds a new element bound to this object's FixupTable and copies only
        /// ConfigurationStructureIndex and IOObjectType from p. Neither p's own table nor its other
        /// fields are adopted, and later changes to p do not reach this object.
        /// </summary>
        public override void SetObjectStructureElement(IOObjectStructureElement p)
        {
            IOObjectStructureElement n = new IOObjectStructureElement(FixupTable);
            n.ConfigurationStructureIndex = p.ConfigurationStructureIndex;
            n.IOObjectType = p.IOObjectType;
            objectStructureElement_ = n;
        }
        public override void SetConfigElement(PacketElement p)
        {
            // The as-cast stores null when p is not a UPIOConfigElement, and ConfigElement then
            // returns null.
            configElement_ = p as UPIOConfigElement;
        }
        public override void SetDataElement(PacketElement p)
        {
            dataElement_ = p as UPIODataElement;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // Two objects are equal when the other is an IOObjectUP whose structure, config and
            // data elements each report Equals against this object's elements.
            if (object.ReferenceEquals(this, obj))
                return true;

            IOObjectUP rightObject = obj as IOObjectUP;
            if (rightObject == null)
                return false;

            return ((this.StructElement.Equals(rightObject.StructElement))
                    && (this.ConfigElement.Equals(rightObject.ConfigElement))
                    && (this.DataElement.Equals(rightObject.DataElement)));
        }
        /// <summary>
        /// The slot is the low four bits of the config element's ModuleID, so a ModuleID of 0x23
        /// gives slot 3.
        /// </summary>
        public override int GetSlotID() { return this.configElement_.ModuleID & 0xf; }

        /// <summary>
        /// Added for comparability with SDA devices only.  Serves no other function.
        /// </summary>
        public event EventHandler IsDirtyChanged;
        #endregion

        #region Implementation of IConfigDataAccessor
        /// <summary>
        /// Only the single name listed by GetConfigItemNameList is recognised, and it returns the
        /// data element's Data bytes; any other name returns null.
        /// </summary>
        public object GetConfigItemValue(string name)
        {
            if (name == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED")
                return (this.dataElement_.Data);

            return null;
        }
        public Type GetConfigItemType(string name)
        {
            if (name == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED")
                return typeof( byte[]);

            return null;
        }

        /// <summary>
        /// Returns 0 after storing the bytes, 1 when the name does not match or newData is not a
        /// byte[], and 2 when the cast yields null. On success Size is set to the array length and
        /// Data to the array, so a 12-byte array gives Size 12.
        /// </summary>
        public int SetConfigItemValue(string name, object newData)
        {
            int retVal = 0;

            if (name == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED" && newData.GetType() == typeof(byte[]))
            {
                var data = (newData as byte[]);
                if (data != null)
                {
                    // Goes through GetDataElement rather than the field; for this class both give
                    // the same dataElement_.
                    UPIODataElement upDataElem = GetDataElement() as UPIODataElement;

                    upDataElem.Size = data.Length;
                    upDataElem.Data = data;
                }
                else
                    retVal = 2;
            }
            else
                retVal = 1;

            return retVal;
        }

        /// <summary>
        /// Key 0 holds the only item name, which is the same name the get and set methods check.
        /// </summary>
        public System.Collections.Generic.SortedList<int, string> GetConfigItemNameList()
        {
            System.Collections.Generic.SortedList<int, string> configNameList = new System.Collections.Generic.SortedList<int, string>();
            int n = 0;
            configNameList.Add(n, "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            
            return configNameList;
        }

        public string ConfigObjectName
        {
            // Uses the full runtime type name, so a subclass reports its own name.
            get { return this.GetType().ToString(); }
        }
        #endregion
    }

    public class InputCollectionConvert<T, S> : System.ComponentModel.ExpandableObjectConverter where T : InputConfigElemCollectionBase<S>
    {
        /// <summary>
        /// Only the conversion of a T instance to string is customised, and it shows the instance's
        /// ConvertName. Everything else, including expanding child properties, falls through to
        /// ExpandableObjectConverter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is T)
            {
                T t = value as T;
                return t.ConvertName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class InputCalibrationConfigurationElementConverter : System.ComponentModel.ExpandableObjectConverter
    {
        /// <summary>
        /// Accepting strings lets the property grid write an edited summary line back through
        /// ConvertFrom.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// Expects context.Instance to be the InputCalibrationCollection that holds the element,
        /// and the descriptor to be an InputCalibrationPropertyDescriptor whose Index selects it.
        /// The parsed values are written into that existing element, which is also returned.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {   
                try 
                {
                    string v = (string)value;
                    InputCalibrationCollection index = context.Instance as InputCalibrationCollection;
                    InputCalibrationPropertyDescriptor property = context.PropertyDescriptor as InputCalibrationPropertyDescriptor;
                    int slot = property.Index;

                    // Multiplier is changed only when a "Multiplier:" label followed by whitespace
                    // and a hex literal appears; matching ignores case.
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(v, @"Multiplier:\s+0[xX][0-9a-fA-F]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (match.Length > 0)
                    {
                        // Takes the first hex literal in the string, then cuts v to what follows
                        // it so the OffsetValue search below finds the next literal. For
                        // "Multiplier: 0x0A, OffsetValue: 0x05" the data is 0x0A and v becomes ",
                        // OffsetValue: 0x05". After the prefix is stripped, "0A" is parsed as hex.
                        match = System.Text.RegularExpressions.Regex.Match(v, "0[xX][0-9a-fA-F]*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (match.Length > 0)
                        {
                            string data = v.Substring(match.Index, match.Length);
                            int next = match.Index + match.Length;
                            if (next < v.Length)
                                v = v.Substring(next, v.Length - next);

                            if (data.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                data = data.Substring(2);

                            index[slot].Multiplier = Utility.ByteParse(data, System.Globalization.NumberStyles.HexNumber, culture);
                        }
                    }

                    // Searches the shortened v, so in the example above the match is 0x05, which
                    // is parsed as hex into OffsetValue. When no Multiplier part was found, v is
                    // still the whole input.
                    match = System.Text.RegularExpressions.Regex.Match(v, @"OffsetValue:\s+0[xX][0-9a-fA-F]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (match.Length > 0)
                    {
                        match = System.Text.RegularExpressions.Regex.Match(v, "0[xX][0-9a-fA-F]*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (match.Length > 0)
                        {
                            string data = v.Substring(match.Index, match.Length);
                            if (data.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                data = data.Substring(2);

                            index[slot].OffsetValue = Utility.ByteParse(data, System.Globalization.NumberStyles.HexNumber, culture);
                        }
                    }

                    return index[slot];
                }
                catch
                {
                    // Any failure is reported as an ArgumentException carrying the input text;
                    // this covers a missing context, a wrong descriptor type, a bad index or
                    // unparsable hex.
                    throw new ArgumentException("Can not convert '" + (string)value + "' to type InputCalbrationConfigurationElement");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if(destinationType == typeof(string) && value is InputCalibrationConfigurationElement)
            {    
                InputCalibrationConfigurationElement element = (InputCalibrationConfigurationElement)value;
                // X2 writes uppercase hex with at least two digits, so multiplier 10 and offset 5
                // give "Multiplier: 0x0A, OffsetValue: 0x05", the form ConvertFrom parses.
                return string.Format("Multiplier: 0x{0:X2}, OffsetValue: 0x{1:X2}",element.Multiplier,element.OffsetValue);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
