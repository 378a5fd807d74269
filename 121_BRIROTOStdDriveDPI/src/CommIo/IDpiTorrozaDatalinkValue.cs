/*
 * Reads as DatalinkValueInfo but is written as a raw UInt32. Its helpers list the legal values,
 * expand a UInt32 into its full info and map a datalink value to a basic parameter item.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;


namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiTorrozaDatalinkValue : IReadableValue<DatalinkValueInfo>, IWritableValue<UInt32>
    {
        IDpiHostIoClass Owner { get; }
        List<DatalinkValueInfo> GetLegalValues();
        DatalinkValueInfo GetFullValue(UInt32 value);
        IDpiParameterInstance Parameter { get; }
        IDpiBasicParameterItem GetParameter(UInt32 datalinkValue);
    }
}
