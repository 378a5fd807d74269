using System;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public interface IUpdateValue
    {
        IEventSource EventSource { get; }
    }

    /// <summary>
    /// How a trendable value may be shown: not at all, trend only, or as an integer or a real
    /// graph.
    /// </summary>
    public enum DataUsage
    {
        NotTrendable,
        OnlyTrendable,
        IntegerGraph,
        RealGraph,
    }

    /// <summary>
    /// Source of value change notifications, and the gate for whether reads and writes may run.
    /// </summary>
    public interface IEventSource
    {
        event EventHandler<DataChangingInfo> DataRead;
        CanWorkResult CanRead();
        CanWorkResult CanWrite();
        IConnection Connection { get; }
    }

    public interface IChangingValue : IUpdateValue
    {
        KindredData LastRead { get; }
    }

    public interface IChangingValue<TData> : IChangingValue
    {
        new KindredData<TData> LastRead { get; }
    }

    public interface ITrendable : IChangingValue
    {
        DataUsage DataUsage { get; }

        IReadableValue ReadSource { get; }
    }

    public interface IConfigValue : IChangingValue
    {
        object SaveValueAsConfigData(KindredData data);
    }
}
