/*
 * A controller I/O size read and written as UInt32. It reports whether a config parameter backs
 * it, and SetIoSize returns a KindredData result.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiSiControllerIoSizeValue : IReadableValue<UInt32>, IWritableValue<UInt32>
    {
        IDpiSiDatalinks Owner { get; }
        bool IsConfigParameterBacked { get; }
        IDpiParameterInstance Parameter { get; }
        IDpiParameterInstance DatalinkActual { get; }

        KindredData<UInt32> SetIoSize(UInt32 size);
    }
}
