/*
 * Serializable V1 container that maps ushort keys to per-file language data, built and read by the
 * V2 converters.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel.Files;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    class DsiFileGroupsLanguageData
    {
        public Dictionary<ushort, DsiFileLanguageData> FileLanguageData;
    }
}
