/*
 * V2 record of a file's name and its group names, kept in list order.
 */
using System;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
    class DsiFileLanguageDataV2
    {
        public String Name;
        public List<DsiGroupLanguageDataV2> GroupLanguageData;
    }
}
