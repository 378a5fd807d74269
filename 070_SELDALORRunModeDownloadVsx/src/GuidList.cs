namespace SELDALOR.RunModeDownload.Vsx
{
    using System;

    /// <summary>
    /// This class holds all GUIDs used for VSPackages and vsct files.
    /// The IDs of the commands must match those found in the .vsct file.
    /// </summary>
    /// <remarks>
    /// These Guids must be consistent with the value in 
    /// SELDALOR.RunModeDownload/Misc/Constants.cs (Namespace: SELDALOR.RunModeDownload).
    /// Otherwise, RMDButton picture will not refresh properly.
    /// </remarks>
    internal static class GuidList
    {
        /// <summary>
        /// Must equal the value in the Guid attribute on the package class, which refers to this
        /// constant.
        /// </summary>
        public const string guidRunModeDownloadVsxPkgVersionGuidString = "2075351f-509c-4a78-b8c1-cc7eecb7f6fb";
        public const string guidCtMenuGuidString = "F7D232CD-B8F1-4195-B39A-57B6D2005E14";
        public const string guidAcfVsxPkgString = "0620fc9e-3fd3-45a2-9d47-c1174b0ade2b";
        
        /// <summary>
        /// Must match the command set in the .vsct file; RmdConst.guidRMDCmdSet must hold the same
        /// value so toolbar buttons can be found.
        /// </summary>
        public static readonly Guid guidRMDCmdSet = new Guid("B02AC670-F446-41f4-9AA9-9E392A8A1A1C");
        public static readonly Guid guidAcfVsxPackage = new Guid(GuidList.guidAcfVsxPkgString);
    };
}
