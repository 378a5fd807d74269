using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Logger;

namespace SELDALOR.UI.Framework {
	/// <summary>
	/// Base for presenters that expose described properties and actions to screens; subclasses
	/// supply raw values by overriding GetRawValue and announce changes through ChangeValue.
	/// </summary>
	public abstract class PresenterBase {
		// <summary>
		// ValueChanged event using event pattern
		// </summary>
		public event EventHandler<ValueChangedEventArgs> ValueChanged;

		#region Logging support
		/// <summary>
		/// private static instance of logger for this class, lazily created
		/// </summary>
		private static CCWLogger logger = null;

		/// <summary>
		/// private static property to get a logger for this class
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static CCWLogger Logger {
			get {
				if (logger == null) {
					// Created on first use; the declaring type here is always PresenterBase, not
					// the subclass, so every presenter shares one logger.
					logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
				}
				// return the logger, 
				return logger;
			}
		}
		#endregion Logging support

		#region Constructors
		protected PresenterBase() {
			SupportedProperties = new List<PropDescriptor>();
			SupportedActions = new List<ActionDescriptor>();
			Consumers = new List<Object>();
		}
		#endregion

		public IList<PropDescriptor> SupportedProperties {
			get;
			private set;
		}
		public IList<ActionDescriptor> SupportedActions {
			get;
			private set;
		}

		public virtual String PresenterTitle {
			get {return null;}
		}

		protected virtual void OnValueChanged(ValueChangedEventArgs e) {
			if (ValueChanged != null) {
				ValueChanged(this, e);
			}
		}

		public event EventHandler DataRefreshing;

		protected virtual void OnDataRefreshing(EventArgs e) {
			if (DataRefreshing != null) {
				DataRefreshing(this, e);
			}
		}

		public event EventHandler DataRefreshed;

		/// <summary>
		/// Defaults to false, so DataRefreshed never fires unless a subclass overrides this to
		/// allow GUI updates.
		/// </summary>
		protected virtual Boolean OkToUpdateGui() {
			return false;
		}
		protected virtual void OnDataRefreshed(EventArgs e) {
			if (DataRefreshed != null && OkToUpdateGui()) {
				DataRefreshed(this, e);
			}
		}

		public PropDescriptor GetProperty(Object propertyID) {
			PropDescriptor propDesc = null;
			if (propertyID != null) {
				// Compares with the caller's ID's Equals, so a null or unknown ID yields null
				// rather than throwing.
				propDesc = SupportedProperties.FirstOrDefault(pd => propertyID.Equals(pd.ID));
			}
			return propDesc;
		}
		public IdentifiedValue GetValue(PropDescriptor propDesc) {
			IdentifiedValue rawValue = null;
			Object actualValue = GetRawValue(propDesc);
			// A null raw value is wrapped only when the property type is nullable; otherwise the
			// result is null and callers fall back to their default.
			if (actualValue != null || Types.IsNullable(propDesc.RawValueType)) {
				rawValue = propDesc.GetWrappedValue(actualValue, PropDescriptor.GetWrappedValueOption.WrappedValue);
			}
			return rawValue;
		}
		protected virtual Object GetRawValue(PropDescriptor propDesc) {
			Object value = null;
			return value;
		}

		/// <summary>
		/// Throws through ValidateIndex before reading, so an out-of-range index never reaches
		/// GetRawValue.
		/// </summary>
		public virtual IdentifiedValue GetValue(IndexedPropDescriptor propDesc, int index) {
			propDesc.ValidateIndex(index);
			IdentifiedValue rawValue = null;
			Object actualValue = GetRawValue(propDesc, index);
			if (actualValue != null){
				// If value range is defined, attempt to simulate a call to GetValueRange()
				// by matching the returned value with the range
				if (propDesc.ValueRangeType == RangeType.Discrete){
					IList<IdentifiedValue> valueRange = propDesc.GetValueRange(index);
					// Reusing the matching range entry keeps its display text, so a discrete value
					// shows the same label as in its list.
					rawValue = valueRange.FirstOrDefault(iv => iv.Value.Equals(actualValue));
				}
				// If we still haven't mapped the value, use the actual value
				if (rawValue == null) {
					rawValue = new IdentifiedValue(propDesc, index, actualValue);
				}
			}
			return rawValue;
		}

		protected virtual Object GetRawValue(IndexedPropDescriptor propDesc, int index) {
			Object value = null;
			return value;
		}

