/*
 * Holds the four Torroza network enable values and two asynchronous Begin writes. Each write takes
 * a DpiTorrozaIoEnable, a priority and a user token, and answers through a callback with
 * KindredData.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiTorrozaCommIoEnable
    {
        IDpiTorrozaNetworkEnableValue IoConfig { get; }
        IDpiTorrozaNetworkEnableValue IoActual { get; }
        IDpiTorrozaNetworkEnableValue ToDriveMs { get; }
        IDpiTorrozaNetworkEnableValue ToNetworkMs { get; }

        void BeginWriteGeneralEnable(DpiTorrozaIoEnable toSet, MessagePriority priority, Object userToken, Response<KindredData<DpiTorrozaIoEnable>> callback);
        void BeginWriteGeneralDisable(DpiTorrozaIoEnable toClear, MessagePriority priority, Object userToken, Response<KindredData<DpiTorrozaIoEnable>> callback);
    }
}
