using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// The base class for all PropDescriptors that have an index. These PropDescriptors
    /// manage one value per index in the range [0, MaxIndex].
    /// </summary>
    public class IndexedPropDescriptor : PropDescriptor
    {
        // The backing store for MaxIndex.
        private int maxIndex = Int32.MaxValue;

        /// <summary>
        /// Takes the base range and an index and returns the range to use for that index.
        /// </summary>
        private Func<IList<IdentifiedValue>, int, IList<IdentifiedValue>> valueRangeXfm;
        
        //***************************************************************************
        //
        /// <summary>
        /// Constructor that must be called by derived objects.
        /// </summary>
        /// <param name="presenter">
        /// The Presenter responsible for this object instance.
        /// </param>
        /// <param name="rawValueType">
        /// The underlying type of value that our Presenter is managing.
        /// </param>
        //
        //***************************************************************************
        protected IndexedPropDescriptor(PresenterBase presenter, Type rawValueType) : base(presenter, rawValueType)
        {
        }

        /// <summary>
        /// Gets or sets the maximum index.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public int MaxIndex
        {
            get
            {
                if (GetMaxIndex != null) {
                    // When a delegate is set it wins, and its result overwrites any value assigned
                    // through the setter.
                    maxIndex = GetMaxIndex();
                }
                return maxIndex;
            }

            set
            {
                maxIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets a delegate that supplies the maximum index.
        /// </summary>
        public Func<int> GetMaxIndex { get; set; }

        /// <remarks>
        /// GetValueRange applies the ValueRangeXfm. The key is that the delegate for
        /// the ValueRangeXfm property has two parameters: a list of IdentifiedValues, and the index
        /// of the PropDescriptor this objec manages.
        /// </remarks>
        public Func<IList<IdentifiedValue>, int, IList<IdentifiedValue>> ValueRangeXfm
        {
            get
            {
                return valueRangeXfm;
            }

            set
            {
                if (value != valueRangeXfm)
                {
                    valueRangeXfm = value;
                    // The event is raised only when a different delegate is assigned.
                    OnValueRangeChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Verifies that the specified index is in the range [0, MaxIndex].
        /// </summary>
        /// <param name="index">
        /// The index to verify.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if index is not in the specified range.
        /// </exception>
        public void ValidateIndex(int index)
        {
            // Both ends are inclusive: with MaxIndex 3, indexes 0 to 3 pass and 4 throws.
            if (0 > index || index > MaxIndex)
            {
                throw new ArgumentOutOfRangeException("index", index,
                    String.Format("Index must be in the range [0, {0}].", MaxIndex));
            }
        }

        /// <summary>
        /// This allocates a copy of the ValueRange array and updates the Index property
        /// of each element in the array with the specified index.
        /// </summary>
        /// <param name="index">
        /// The index that corresponds to a PropDescriptor in an Instance array.
        /// </param>
        /// <returns>
        /// A list containing updated IdentifiedValues that contain the specified index.
        /// </returns>
        public IList<IdentifiedValue> GetValueRange(int index)
        {
            // This will throw if the index is bad.
            ValidateIndex(index);

            // The list that will receive the indexed copies.
            IList<IdentifiedValue> ret = new List<IdentifiedValue>();

            // Invoke any value range translator registered with this object.
            IList<IdentifiedValue> vr = null;
            // The transform gets the full range and the index and may return null, which gives an
            // empty list.
            vr = (ValueRangeXfm != null) ? ValueRangeXfm(ValueRange, index) : ValueRange;

            // Copy each value, tagging it with the index.
            if (vr != null)
            {
                foreach (var iv in vr)
                {
                    // Each value gets a fresh IdentifiedValue carrying this index, while its
                    // display string is kept from the source.
                    ret.Add(new IdentifiedValue(this, index, iv.Value)
                    {
                        StringRepresentation = iv.StringRepresentation
                    });
                }
            }

            // Always a new list, so callers may change it without touching ValueRange.
            return ret;
        }

        /// <summary>
        /// Produces an informative <see cref="String"/> representation of this object.
        /// </summary>
        /// <returns>An informative <see cref="String"/> representation of this object.</returns>
        public override string ToString()
        {
            // Naming prefers ID, then Text, then the type name.
            string name = (ID != null) ? ID.ToString() : (Text != null) ? Text : GetType().Name;
            return String.Format("{0} [0..{1}]", name, MaxIndex);
        }
    }

    /// <summary>
    /// A templatized version of IndexPropDescriptor.
    /// </summary>
    /// <typeparam name="T">
    /// The underlying type storage type for value that are managed by this
    /// PropDescriptor.
    /// </typeparam>
    public class IndexedPropDescriptor<T> : IndexedPropDescriptor
    {   
        //***************************************************************************
        //
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="presenter">
        /// The Presenter responsible for this object instance.
        /// </param>
        //
        //***************************************************************************
        public IndexedPropDescriptor(PresenterBase presenter) : base(presenter, typeof(T))
        {
            // These repeat what the base constructor was given; MaxIndex int.MaxValue makes every
            // index from 0 up valid.
            Presenter = presenter;
            RawValueType = typeof(T);
            MaxIndex = int.MaxValue;
        }

        //***************************************************************************
        // 
        // SELDALOR.UI.Framework.IndexedPropDescriptor<T>::SetDefaultValue_T
        //
        /// <summary>
        /// Sets the default value for this property descriptor.
        /// </summary>
        /// <param name="rawValue">
        /// The raw value of the object that should be considered to be our default.
        /// </param>
        //
        //***************************************************************************
        public void SetDefaultValue(T rawValue)
        {
            // A value already in the range is reused so the default is the same object the range
            // holds.
            IdentifiedValue defaultValue = (ValueRange == null) ? null
                : ValueRange.FirstOrDefault(iv => iv != null && object.Equals(iv.Value, rawValue));

            if (defaultValue == null)
            {
                // A default outside the range is still accepted as a new value.
                defaultValue = new IdentifiedValue(this, rawValue);
            }

            DefaultValue = defaultValue;
        }

        /// <summary>
        /// A convenience method for setting the allowable range of values.
        /// </summary>
        /// <param name="objects">
        /// The objects that should be considered as the range of values for
        /// this property descriptor.
        /// </param>
        public void SetValueRange(params T[] objects)
        {
            // Create the ValueRange.
            var valueRange = new List<IdentifiedValue>();

            // Add each of the objects to it.
            foreach (T t in objects)
            {
                valueRange.Add(new IdentifiedValue(this, t));
            }

            // ValueRange is replaced whole, so earlier entries are dropped.
            ValueRange = valueRange;
        }

        //***************************************************************************
        //
        /// <summary>
        /// A convenience method for setting the allowable range of values from a
        /// list of objects.
        /// </summary>
        /// <param name="objects">
        /// The objects that should be considered as the range of values for the
        /// PropDescriptor. All of these objects must be of the type T.
        /// </param>
        //
        //***************************************************************************
        public void SetValueRange(IEnumerable<T> objects)
        {
            var valueRange = new List<IdentifiedValue>();
            foreach (T t in objects)
            {
                valueRange.Add(new IdentifiedValue(this, t));
            }

            ValueRange = valueRange;
        }

        /// <summary>
        /// This version makes sure that a type-appropriate value is returned.
        /// </summary>
        /// <param name="index">
        /// The property descriptor's index.
        /// </param>
        /// <returns>
        /// The current value of the IndexedPropDescriptor's underlying storage.
        /// </returns>
        public T GetCurrValue(int index)
        {
            // Falls back to the default's raw value, or default(T) when no default is set.
            return Presenter.GetValue<T>(this, index, DefaultValue != null ? (T)DefaultValue.Value : default(T));
        }
    }
}
