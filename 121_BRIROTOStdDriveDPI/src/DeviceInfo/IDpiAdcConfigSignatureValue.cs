/*
 * A Guid config signature that is readable, writable and trendable and has supported and valid
 * flags. A byte change number, graphable as an integer, sits beside it.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    public interface IDpiAdcConfigSignatureValue : IReadableValue<Guid>, IWritableValue<Guid>, IConfigValue, ITrendable
    {
        IDpiDeviceInfoClass Owner { get; }
        bool IsSupported { get; }
        bool IsValid { get; }
    }

    public interface IDpiChangeNumberValue : IReadableValue<Byte>, IGraphableInteger
    {
        IDpiDeviceInfoInstance Owner { get; }
    }


}
