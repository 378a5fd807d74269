/*
 * Exposes one element of a GenericCollectionTypeDescriptor list as its own read-only property, so
 * a property grid can show each element as a separate row. Each descriptor holds the list and one
 * index. GetValue and PropertyType read the element at that index on every call, so the list must
 * still hold that index when they are asked. SetValue and ResetValue do nothing.
 */
using System;
using System.ComponentModel;


namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// This class allows to define properties for elements
    /// inside a generic collection in a dynamic fashion , and also the
    /// ability to access them from a PropertyGrid in design mode.  
    /// </summary>
    public class GenericCollectionPD<T> : PropertyDescriptor
    {
        #region Private member variables
        private GenericCollectionTypeDescriptor<T> collection;
        /// <summary>
        /// The constructor always overwrites this with the index the descriptor stands for.
        /// </summary>
        private int index = -1;
        #endregion

        #region Public member functions
        /// <summary>
        /// Constructor with collection and index.
        /// </summary>
        /// <param name="coll">Collection.</param>
        /// <param name="idx">Index into collection.</param>
        public GenericCollectionPD(GenericCollectionTypeDescriptor<T> coll, int idx)
            : base("#" + idx.ToString(), null)
        {
            // The base name set in the constructor and the Name override both give "#" plus the
            // index, for example "#4" for index 4.
            this.collection = coll;
            this.index = idx;
        }

        public override AttributeCollection Attributes
        {
            get
            {
                // The attribute collection is empty, so no category or editor attributes are
                // offered for the element.
                return new AttributeCollection(null);
            }
        }


        public override bool CanResetValue(object component)
        {
            return true;
        }


        public override Type ComponentType
        {
            get
            {
                // The component type is the runtime type of the list, not the element's type.
                return this.collection.GetType();
            }
        }


        public override string DisplayName
        {
            get
            {
                // The d2 format pads the index to at least two digits: index 3 shows as "UP
                // Module: 03" and index 12 as "UP Module: 12".
                return string.Format("UP Module: {0:d2}", this.index);
            }
        }


        public override string Description
        {
            get
            {
                var filename = collection[index];
                return string.Format("This is a description for: {0}", DisplayName);
            }
        }

        public override object GetValue(object component)
        {
            return this.collection[this.index];
        }


        public override bool IsReadOnly
        {
            get { return true; }
        }


        public override string Name
        {
            get { return "#" + this.index.ToString(); }
        }


        /// <summary>
        /// The type is taken from the stored element at run time, not from T.
        /// </summary>
        public override Type PropertyType
        {
            get { return this.collection[this.index].GetType(); }
        }


        public override void ResetValue(object component)
        {
        }


        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }


        public override void SetValue(object component, object value)
        {
        }


        #endregion
    }
}
