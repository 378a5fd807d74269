/*
 * Exposes a connection's underlying stream together with a compact flag.
 */
using System.IO;

using System.Resources;
using My.Resources;

using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel.UseFile
{
    public interface INativeFileConnection
    {
        Stream FileStream { get; }

        bool IsCompact { get; }
    }

}
