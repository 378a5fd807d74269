using System.Diagnostics;
namespace ElnoVan {

	/// <summary>
	/// Helper functions for reference equality checking.
	/// </summary>
	[DebuggerStepThrough]
	public static class RefEqualityExtensions {

		/// <summary>
		/// Gets the hash code of an object using reference equality.
		/// </summary>
		/// <param name="obj">the object</param>
		/// <returns>the referece hash code</returns>
		public static int GetReferenceHashCode(this object obj) {
			// Ignores any GetHashCode override and returns the runtime's per-object hash. A null
			// object gives 0.
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
		}

		/// <summary>
		/// Determines whether the specified object is not <see langword="null"/>.
		/// </summary>
		/// <param name="obj">the object to check</param>
		/// <returns><see langword="true"/> when the object is not <see langword="null"/>; otherwise, <see langword="false"/>.</returns>
		public static bool IsNotNull(this object obj) {
			// Extension methods are static calls, so these can be invoked on a null receiver
			// without a NullReferenceException.
			return obj != null;
		}

		/// <summary>
		/// Determines whether the specified object is <see langword="null"/>.
		/// </summary>
		/// <param name="obj">the object to check</param>
		/// <returns><see langword="true"/> when the object is <see langword="null"/>; otherwise, <see langword="false"/>.</returns>
		public static bool IsNull(this object obj) {
			return obj == null;
		}

		/// <summary>
		/// Determines whether the specified <paramref name="other"/> object is the same instance as the current object.
		/// </summary>
		/// <param name="obj">the current object</param>
		/// <param name="other">the object to compare against</param>
		/// <returns><see langword="true"/> if they are the same; otherwise, <see langword="false"/>.</returns>
		public static bool RefEquals(this object obj, object other) {
			// Both operands are typed object, so == compares references even when the runtime type
			// overloads ==. Value types box separately, so 5.RefEquals(5) is false.
			return obj == other;
		}

	}
}
