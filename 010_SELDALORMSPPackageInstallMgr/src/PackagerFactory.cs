namespace SELDALOR.MSP.PackageInstallMgr
{
    public static class PackagerFactory
    {
        /// <summary>
        /// Both are created once per process and shared by every caller.
        /// </summary>
        private static IPackageInstaller installer = new MSPPackageInstaller();
        private static IPackageUninstaller uninstaller = new MSPPackageUninstaller();

        public static IPackageInstaller GetInstaller()
        {
            return installer;
        }

        public static IPackageUninstaller GetUninstaller()
        {
            return uninstaller;
        }
    }
}
