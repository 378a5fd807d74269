using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Core.DistributedComponents;

namespace SELDALOR.PVC.vsx
{
    /// <summary>
    /// Binds the package files of operator-panel projects to their documents, one PvcLibrary per file while it stays
    /// open. No file of the product names the package file's extension; ".pvc" is this part's own name for it.
    /// </summary>
    // This GUID is chosen here; no file of the product gives one.
    [Guid("5C1E7A3B-9D42-4F86-B0E5-2A6D8F14C937")]
    public class PvcDocumentManager : AcfService, IAcfDocumentManager
    {
        public const string PackageFileExtension = ".pvc";

        private readonly Dictionary<string, PvcLibrary> m_libraries = new Dictionary<string, PvcLibrary>(StringComparer.OrdinalIgnoreCase);

        public PvcDocumentManager(IServiceProvider host)
            : base(host)
        {
        }

        public IAcfDocument Bind(FileInfo file)
        {
            if (!string.Equals(file.Extension, PackageFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            PvcLibrary library;
            if (!m_libraries.TryGetValue(file.FullName, out library))
            {
                library = new PvcLibrary(file);
                m_libraries[file.FullName] = library;
            }
            return library;
        }

        public IAcfDocument Bind(string moniker)
        {
            return Bind(new FileInfo(moniker));
        }

        public bool Synchronize(IAcfDocument document)
        {
            return true;
        }
    }
}
