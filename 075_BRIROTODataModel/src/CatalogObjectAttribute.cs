using System;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Marks an ICatalogObject class with the catalog id (a GUID string) it is registered under,
    /// and the name shown for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CatalogObjectAttribute : Attribute
    {
        public CatalogObjectAttribute(string id)
        {
            Id = new Guid(id);
        }

        public Guid Id { get; private set; }

        public string DisplayName { get; set; }
    }
}
