/*
 * Top-level serializable definition of file groups, with files keyed by file number.
 */
using System;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    internal class DsiFileGroupsDefinitionData
    {
        public Dictionary<ushort, DsiFileDefinitionData> Files;
    }
}
