/*
 * Serializable V1 form of a language package, holding one entry per module.
 */
using System;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
    [Serializable]
    internal class DsiLangSaveData
    {
        public Dictionary<Guid, DsiDataLanguageData> LanguageData;
    }
}
