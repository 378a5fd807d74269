/*
 * Keeps the package and command-set identifiers as string constants, with a Guid parsed from each.
 */
using System;

namespace SELDALOR.RunModeDownload.Vsx
{
    /// <summary>
    /// Guids of all those involved.
    /// </summary>
    static class GuidList
    {
        public const string guidRunModeDownloadVsxPkgString = "2075351f-509c-4a78-b8c1-cc7eecb7f6fb";
        public const string guidRMDCmdSetString = "B02AC670-F446-41f4-9AA9-9E392A8A1A1C";

        /// <summary>
        /// Parsed once, at type initialization, from the matching string constant above.
        /// </summary>
        public static readonly Guid guidRunModeDownloadVsxPkg = new Guid(guidRunModeDownloadVsxPkgString);
        public static readonly Guid guidRMDCmdSet = new Guid(guidRMDCmdSetString);
    }
}
