using SELDALOR.Logger;
using Microsoft.Win32;

namespace SELDALOR.MSP.PackageToolBase
{
    public class MSPRegisterSystem : IMSPRegisterSystem
    {
        /// <summary>
        /// Returns null for blank arguments, a missing key or a missing value. The opened key is not
        /// disposed.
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

            return key.GetValue(keyName);
        }
    }
}
