// Stand-in for the ZalveLia workbench framework's element model (namespace ZalveLia.Acf): elements that hold
// child collections, read through GetCollectionsItems<T>(). The real framework is a host that can't be had.
namespace ZalveLia.Acf
{
    using System.Collections.Generic;
    using System.Linq;

    public interface IAcfElement
    {
        string Name { get; }
    }

    /// <summary>In-memory element: a name, a parent and the child elements added to it.</summary>
    public class AcfElement : IAcfElement
    {
        private readonly List<IAcfElement> items = new List<IAcfElement>();

        public AcfElement(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public object Parent { get; private set; }

        public T Add<T>(T child) where T : IAcfElement
        {
            items.Add(child);
            var element = child as AcfElement;
            if (element != null)
            {
                element.Parent = this;
            }
            return child;
        }

        public bool Remove(IAcfElement child)
        {
            return items.Remove(child);
        }

        internal IEnumerable<T> Items<T>()
        {
            return items.OfType<T>();
        }
    }

    public static class AcfElementExtensions
    {
        /// <summary>The children of the element that are of type T, in the order they were added.</summary>
        public static IEnumerable<T> GetCollectionsItems<T>(this IAcfElement element)
        {
            var e = element as AcfElement;
            return e == null ? Enumerable.Empty<T>() : e.Items<T>().ToList();
        }

        /// <summary>The element's name qualified by the names of its parents, separated by dots.</summary>
        public static string QualifiedName(this IAcfElement element)
        {
            var e = element as AcfElement;
            var parent = e == null ? null : e.Parent as IAcfElement;
            return parent == null ? element.Name : parent.QualifiedName() + "." + element.Name;
        }
    }
}
