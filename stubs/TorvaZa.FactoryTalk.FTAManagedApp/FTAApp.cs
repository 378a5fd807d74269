// Stand-in for the activation managed client (TorvaZa.FactoryTalk.FTAManagedApp): it initializes
// the client by loading the native licence library FTAStub (stubs/TorvaZa.FactoryTalk.FTAManagedApp/FTAStub.c),
// which refuses every licence.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorvaZa.FactoryTalk.FTAManagedApp
{
    public class FTAApp
    {
        // Init's result codes: success, the library not found, it reports no API, a stub path that doesn't exist.
        private const int Success = 0, LoadLibraryFail = 3, InitFail = 4, PathFail = 5;

        private IWin32Window owner;

        [DllImport("FTAStub.dll", EntryPoint = "Flex_GetAPIVersion")]
        private static extern uint Flex_GetAPIVersion();

        /// <summary>Loads the licence library (from stubPath when given); fails when it can't be found.</summary>
        public int Init(string uniqueID, string productID, string stubPath, bool hasUI, IWin32Window owner, CultureInfo culture)
        {
            if (stubPath != null && !Directory.Exists(stubPath))
            {
                return PathFail;
            }
            this.owner = owner;
            try
            {
                return Flex_GetAPIVersion() == 0 ? InitFail : Success;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return LoadLibraryFail;
            }
        }

        public void SetHwndOwner(IWin32Window owner)
        {
            this.owner = owner;
        }
    }
}
