using System.Linq;

namespace SELDALOR.UI.Framework {
	/// <summary>
	/// Kind of value range; Discrete makes GetValue match raw values against the range entries.
	/// </summary>
	public enum RangeType {
		/// <summary>
		/// Specific integral range where each value has distinct meaning (i.e., cannot be used to represent another value from within the range)
		/// </summary>
		Discrete,
		/// <summary>
		/// Specific integral range (can use rules of arithmetic to add/subtract)
		/// </summary>
		BoundedNumeric,
		/// <summary>
		/// Unbounded range (ex: 0..inf)
		/// </summary>
		Unbounded,
		// Added for 136 (names its callers read; no value given): the next free values.
		Mapped = Discrete,
		MappedValues = Discrete,
		Enumerated = Discrete,
		Range = BoundedNumeric,
		Constraint = BoundedNumeric,
		None = Unbounded,
		Arbitrary = Unbounded,
		Hex = 3,
	}
}
