using System.Collections.Generic;
using System.ComponentModel;
using System;


namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// Turns a Generic List&lt;T&gt; into a Generic List&lt;T&gt; that can participate in the new type descriptor model.
    /// </summary>
    [Serializable]
    public class GenericCollectionTypeDescriptor<T> : List<T>, ICustomTypeDescriptor
    {
        #region Public member functions

        /// <summary>
        /// Constructor.
        /// </summary>
        public GenericCollectionTypeDescriptor()
        {
        }


        /// <summary>
        /// Constructor with List input.
        /// </summary>
        /// <param name="list">List to convert to descriptor.</param>
        public GenericCollectionTypeDescriptor(List<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Each of these ICustomTypeDescriptor members passes through to the default TypeDescriptor
        /// lookup. The true argument skips the custom descriptor, which would otherwise call back
        /// into this class without end.
        /// </summary>
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Every property descriptor reads straight from this list, so the list itself is the
        /// owner.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>Returns the property descriptors for this descriptor.</summary>
        /// <param name="attributes">An array of attributes to objects.</param>
        /// <returns>Returns the properties of this class.</returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and every element is always returned.
            return GetProperties();
        }


        /// <summary>Returns the property descriptors for this descriptor.</summary>
        /// <returns>Returns the properties of this class.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            // One read-only descriptor is made per element, by index. The collection is a
            // snapshot, so adding or removing items needs a fresh call, or the descriptors can
            // point past the end.
            var coll = new PropertyDescriptorCollection(null);

            for (int i = 0; i < this.Count; i++)
            {
                var pd = new GenericCollectionPD<T>(this, i);
                coll.Add(pd);
            }

            return coll;
        }
        #endregion
    }
}
