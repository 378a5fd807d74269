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

    /// <summary>
    /// Live state of a connection, as reported through IConnectionStatus.
    /// </summary>
    public enum StatusConnection : uint
    {
        Closed,
        Established,
        Lost,
        Disposed
    }
}
