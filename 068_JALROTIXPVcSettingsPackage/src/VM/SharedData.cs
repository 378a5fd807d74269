/*
 * Static string-to-int dictionary with no initializer, so it is null until assigned.
 */
using System.Collections.Generic;

namespace JALROTIX.PVcSettingsPackage.VM
{
    class SharedData
    {
        internal static Dictionary<string, int> RsTagTypeLengthDic;
    }
}
