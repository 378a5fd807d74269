/*
 * Declares the communication I/O contract. A comm I/O class exposes its controller tag lists, a
 * settable custom XML node, its host I/O and a fault action group. Each member of that group
 * points back to its Owner.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.BasicObjects;
using System.Xml;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// A fault action read and written as DpiFaultAction, paired with the enum parameter instance
    /// that holds it.
    /// </summary>
    public interface IDpiCommIoFaultActionValue : IReadableValue<DpiFaultAction>, IWritableValue<DpiFaultAction>
    {
        IDpiCommIoFaultAction Owner { get; }
        IDpiParameterInstanceEnum Parameter { get; }
    }

    public interface IDpiCommIoFaultAction
    {
        IDpiCommIoClass Owner { get; }

        IDpiCommIoFaultActionValue CommFaultAction { get; }
        IDpiCommIoFaultActionValue IdleFaultAction { get; }
        IDpiCommIoFaultActionValue PeerFaultAction { get; }
        IDpiCommIoFaultActionValue MessageFaultAction { get; }

        IDpiParameterInstanceBit FaultConfigLogic { get; }

        IDpiParameterInstance FaultConfigReference { get; }
        ReadOnlyCollection<IDpiParameterInstance> FaultConfigDatalinks { get; }
    }

    [System.Runtime.InteropServices.Guid("B274191D-3CFB-4D89-BF92-73643047F2A9")]
    public interface IDpiCommIoClass : IDpiModuleData
    {
        IList<DpiCommIoTag> GetToControllerTags();
        IList<DpiCommIoTag> GetFromControllerTags();

        XmlNode CustomXmlTag
        {
            get;
            set;
        }

        IDpiHostIoClass Host { get; }
        IDpiCommIoFaultAction FaultAction { get; }

    }
}
