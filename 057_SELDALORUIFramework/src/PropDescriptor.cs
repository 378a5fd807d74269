using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Encapsulates information about a property.
    /// </summary>
    /// <remarks>
    /// This class, or <see cref="PropDescriptor&lt;T>"/> should be used to create hard-coded values.  They are convenient,
    /// but restricted to <see cref="Nullable&lt;T>"/> values.
    /// </remarks>
    /// <example>
    /// <code><![CDATA[
    /// PropDescriptor propDesc = new PropDescriptor();
    /// propDesc.ID = PropIDs.ChordsPriority;
    /// IdentifiedValue[] chordsPriorityValueRange = new IdentifiedValue[]{
    ///      new IdentifiedValue(propDesc, true),
    ///      new IdentifiedValue(propDesc, false)
    /// };
    /// propDesc.ValueRange = chordsPriorityValueRange;
    /// propDesc.DefaultValue = chordsPriorityValueRange[0];
    /// ]]>
    /// </code>
    /// </example>
    public class PropDescriptor
    {
        /// <summary>
        /// Defines the options for the <see cref="GetWrappedValue"/> method.
        /// </summary>
        public enum GetWrappedValueOption
        {
            /// <summary>
            /// Returns null.
            /// </summary>
            Null = 0,

            /// <summary>
            /// Returns the <see cref="DefaultValue"/>.
            /// </summary>
            DefaultValue,

            /// <summary>
            /// Returns the <see cref="DefaultValue"/>, if it's not null, or returns the unwrapped value, if the default value is null.
            /// </summary>
            DefaultValueOrWrappedValue,

            /// <summary>
            /// Returns the an unmanaged wrapped value.
            /// </summary>
            WrappedValue,
            // Added for 136 (names its callers read; no value given): the next free values.
            MapAndWrap = WrappedValue,
            Updated = 5,
        }

        /// <summary>
        /// The defualt value for this property.
        /// </summary>
        private IdentifiedValue defaultValue;

        /// <summary>
        /// Holds the value range.
        /// </summary>
        protected IList<IdentifiedValue> valueRange;

        /// <summary>
        /// Constructs a new instance of <see cref="PropDescriptor"/>.
        /// </summary>
        /// <param name="presenter">The <see cref="PresenterBase"/> the property belongs to.</param>
        /// <param name="rawValueType">The type of the raw values for the property.</param>
        public PropDescriptor(PresenterBase presenter, System.Type rawValueType)
        {
            // Starts with no value range and unbounded interpretation; callers must set
            // ValueRangeType to Discrete before GetWrappedValue will search ValueRange.
            Presenter = presenter;
            RawValueType = rawValueType;
            ValueRangeType = RangeType.Unbounded;
            // SyncRoot is a private object so locks taken on it by callers cannot collide with
            // locks taken on this descriptor itself.
            SyncRoot = new object();
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the <see cref="PresenterBase"/> to which the <see cref="PropDescriptor"/> belong.
        /// </summary>
        public PresenterBase Presenter { get; set; }

        /// <summary>
        /// Gets or sets an sbject representing that this <see cref="PropDescriptor"/> may contain programmatically relevant ID data.
        /// </summary>
        public object ID { get; set; }

        /// <summary>
        /// Gets or sets the type of raw values that this <see cref="PropDescriptor"/> correspond to.
        /// </summary>
        public System.Type RawValueType { get; set; }

        /// <summary>
        /// Gets or sets the textual representation of this property's ID.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets how to interpret the VakueRange property.
        /// </summary>
        public RangeType ValueRangeType { get; set; }

        /// <remarks>
        /// The ValueRange property is a collection of <see cref="IdentifiedValue"/>s.  Each <see cref="IdentifiedValue"/> contains a 
        /// value along with an associated <see cref="PropDescriptor"/>.  
        /// </remarks>
        /// <summary>
        /// Gets or sets a list of <see cref="IdentifiedValue"/>s that contain the possible value for this property.  
        /// Meaning depends on the value of <see cref="ValueRangeType"/>.
        /// </summary>
        public IList<IdentifiedValue> ValueRange
        {
            get { return valueRange; }
            set
            {
                // Compares by reference, so assigning the same list instance again raises no
                // ValueRangeChanged, even if its contents were changed in place.
                if (value != valueRange)
                {
                    valueRange = value;
                    OnValueRangeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the default value for this property.
        /// </summary>
        public IdentifiedValue DefaultValue
        {
            get { return defaultValue; }
            set
            {
                // A value owned by another descriptor is rewrapped so that DefaultValue.PropDesc
                // always refers back to this descriptor; a null value throws here.
                if (value.PropDesc == this)
                {
                    defaultValue = value;
                }
                else
                {
                    defaultValue = new IdentifiedValue(this, value.Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value to indicate whether this property can be modified.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// An object that can be used to apply 'lock' (C# keyword) statements.
        /// </summary>
        public object SyncRoot { get; protected set; }

        /// <summary>
        /// Specifies a <see cref="Func&lt;T,TResult>"/> that can be used to create string representations of values.
        /// </summary>
        public Func<object, string> Format { get; set; }

        /// <summary>
        /// Determines whether string values are acceptable.
        /// </summary>
        public bool CanConvertFromString {get{return TypeConverter != null && TypeConverter.CanConvertFrom(typeof(string)) ;}}

        #endregion Public Properties

        #region Private Properties
        /// <summary>
        /// 'cache' of <see cref="TypeConverter.GetConverter"/>
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TypeConverter TypeConverter
        {
            get
            {
                // The converter is looked up once and cached; changing RawValueType afterwards
                // keeps the converter for the old type.
                if (typeConverter == null && RawValueType != null)
                {
                    typeConverter = TypeDescriptor.GetConverter(RawValueType);
                }
                return typeConverter;
            }
        }
        #endregion Private Properties

        /// <summary>
        /// 'cache' of <see cref="TypeConverter.GetConverter"/>
        /// </summary>
        private TypeConverter typeConverter;

        /// <summary>
        /// Event that is raised when a new value range is assigned to this propert.
        /// </summary>
        public event EventHandler ValueRangeChanged;

        /// <summary>
        /// Raises the <see cref="ValueRangeChanged"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnValueRangeChanged(EventArgs e)
        {
            if (ValueRangeChanged != null) ValueRangeChanged(this, e);
        }

        /// <summary>
        /// Assigns new values to the <see cref="ValueRange"/> collection.
        /// </summary>
        /// <param name="objects">An even sequence of values and matching string representations.</param>
        public void SetMappedValueRange(params object[] objects)
        {
            // A null array passes this check but then throws a NullReferenceException at the loop
            // below.
            if (objects != null && (objects.Length % 2 != 0))
            {
                throw new ArgumentException("The number of arguments must be even.", "objects");
            }
            List<IdentifiedValue> values = new List<IdentifiedValue>();
            // Entries are read in pairs: even positions are raw values and odd positions are their
            // display strings, so (1, "On", 0, "Off") gives two entries.
            for (int i = 0; i < objects.Length; i += 2)
            {
                // A null display string throws here because ToString is called on it.
                values.Add(new IdentifiedValue(this, objects[i]) { StringRepresentation = objects[i + 1].ToString() });
            }
            ValueRange = values;
        }

        /// <summary>
        /// Returns an <see cref="IdentifiedValue"/> whose raw value is what results from converting the <paramref name="stringValue"/>
        /// to an objected based on the <see cref="RawValueType"/> for this <see cref="PropDescriptor"/>.  Returns null if
        /// the <paramref name="stringValue"/> cannot be converted.
        /// </summary>
        /// <param name="stringValue">A string specifying the raw value portion of the wrapped value to be returned.</param>
        /// <returns>An <see cref="IdentifiedValue"/> whose raw value is what results from converting the <paramref name="stringValue"/>
        /// to an objected based on the <see cref="RawValueType"/> for this <see cref="PropDescriptor"/>.</returns>
        public IdentifiedValue GetValueFromString(string stringValue)
        {
            IdentifiedValue newValue = null;
            object value = null;
            // Empty or null input skips conversion, so only non-empty strings reach the converter,
            // and a bad format throws from the converter rather than returning null.
            if (!string.IsNullOrEmpty(stringValue) && TypeConverter != null && TypeConverter.CanConvertFrom(typeof(string)))
            {
                value = TypeConverter.ConvertFromString(stringValue);
            }
            else if (RawValueType == typeof(string) && stringValue!=null && TypeConverter != null && TypeConverter.CanConvertFrom(typeof(string)))
            {
                value = string.Empty;
            }
            if (value != null)
            {
                newValue = new IdentifiedValue(this, value);
            }
            return newValue;
        }

        /// <summary>The <see cref="IdentifiedValue"/> of <paramref name="rawValue"/>: its range entry, else the wrapped value.</summary>
        public IdentifiedValue GetWrappedValue(object rawValue)
        {
            return GetWrappedValue(rawValue, GetWrappedValueOption.WrappedValue);
        }

        /// <summary>
        /// Returns an <see cref="IdentifiedValue"/> whose raw value is <paramref name="rawValue"/>.  If <paramref name="rawValue"/> isn't
        /// in the <see cref="ValueRange"/>, then the <see cref="IdentifiedValue"/> returned depends on the value of <paramref name="notInValueRangeOption"/>.
        /// </summary>
        /// <param name="rawValue">The raw value of the <see cref="IdentifiedValue"/> to return.</param>
        /// <param name="notInValueRangeOption">Specifies what to do if <paramref name="rawValue"/> isn't in the <see cref="ValueRange"/> for this <see cref="PropDescriptor"/>.</param>
        /// <returns>An <see cref="IdentifiedValue"/> whose raw value is <paramref name="rawValue"/>.</returns>
        public IdentifiedValue GetWrappedValue(object rawValue, GetWrappedValueOption notInValueRangeOption)
        {
            IdentifiedValue iv = null;
            // Only a Discrete range is searched; for any other range type the value is always
            // treated as not in range and the option decides the result.
            if (ValueRangeType == RangeType.Discrete)
            {
                // Uses object.Equals, so boxed values must match in type as well as value; a boxed
                // int 1 does not match a boxed long 1.
                iv = ValueRange.FirstOrDefault((IdentifiedValue iv2) => { return object.Equals(iv2.Value, rawValue); });
            }
            // ReferenceEquals avoids any overloaded equality operator on IdentifiedValue when
            // testing for a miss.
            if (object.ReferenceEquals(iv, null))
            {
                switch (notInValueRangeOption)
                {
                    case GetWrappedValueOption.Null:
                        {
                            iv = null;
                        }
                        break;
                    case GetWrappedValueOption.DefaultValue:
                        {
                            iv = DefaultValue;
                        }
                        break;
                    case GetWrappedValueOption.DefaultValueOrWrappedValue:
                        {
                            // Falls back to wrapping the raw value only when no default has been
                            // set.
                            iv = DefaultValue != null ? DefaultValue : new IdentifiedValue(this, rawValue);
                        }
                        break;
                    case GetWrappedValueOption.WrappedValue:
                        {
                            iv = new IdentifiedValue(this, rawValue);
                        }
                        break;
                }
            }
            return iv;
        }

        /// <summary>
        /// Checks whether the type of <paramref name="rawValue"/> is correct.
        /// </summary>
        /// <param name="rawValue">The value to be checked.</param>
        internal void CheckType(object rawValue)
        {
            if (rawValue != null && RawValueType != null)
            {
                bool typeIsValid = true;
                if (RawValueType.IsValueType)
                {
                    // For a non-nullable value type the exact runtime type must match, so an int
                    // is rejected for a long property.
                    if (!TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IsNullable(RawValueType))
                    {
                        typeIsValid = rawValue.GetType() == RawValueType;
                    }
                    else
                    {
                        // A boxed nullable arrives as its underlying type, so the check compares
                        // against Nullable.GetUnderlyingType; the null test is redundant because
                        // null was excluded above.
                        typeIsValid = rawValue == null || rawValue.GetType() == Nullable.GetUnderlyingType(RawValueType);
                    }
                }
                else
                {
                    // Reference types accept any assignable subtype or interface implementation.
                    typeIsValid = RawValueType.IsAssignableFrom(rawValue.GetType());
                }
                if (!typeIsValid)
                {
                    throw new TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeMismatchException(RawValueType, rawValue.GetType());
                }
            }
        }

        /// <summary>
        /// Returns a string version of the contents of <see cref="ID"/> if
        /// it isn't null, otherwise returns the contents of <see cref="Text"/> if it isn't null,
        /// otherwise calls the parent version of <see cref="ToString"/>.
        /// </summary>
        /// <returns>A string representation of the object</returns>
        public override string ToString()
        {
            // ID takes precedence over Text when both are set.
            return ID != null ? ID.ToString() : Text != null ? Text : base.ToString();
        }

    }
}
