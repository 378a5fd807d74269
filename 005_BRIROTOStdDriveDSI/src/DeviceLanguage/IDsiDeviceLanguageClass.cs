/*
 * Reports whether a device's language selection is supported, gives its language value, and tells
 * whether parameter values are to be transposed.
 */
using System;
using BRIROTO.StdDrive;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using System.Runtime.InteropServices;

namespace BRIROTO.StdDrive.DSI.DeviceLanguage
{
    [Guid("56D4ECDB-C73D-493F-9946-0B0F834E4938")]
    public interface IDsiDeviceLanguageClass : IDsiModuleData
    {

        bool IsSupported
        {
            get;
        }

        IDsiLanguageValue Language
        {
            get;
        }

        bool TransposeParameterValues
        {
            get;
        }

    }

}
