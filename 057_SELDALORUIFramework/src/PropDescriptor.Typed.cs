using System;
using System.Linq;
using System.Collections.Generic;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Defines metadata for properties on which to operate.
    /// </summary>
    /// <typeparam name="T">The type of raw values for the property.</typeparam>
    /// <remarks>
    /// This class, or <see cref="PropDescriptor"/> should be used to create hard-coded values.  They are convenient,
    /// but restricted to <see cref="Nullable"/> values.
    /// </remarks>
    /// <example>
    /// <code><![CDATA[
    /// PropDescriptor&lt;bool> chordsPriorityPropDesc = new PropDescriptor&lt;bool>();
    /// chordsPriorityPropDesc.ID = PropIDs.ChordsPriority;
    /// chordsPriorityPropDesc.ValueRange = new bool[]{true, false};
    /// chordsPriorityPropDesc.DefaultValue = new IdentifiedValue(chordsPriorityPropDesc, true);
    /// ]]>
    /// </code>
    /// </example>
    public class PropDescriptor<T> : PropDescriptor
    {
        /// <summary>
        /// Constructs a new instance of <see cref="PropDescriptor&lt;T>"/>.
        /// </summary>
        /// <param name="presenter">The <see cref="Presenter"/> to which this <see cref="PropDescriptor&lt;T>"/> belong.</param>
        public PropDescriptor(PresenterBase presenter)
            : base(presenter, typeof(T))
        {
            // Repeats the base constructor's setup, so a second SyncRoot replaces the first one
            // created there.
            ValueRangeType = RangeType.Unbounded;
            SyncRoot = new object();
        }

        /// <summary>
        /// Gets or sets the 'unwrapped' value of the <see cref="DefaultValue"/>.
        /// </summary>
        public T RawDefaultValue
        {
            get
            {
                // The cast throws if the default holds a value of another type; with no default
                // set, default(T) is returned.
                return DefaultValue != null ? ((T)DefaultValue.Value) : default(T);
            }
            set
            {
                SetDefaultValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the 'unwrapped' contents of the <see cref="ValueRange"/> collection.
        /// </summary>
        public IEnumerable<T> RawValueRange
        {
            get
            {
                // Returns null, not an empty list, when no range is set, so callers must check for
                // null.
                List<T> values = null;
                if (ValueRange != null)
                {
                    values = new List<T>(ValueRange.Count);
                    foreach (var iv in ValueRange)
                    {
                        // A null entry in the range maps to default(T), so for a value type it
                        // cannot be told apart from a real zero or false.
                        values.Add(iv != null ? ((T)iv.Value) : default(T));
                    }
                }
                return values;
            }
            set
            {
                SetValueRange(value);
            }
        }

        /// <summary>
        /// Assigns a new value to <see cref="DefaultValue"/>
        /// </summary>
        /// <param name="rawValue">The new <see cref="DefaultValue"/> to assign</param>
        /// <remarks>
        /// If <paramref name="rawValue"/> is amongst the <see cref="ValueRange"/>, then <see cref="DefaultValue"/> will
        /// be assigned an <see cref="IdentifiedValue"/> representing <paramref name="rawValue"/> in the <see cref="ValueRange"/>.
        /// Otherwise, <see cref="DefaultValue"/> will get a new <see cref="IdentifiedValue"/> wrapping <paramref name="rawValue"/> 
        /// and a reference back to this <see cref="PropDescriptor&lt;T>"/>.
        /// </remarks>
        public void SetDefaultValue(T rawValue)
        {
            IdentifiedValue iv=null;
            if (ValueRange != null)
            {
                // Reuses the range's own entry when one matches, so DefaultValue is the same
                // instance that a combo box holds and can be selected by reference.
                iv = ValueRange.FirstOrDefault((IdentifiedValue iv2) => { return iv2!=null && object.Equals(iv2.Value, rawValue); });
            }
            if (iv == null)
            {
                iv = new IdentifiedValue(this, rawValue);
            }
            DefaultValue = iv;
        }

        /// <summary>
        /// Assigns a new collection to the <see cref="ValueRange"/> collection.
        /// </summary>
        /// <param name="objects">The 'unwrapped' values to be used as the new <see cref="ValueRange"/> collection.</param>
        public void SetValueRange(params T[] objects)
        {
            List<IdentifiedValue> identifiedValues = new List<IdentifiedValue>();
            // A null array throws here, unlike the IEnumerable overload, which clears the range.
            foreach (var o in objects)
            {
                identifiedValues.Add(new IdentifiedValue(this, o));
            }
            ValueRange = identifiedValues;
        }

        /// <summary>
        /// Assigns a new collection to the <see cref="ValueRange"/> collection.
        /// </summary>
        /// <param name="values">The 'unwrapped' values to be used as the new <see cref="ValueRange"/> collection.</param>
        public void SetValueRange(IEnumerable<T> values)
        {
            List<IdentifiedValue> identifiedValues = null;
            if (values != null)
            {
                identifiedValues = new List<IdentifiedValue>();
                foreach (var o in values)
                {
                    identifiedValues.Add(new IdentifiedValue(this, o));
                }
            }
            // A null sequence sets ValueRange to null and still raises ValueRangeChanged when a
            // range was present.
            ValueRange = identifiedValues;
        }

        /// <summary>
        /// Returns the 'unwrapped' current value of the property.
        /// </summary>
        public T GetCurrValue()
        {
            // The default is passed to the presenter as the fallback value; Presenter must be set
            // or this throws.
            return Presenter.GetValue(this, DefaultValue != null ? ((T)DefaultValue.Value) : default(T));
        }
    }
}
