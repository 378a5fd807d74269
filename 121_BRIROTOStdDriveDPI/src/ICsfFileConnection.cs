/*
 * Declares a connection over a Csf file that reports its format version, instance count, upload
 * type and protocol, lists its byte-numbered ports, and parses one port on request.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DPI
{
    public interface ICsfFileConnection : IConnection, IDisposable
    {
#region properties
        ushort FileFormatVersion { get; }
        ushort NumberOfInstances { get; }
        TypeOfUpload TypeOfUpload { get; }
        ConnectionProtocol ConnectionProtocol { get; }

        ResponseMessage<ICsfPortInfo> ParseCsfPort(Byte port);
        IList<byte> PortList { get; }
        #endregion
    }
}