		public T GetValue<T>(PropDescriptor propDesc, T defaultValue) {
			// Verify parameter type is compatible with property
			propDesc.CheckType(defaultValue);
			// Assign default to return value
			T value = defaultValue;
			// Get the raw value; if it's non-null then reassign return value
			IdentifiedValue rawValue = GetValue(propDesc);
			if (rawValue != null) {
				// Cast fails at run time if the wrapped value is not a T, even after CheckType
				// accepted the default.
				value = (T)rawValue.Value;
			}
			return value;
		}

		public T GetValue<T>(IndexedPropDescriptor propDesc, int index, T defaultValue) {
			// Verify parameter type is compatible with property
			propDesc.CheckType(defaultValue);
			// Assign default to return value
			T value = defaultValue;
			// Get raw value; if it's non-null then reassign return value
			IdentifiedValue rawValue = GetValue(propDesc, index);
			if (rawValue != null) {
				value = (T)rawValue.Value;
			}
			return value;
		}

		public IList<IdentifiedValue> GetAllValues() {
			List<IdentifiedValue> list = new List<IdentifiedValue>();
			foreach (PropDescriptor propDesc in SupportedProperties) {
				IndexedPropDescriptor indexedPropDesc = propDesc as IndexedPropDescriptor;
				if (indexedPropDesc != null) {
					int maxIndex = indexedPropDesc.MaxIndex;
					// MaxIndex is inclusive: a MaxIndex of 3 adds four values, indices 0 to 3,
					// possibly null entries.
					for(int index = 0; index <= maxIndex; index++) {
						list.Add(GetValue(indexedPropDesc, index));
					}
				} else {
					list.Add(GetValue(propDesc));
				}
			}
			return list;
		}

		/// <summary>
		/// A null value is dropped silently, so refreshing a property whose value is null raises no
		/// event.
		/// </summary>
		public virtual void ChangeValue(IdentifiedValue value, Object initiator) {
			// Ignore if call has no value
			if (ReferenceEquals(value, null)) {
				return;
			}
			// Raise event to alert consumers
			OnValueChanged(new ValueChangedEventArgs(value, initiator));
		}
		public void ChangeValue<T>(PropDescriptor<T> propDesc, T value, Object initiator) {
			Utility.VerifyParamNotNull(propDesc, "propDesc");
			ChangeValue(propDesc.GetWrappedValue(value, PropDescriptor.GetWrappedValueOption.WrappedValue), initiator);
		}
		protected void RefreshPropValue(PropDescriptor propDesc, Object initiator) {
			Utility.VerifyParamNotNull(propDesc, "propDesc");
			IdentifiedValue propertyValue = GetValue(propDesc);
			ChangeValue(propertyValue, initiator);
		}
		protected void RefreshPropValue(IndexedPropDescriptor propDesc, int index, Object initiator) {
			Utility.VerifyParamNotNull(propDesc, "propDesc");
			IdentifiedValue propertyValue = GetValue(propDesc, index);
			ChangeValue(propertyValue, initiator);
		}
		protected void RefreshPropValue(IndexedPropDescriptor propDesc, Object initiator) {
			Utility.VerifyParamNotNull(propDesc, "propDesc");
			int maxIndex = propDesc.MaxIndex;
			// Raises one ValueChanged per index, inclusive of MaxIndex.
			for (int i = 0; i <= maxIndex; i++) {
				IdentifiedValue propertyValue = GetValue(propDesc, i);
				ChangeValue(propertyValue, initiator);
			}
		}

		// To support communication of peripheral actions, such as the
		// "Download" button in a "Configure" page.

		protected internal virtual IdentifiedValue ExecuteAction(ActionDescriptor action) {
			IdentifiedValue result = null;
			return result;
		}
		protected internal virtual void CancelAction(ActionDescriptor action) {
		}

		protected List<Object> Consumers {
			get;
			private set;
		}
		/// <summary>
		/// Duplicates are ignored, so a consumer added twice needs only one RemoveConsumer.
		/// </summary>
		public virtual void AddConsumer(Object consumer) {
			if (!Consumers.Contains(consumer)) {
				Consumers.Add(consumer);
			}
		}
		public virtual void RemoveConsumer(Object consumer) {
			if (Consumers.Contains(consumer)) {
				Consumers.Remove(consumer);
			}
		}
	}

