/*
 * Gives a host's datalink parameter numbers and its datalink values, split by direction (to drive
 * or to network) and by port (0 or 1).
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI.CommIo
{

    [Guid("CDB1E883-2415-416D-A8C2-8A0422D000D8")]
    public interface IHsDsiHostIoClass : IDsiModuleData
    {

        /// <summary>
        /// Because this is a HashSet, each parameter number appears at most once and membership can
        /// be tested directly.
        /// </summary>
        HashSet<ushort> DatalinkParameters
        {
            get;
        }

        ReadOnlyCollection<IHsDsiDatalinkValue> ToDrivePort0Datalinks
        {
            get;
        }

        ReadOnlyCollection<IHsDsiDatalinkValue> ToNetworkPort0Datalinks
        {
            get;
        }

        ReadOnlyCollection<IHsDsiDatalinkValue> ToDrivePort1Datalinks
        {
            get;
        }

        ReadOnlyCollection<IHsDsiDatalinkValue> ToNetworkPort1Datalinks
        {
            get;
        }
    } // end interface IHsDsiHostIoClass
}
