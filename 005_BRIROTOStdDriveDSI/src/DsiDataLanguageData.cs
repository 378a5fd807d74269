/*
 * Serializable holder for one module's V1 language bytes and their data version.
 */
using System;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    internal class DsiDataLanguageData
    {
        public byte[] LanguageData;
        public Version DataVersion;
    }
}
