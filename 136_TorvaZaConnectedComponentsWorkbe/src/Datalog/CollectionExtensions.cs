namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Datalog
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    /// <summary>
    /// Static class representing extension methods for strongly typed objects
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Extension method to convert the IEnumerable to ObservableCollection
        /// </summary>
        /// <typeparam name="T">the type to which Observable collection is converted</typeparam>
        /// <param name="coll">source collection</param>
        /// <returns>ObservableCollection</returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll)
        {
            // Each call builds a new collection, so later changes to it never reach the source
            // sequence, and the source is enumerated once in its own order.
            ObservableCollection<T> c = new ObservableCollection<T>();
            foreach (var e in coll)
            {
                c.Add(e);
            }

            // An empty source gives an empty collection; a null source throws when the loop
            // starts.
            return c;
        }
    }
}
