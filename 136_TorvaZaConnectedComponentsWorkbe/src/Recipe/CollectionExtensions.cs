/*
 * Copies any sequence into a new ObservableCollection in enumeration order, so the result raises
 * change notifications; empty input gives an empty collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Recipe
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll)
        {
            var c = new ObservableCollection<T>();
            foreach (var e in coll) c.Add(e);
            return c;
        }
    }
}
