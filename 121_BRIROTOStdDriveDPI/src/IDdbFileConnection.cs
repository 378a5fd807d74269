/*
 * Declares a connection over a Ddb file that reports what kind of module it holds and parses one
 * byte-numbered port into an IDdbPortInfo.
 */
using System;

using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI
{
    public interface IDdbFileConnection : IConnection, IDisposable
    {
        #region properties
        bool IsHIM { get; }
        bool IsCommModule { get; }
        bool IsRhinoOption { get; }
        bool NeedsToCorrectPort { get; }

        ResponseMessage<IDdbPortInfo> ParseDdbPort(Byte port);    
        #endregion
    }
}