	public class ValueChangedEventArgs : EventArgs {
		/// <summary>
		/// Shared across all presenters and not synchronized, so sequence numbers are only ordered
		/// for events created on one thread.
		/// </summary>
		private static ulong ConstructionSequence;
		public ValueChangedEventArgs(IdentifiedValue newValue, Object initiator) {
			NewValue = newValue;
			Initiator = initiator;
			// Serialize and increment the eventargs sequence number
			SequenceNumber = ConstructionSequence++;
		}
		public IdentifiedValue NewValue {
			get;
			set;
		}
		public Object Initiator {
			get;
			set;
		}
		public ulong SequenceNumber {
			get;
			private set;
		}
	}

	public class IdentifiedValue : IEquatable<IdentifiedValue>, ICloneable {
		public const String DisplayMember = "StringRepresentation";
		/// <summary>
		/// Int32.MinValue marks a value of a non-indexed property, since real indices start at 0.
		/// </summary>
		public const int DefaultIndex = Int32.MinValue;
		#region Constructors

		public IdentifiedValue() {
			Index = DefaultIndex;
		}

		public IdentifiedValue(PropDescriptor propDesc, Object value) {
			PropDesc = propDesc;
			Index = DefaultIndex;
			Value = value;
		}
		public IdentifiedValue(IndexedPropDescriptor propDesc, int index, Object value)
			: this(propDesc, value) {
			Index = index;
		}
		#endregion Constructors

		public PropDescriptor PropDesc {
			get;
			set;
		}
		private Object rawValue;
		public Object Value {
			get { return rawValue; }
			set {
				// Type check applies only once PropDesc is set; the parameterless constructor
				// leaves it null and accepts any value.
				if (PropDesc != null) {
					PropDesc.CheckType(value);
				}
				rawValue = value;
			}
		}

		public int Index {
			get;
			set;
		}

		private String stringRepresentation;
		public String StringRepresentation {
			get {
				String strVal = stringRepresentation;
				// An explicit string set here wins; otherwise the text is formatted on every read
				// and never cached.
				if (strVal == null && Value != null) {
					if(PropDesc != null && PropDesc.Format != null) {
						strVal = PropDesc.Format(Value);
					}
					else {
						strVal = Value.ToString();
					}
				}
				return strVal;
			}
			set {
				stringRepresentation = value;
			}
		}

		/// <summary>
		/// Returns the instance itself so data binding can use the whole object as a value member.
		/// </summary>
		public IdentifiedValue This {
			get { return this; }
		}

		#region IEquatable overrides
		public override Boolean Equals(Object obj) {
			Object thisValue = this.ToRawValue();
			// Compares unwrapped values, so an IdentifiedValue equals a plain object holding the
			// same value, and PropDesc and Index are ignored.
			Object thatValue = obj.ToRawValue();
			// Case 1: If the underlying sources are identical, return true
			return (ReferenceEquals(thisValue, thatValue)
				// Case 2: If the underlying sources are non-null, leverage their Equals() implementation
				|| ((thisValue != null) && thisValue.Equals(thatValue)));
		}

		/// <summary>
		/// Hash uses only Value, matching Equals, which also ignores descriptor and index.
		/// </summary>
		public override int GetHashCode() {
			int hash = 0;
			if (Value != null) {
				hash = Value.GetHashCode();
			}
			return hash;
		}

		public override String ToString() {
			return StringRepresentation;
		}

		public Boolean Equals(IdentifiedValue other) {
			return Equals((Object)other);
		}
		#endregion IEquatable overrides

		#region tear-off equality operators

		public static Boolean operator ==(IdentifiedValue a, IdentifiedValue b) {
			// Don't refer back to ==, that just leads to endless recursion.
			// But do be careful about reference equality when comparing a null reference with a null reference :-P
			return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
		}
		public static Boolean operator != (IdentifiedValue a, IdentifiedValue b) {
			return !(a == b);
		}
		#endregion tear-off equality operators
		public Object Clone() {
			// Shallow copy: the clone shares PropDesc and the same Value object.
			return MemberwiseClone();
		}
	}

	public static class IdentifiedValueExtensions {
		public static Object ToRawValue(this Object obj) {
			IdentifiedValue identifiedValue = obj as IdentifiedValue;
			return ReferenceEquals(identifiedValue, null) ? obj : identifiedValue.Value;
		}
	}
}
