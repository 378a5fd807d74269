/*
 * V2 record that holds one group's name, stored in a list.
 */
using System;
using BRIROTO.DataModel.V1Files;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    class DsiGroupLanguageDataV2
    {
        public String Name;        
    }
}
