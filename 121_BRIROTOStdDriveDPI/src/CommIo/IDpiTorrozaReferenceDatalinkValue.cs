/*
 * A reference datalink value read and written both as its datalink types and as DpiIndirect. Its
 * Parameter hides the base one with an ExtParRef instance.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiTorrozaReferenceDatalinkValue : IDpiTorrozaDatalinkValue, IReadableValue<DatalinkValueInfo>, IWritableValue<UInt32>, IReadableValue<DpiIndirect>, IWritableValue<DpiIndirect>
    {
        IDpiParameterInstanceExtParRef Parameter { get; }
    }
}
