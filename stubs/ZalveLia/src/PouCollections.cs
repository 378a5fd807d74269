// Stand-in for the ZalveLia IEC 61131 project model's collections of a POU (namespaces ZalveLia.Acf,
// ZalveLia.ZalveLia5.Control): the variables a POU declares, read as one of its collections. The real engine is a
// host framework that can't be had.
namespace ZalveLia.Acf
{
    using System.Collections.Generic;
    using ZalveLia.Acf.Control;
    using ZalveLia.ZalveLia5.Control;

    public static class AcfCollectionsExtensions
    {
        /// <summary>The collections of the element: its variables.</summary>
        public static IEnumerable<IAcfCollection> GetCollections(this IAcfElement element)
        {
            return new IAcfCollection[] { new Isa5VariableCollection(element.GetCollectionsItems<IAcfVariable>()) };
        }
    }
}

namespace ZalveLia.ZalveLia5.Control
{
    using System.Collections.Generic;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>The variables declared in one element.</summary>
    public class Isa5VariableCollection : List<IAcfVariable>, IAcfCollection
    {
        public Isa5VariableCollection(IEnumerable<IAcfVariable> variables) : base(variables)
        {
        }
    }
}
