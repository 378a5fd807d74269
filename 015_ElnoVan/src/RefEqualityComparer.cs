namespace ElnoVan
{
    using System.Collections.Generic;

    /// <summary>
    /// Compares by reference only, whatever Equals the type overrides.
    /// </summary>
    public sealed class RefEqualityComparer<T> : IEqualityComparer<T>
    {
        public static readonly RefEqualityComparer<T> Instance = new RefEqualityComparer<T>();

        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetReferenceHashCode();
        }
    }
}
