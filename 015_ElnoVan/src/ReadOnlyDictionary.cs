namespace ElnoVan
{
    using System.Collections.Generic;

    /// <summary>
    /// A read-only view of a dictionary; changes to the wrapped dictionary show through.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
