using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// A list of input configuration groups (debounce, calibration, filter) that a property grid
    /// shows as one expandable entry a group, through the descriptors that GetProperties gives.
    /// </summary>
    [Serializable]
    public abstract class InputConfigElemCollectionBase<S> : List<S>, ICustomTypeDescriptor
    {
        /// <summary>The summary text of the collection in a property grid.</summary>
        public abstract string ConvertName { get; }

        public abstract PropertyDescriptorCollection GetProperties();

        /// <summary>
        /// Attributes are ignored, so every filter gets the same group entries.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Passing true keeps TypeDescriptor from coming back to this custom descriptor, which
        /// would recurse without end.
        /// </summary>
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        /// <summary>
        /// The collection owns every group entry; the descriptors index into it.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
    }

    /// <summary>The property-grid entry of one group of an input configuration collection.</summary>
    public abstract class InputConfigElemPropDescriptorBase<TColl, TElem> : PropertyDescriptor
        where TColl : InputConfigElemCollectionBase<TElem>
    {
        private readonly TColl collection;

        protected InputConfigElemPropDescriptorBase(TColl coll, int idx)
            : base("#" + idx, null)
        {
            collection = coll;
            Index = idx;
        }

        public int Index { get; private set; }

        /// <summary>
        /// Shown one-based, so index 0 reads "Group 1".
        /// </summary>
        public override string DisplayName { get { return "Group " + (Index + 1); } }
        public override Type ComponentType { get { return typeof(TColl); } }
        public override Type PropertyType { get { return typeof(TElem); } }
        public override bool IsReadOnly { get { return false; } }
        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return true; }
        /// <summary>
        /// The component is ignored, and the captured collection is read by index. A descriptor
        /// made before the list shrank throws ArgumentOutOfRangeException, so GetProperties must be
        /// called again after the count changes.
        /// </summary>
        public override object GetValue(object component) { return collection[Index]; }
        /// <summary>
        /// A value of another type throws InvalidCastException.
        /// </summary>
        public override void SetValue(object component, object value) { collection[Index] = (TElem)value; }
    }

    /// <summary>Debounce setting of one group of embedded inputs (a code of one byte).</summary>
    [Serializable]
    public class InputDebounceConfigurationElement : IPacketElement
    {
        /// <summary>
        /// One byte, which matches the single byte that ToPacket adds.
        /// </summary>
        public const int Size = 1;

        /// <summary>The debounce codes; the default is 0.</summary>
        public enum eInputFilter : byte
        {
            def = 0
        }

        public InputDebounceConfigurationElement()
        {
        }

        public InputDebounceConfigurationElement(eInputFilter filter)
        {
            InputDebounce = (byte)filter;
        }

        public InputDebounceConfigurationElement(byte debounce)
        {
            InputDebounce = debounce;
        }

        [TypeConverter(typeof(HexTypeConverter))]
        public byte InputDebounce { get; set; }

        public void FromPacket(OptimusReader reader)
        {
            InputDebounce = reader.ReadByte();
        }

        public void ToPacket(OptimusWriter writer)
        {
            writer.Add(InputDebounce);
        }

        public override int GetHashCode()
        {
            // Hash and equality both use only the debounce byte, so equal elements hash alike.
            return InputDebounce.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            InputDebounceConfigurationElement other = obj as InputDebounceConfigurationElement;
            return other != null && other.InputDebounce == InputDebounce;
        }

        public override string ToString()
        {
            return String.Format("Input debounce: {0}", InputDebounce);
        }
    }

    /// <summary>The input filter groups of the Micro830 embedded inputs.</summary>
    [Serializable]
    public class InputFilterCollection : InputConfigElemCollectionBase<InputFilterConfigurationElement>
    {
        public override string ConvertName
        {
            get { return "InputFilterGroups"; }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            var pdc = new PropertyDescriptorCollection(null);
            // New descriptors are built on every call, one per group, so they follow the current
            // count.
            for (int i = 0; i < Count; i++)
            {
                pdc.Add(new InputFilterPropertyDescriptor(this, i));
            }
            return pdc;
        }
    }

    public class InputFilterPropertyDescriptor : InputConfigElemPropDescriptorBase<InputFilterCollection, InputFilterConfigurationElement>
    {
        public InputFilterPropertyDescriptor(InputFilterCollection coll, int idx)
            : base(coll, idx)
        {
        }
    }

    /// <summary>Shows an input filter group by its text in a property grid.</summary>
    public class InputFilterConfigurationElementConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only text for an input filter element is handled here; anything else goes to the
            // base converter.
            if (destinationType == typeof(string) && value is InputFilterConfigurationElement)
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Shows the input latch's mask and state in hex in a property grid.</summary>
    public class InputLatchConfigurationElementConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            InputLatchConfigurationElement latch = value as InputLatchConfigurationElement;
            if (destinationType == typeof(string) && latch != null)
            {
                // X4 gives at least four hex digits, so 255 shows as 0x00FF.
                return String.Format("Mask: 0x{0:X4}, State: 0x{1:X4}", latch.Mask, latch.State);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
