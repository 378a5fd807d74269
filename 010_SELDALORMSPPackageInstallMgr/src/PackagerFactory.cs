namespace SELDALOR.MSP.PackageInstallMgr
{
    public static class PackagerFactory
    {
        /// <summary>
        /// The uninstaller is created once per process and shared; each install gets its own
        /// installer, so no package inherits the state of the one before it.
        /// </summary>
        private static IPackageUninstaller uninstaller = new MSPPackageUninstaller();

        public static IPackageInstaller GetInstaller()
        {
            return new MSPPackageInstaller();
        }

        public static IPackageUninstaller GetUninstaller()
        {
            return uninstaller;
        }
    }
}
