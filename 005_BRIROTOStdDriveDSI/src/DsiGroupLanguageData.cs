/*
 * Serializable V1 record that holds one group's name for language data.
 */
using System;
using BRIROTO.DataModel.Files;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    class DsiGroupLanguageData
    {
        public String Name;
    }
}
