// Stand-in for the workbench shell service (ZalveLia.Acf.Core.Shell.IAcfShell): the shell hands it to its
// packages; here only the registry root that the about box reads.
namespace ZalveLia.Acf.Core.Shell
{
    public interface IAcfShell
    {
        /// <summary>The product's key under HKEY_LOCAL_MACHINE.</summary>
        string LocalRegistryRoot { get; }
    }
}
