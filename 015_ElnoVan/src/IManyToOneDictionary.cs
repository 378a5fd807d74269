namespace ElnoVan
{
    using System.Collections.Generic;

    /// <summary>
    /// A dictionary where many keys may map to one value; ValueKeys gives the keys of each value.
    /// </summary>
    public interface IManyToOneDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        IDictionary<TValue, ICollection<TKey>> ValueKeys { get; }
    }
}
