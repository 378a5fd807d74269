#region

using System;
using BRIROTO.BasicObjects;

#endregion

namespace BRIROTO.StdDrive
{
    /// <summary>
    /// A connection whose Options flags choose how the port is opened.
    /// </summary>
    public interface IStdDrvConnection : IConnection, IDisposable
    {
        /// <summary>
        /// How this connection opens the serial port/connection.
        /// </summary>
        StdDrvConnectionOptions Options
        { get; }
    }
}
