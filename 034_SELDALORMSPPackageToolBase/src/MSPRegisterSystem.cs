using SELDALOR.Logger;
using Microsoft.Win32;

namespace SELDALOR.MSP.PackageToolBase
{
    public class MSPRegisterSystem : IMSPRegisterSystem
    {
        /// <summary>
        /// Returns null for blank arguments or a missing key. A missing value gives the default 0
        /// as an int, which callers' "is string" checks reject. The opened key is not disposed.
        /// </summary>
        public object GetLocalMachinekeyValue(string subKey, string keyName)
        {
            if (string.IsNullOrWhiteSpace(subKey) ||
                string.IsNullOrWhiteSpace(keyName))
            {
                return null;
            }
            RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey);
            if (key == null)
            {
                return null;
            }

            return key.GetValue(keyName, 0);
        }
    }
}
