namespace JALROTIX.PVcPrjOrgPackage
{
    using System;

    /// <summary>
    /// Guids used for C# project organizer.
    /// </summary>
    internal static class GuidList
    {
        #region Constants

        /// <summary>
        /// GUID of the C# project organizer package.
        /// </summary>
        public const string guidPVcPrjOrgPackagePkgString = "9b1025c9-9dd4-4aaf-89ba-5445e0f381a5";

        /// <summary>
        /// GUID of the C# project organizer package command set.
        /// </summary>
        public const string guidPVcPrjOrgPackageCmdSetString = "5e99f3a0-ceae-498e-87ad-310a094f05ff";

        /// <summary>
        /// GUID of the C# project organizer tool window for persistence storage.
        /// </summary>
        public const string guidToolWindowPersistanceString = "2250d6a8-a25a-43e6-b2d3-bc501d390588";

        /// <summary>
        /// GUID of the shared controller device menu group.
        /// </summary>
        public const string guidControllerDeviceMenuCmdSetString = "39D28AF3-E975-4B34-BBE0-7F6FB0E9149A";
        #endregion

        /// <summary>
        /// Organizer command set.
        /// </summary>
        public static readonly Guid guidPVcPrjOrgPackageCmdSet =
            new Guid(guidPVcPrjOrgPackageCmdSetString);

        /// <summary>
        /// Controller device menu set.
        /// </summary>
        public static readonly Guid guidControllerDeviceMenuCmdSet =
            new Guid(guidControllerDeviceMenuCmdSetString);
    }
}
