/*
 * Declares connection status types. IConnectionStatus is a changing, integer-graphable value of
 * StatusConnection. StatusConnection has four distinct states, Closed 0 through Disposed 3, and
 * every other name equals one of them, so the default is Closed and Unknown also counts as Closed.
 */
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public interface IConnectionDisplay
    {
        string ConnectionPathDisplay { get; }
    }

    public interface IConnectionStatus : IChangingValue<StatusConnection>, IGraphableInteger
    {
        StatusConnection Status { get; }
    }

    public enum StatusConnection : uint
    {
        Closed,
        Established,
        Lost,
        Disposed,

        // Other names callers use for the states above.
        Online = Established,
        Connected = Established,
        CommunicationsConnected = Established,
        Normal = Established,
        Success = Established,
        Working = Established,
        Offline = Closed,
        OfflineNoData = Closed,
        Disconnected = Closed,
        Disconnecting = Closed,
        NotConnected = Closed,
        NoConnection = Closed,
        Canceled = Closed,
        Unknown = Closed,
        Error = Lost,
        NotCommunicating = Lost,
        FullyDisposed = Disposed
    }
}
