/*
 * MEF metadata view over each export's Category, Name and Version values.
 */
using System;

namespace SELDALOR.VersionControlFramework
{
    public interface IFileLoaderCapabilities
    {
        string Category { get; }
        string Name { get; }
        string Version { get; }
    }
}
