/*
 * Serializable V1 record of a file's name and its groups, keyed by ushort number.
 */
using System;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    class DsiFileLanguageData
    {
        public String Name;
        public Dictionary<ushort, DsiGroupLanguageData> GroupLanguageData;
    }
}
