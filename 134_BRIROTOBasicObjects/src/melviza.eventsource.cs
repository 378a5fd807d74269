/*
 * Declares how changing values report and classify their data. Each value names an event source
 * that raises DataRead and tells whether reads and writes can proceed over its connection. Values
 * expose their last read data, and trendable ones state how they may be graphed.
 */
using System;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public interface IUpdateValue
    {
        IEventSource EventSource { get; }
    }

    /// <summary>
    /// Only four distinct values exist, NotTrendable 0 through RealGraph 3, so NotTrendable is the
    /// default; each later name equals one of the four, for example Both equals IntegerGraph and
    /// SaveAndRestore equals RealGraph.
    /// </summary>
    public enum DataUsage
    {
        NotTrendable,
        OnlyTrendable,
        IntegerGraph,
        RealGraph,

        // Names the callers use for the same four forms.
        Trendable = OnlyTrendable, Changing = OnlyTrendable, Chart = OnlyTrendable, Graphable = OnlyTrendable,
        Status = OnlyTrendable, Monitoring = OnlyTrendable, Read = OnlyTrendable, Display = OnlyTrendable,
        Event = OnlyTrendable, Runtime = OnlyTrendable,
        Integer = IntegerGraph, Binary = IntegerGraph, AsDecimal = IntegerGraph, NumberTrend = IntegerGraph,
        Both = IntegerGraph,
        Real = RealGraph, Floating = RealGraph, UseScaledData = RealGraph,
        Config = NotTrendable, Configuration = NotTrendable, ConfigurableOrReadable = NotTrendable,
        Writing = NotTrendable, Info = NotTrendable, Document = NotTrendable, SaveToFile = NotTrendable,
        SaveLogFooter = NotTrendable, IoOnly = NotTrendable, InSystem = NotTrendable, Global = NotTrendable,
        ReadOnly = NotTrendable, Virtual = NotTrendable, System = NotTrendable, TransmitOption = NotTrendable,
        AllDrives = NotTrendable, ProductType = NotTrendable,
        Optional = OnlyTrendable, Used = OnlyTrendable, Monitor = OnlyTrendable, InformationPanelStateControl = OnlyTrendable, ByDefinition = NotTrendable,
        Enumerated = IntegerGraph, ReadNumber = IntegerGraph, GeneralEventHandling = IntegerGraph, StatusBits = IntegerGraph, Diagnostic = IntegerGraph, SaveAndRestore = RealGraph,
    }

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
        /// <summary>
        /// Hides the untyped LastRead with a typed one; since the two differ only in type, a class
        /// implementing both must supply one of them explicitly.
        /// </summary>
        new KindredData<TData> LastRead { get; }
    }

    public interface ITrendable : IChangingValue
    {
        DataUsage DataUsage { get; }

        IReadableValue ReadSource { get; }
    }

    /// <summary>
    /// Turns read data into an object for storing as configuration.
    /// </summary>
    public interface IConfigValue : IChangingValue
    {
        object SaveValueAsConfigData(KindredData data);
    }
}
