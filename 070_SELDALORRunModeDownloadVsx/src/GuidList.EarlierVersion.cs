using System;

namespace SELDALOR.RunModeDownload.Vsx
{
    /// <summary>
    /// Guids of all those involved.
    /// </summary>
    static class GuidList
    {
        public const string guidRunModeDownloadVsxPkgString = "2075351f-509c-4a78-b8c1-cc7eecb7f6fb";
        public const string guidRMDCmdSetString = "F7D232CD-B8F1-4195-B39A-57B6D2005E14";

        /// <summary>
        /// Parsed once from the string constant so the attribute string and the runtime Guid always
        /// name the same package.
        /// </summary>
        public static readonly Guid guidRunModeDownloadVsxPkg = new Guid(guidRunModeDownloadVsxPkgString);
        /// <summary>
        /// Kept in step with the string form; command IDs resolved against this set must match it
        /// exactly.
        /// </summary>
        public static readonly Guid guidRMDCmdSet = new Guid(guidRMDCmdSetString);
    }
}
