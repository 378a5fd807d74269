using System;
using System.Collections.Generic;

namespace BRIROTO.DataModel.Storage
{
    /// <summary>
    /// The module data stores of a section, kept by a back end (a store package), read by Guid and
    /// written as parts.
    /// </summary>
    public interface IModuleStoreSectionDict : IDictionary<Guid, MelvizaModuleDataStore>
    {
    }
}
