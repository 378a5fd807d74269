// Stand-in for the ZalveLia workbench's import/export service (namespaces ZalveLia.Acf,
// ZalveLia.ZalveLia5.Core.DistributedComponents, ZalveLia.ZalveLia5.Workbench.ImportExport). The real service
// writes a project's task structure to an archive; here the element tree under the provider is written to a
// plain text file (one line an element: depth and name) and read back under the provider: an element missing
// there is added, one that stands there already is kept (the file holds only names).
namespace ZalveLia.Acf
{
    /// <summary>A project element that also hands out the workbench's services.</summary>
    public interface IAcfServiceProviderElement : IAcfElement, System.IServiceProvider
    {
    }
}

namespace ZalveLia.ZalveLia5.Workbench.ImportExport
{
    /// <summary>What an import or export carries.</summary>
    public enum ImportExportContent
    {
        TaskStructure
    }

    public class ImportExportOptions
    {
        /// <summary>No dialog is shown.</summary>
        public bool Silent { get; set; }

        public ImportExportContent Content { get; set; }

        /// <summary>An imported element replaces an existing one of the same name instead of standing beside it (the
        /// stand-in's file holds only names, so the element there is kept).</summary>
        public bool OverwriteDuplicatesConfigurationOrResource { get; set; }
    }
}

namespace ZalveLia.ZalveLia5.Core.DistributedComponents
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using ZalveLia.Acf;
    using ZalveLia.ZalveLia5.Workbench.ImportExport;

    public class Isa5ImportExportService
    {
        public void Export(string path, IAcfServiceProviderElement provider, ImportExportOptions options, object state)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            var lines = new List<string>();
            foreach (var child in provider.GetCollectionsItems<IAcfElement>())
            {
                Write(child, 0, lines);
            }
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllLines(path, lines);
        }

        public void Import(string path, IAcfServiceProviderElement provider, ImportExportOptions options, object state)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            var root = provider as AcfElement;
            if (root == null || !File.Exists(path))
            {
                return;
            }
            var parents = new List<AcfElement> { root };
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                int depth = int.Parse(line.Substring(0, tab));
                string name = line.Substring(tab + 1);
                AcfElement parent = parents[depth];
                AcfElement element = parent.GetCollectionsItems<AcfElement>().FirstOrDefault(e => e.Name == name) ?? parent.Add(new AcfElement(name));
                parents.RemoveRange(depth + 1, parents.Count - depth - 1);
                parents.Add(element);
            }
        }

        private static void Write(IAcfElement element, int depth, List<string> lines)
        {
            lines.Add(depth + "\t" + element.Name);
            foreach (var child in element.GetCollectionsItems<IAcfElement>())
            {
                Write(child, depth + 1, lines);
            }
        }
    }
}
