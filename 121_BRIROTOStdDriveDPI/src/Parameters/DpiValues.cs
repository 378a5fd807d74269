namespace BRIROTO.StdDrive.DPI.Parameters
{
    using BRIROTO.BasicObjects;
    using System.Collections.ObjectModel;

    /// <summary>
    /// One link value of a parameter instance.
    /// </summary>
    public interface IDpiLinkValue : IConfigValue, IReadableValue<ushort>, IWritableValue<ushort>, 
        IGraphableInteger
    {
        /// <summary>
        /// The parameter instance whose link this value reads and writes.
        /// </summary>
        IDpiParameterInstance Owner { get; }
    }

    /// <summary> Write only command value on Dpi Parameter Class node level.</summary>
    public interface IDpiNvsCommandValue : IWritableValue<NVSWriteCommand>, IUpdateValue
    {
        /// <summary>
        /// Writing an NVSWriteCommand value sends that command to the node of the owner class.
        /// </summary>
        IDpiParameterClass Owner { get; }
    }

    /// <summary> Read only value -Mask-on Dpi Parameter Class node level. </summary>
    public interface IDpiNvsParameterChecksumValue : IReadableValue<ushort>, IChangingValue<ushort>
    {
        /// <summary>
        /// Compare this with an earlier reading to detect that the parameter values in NVS have
        /// changed.
        /// </summary>
        IDpiParameterClass Owner { get; }
    }

    /// <summary> Read only value -Mask-on Dpi Parameter Class node level. </summary>
    public interface IDpiNvsLinkChecksumValue : IReadableValue<ushort>, IChangingValue<ushort>
    {
        /// <summary>
        /// Compare this with an earlier reading to detect that the links have changed.
        /// </summary>
        IDpiParameterClass Owner { get; }
    }

    /// <summary> Write only value on Dpi Parameter Class node level. </summary>
    public interface IDpiLinkCommandValue : IWritableValue<LinkCommand>, IUpdateValue
    {
        IDpiParameterClass Owner { get; }
    }

    /// <summary>
    /// The datalink numbers from the network, read once by ReadDatalinksFromNet.
    /// </summary>
    public interface IDpiDatalinksFromNetValue : IReadableValue<ReadOnlyCollection<ushort>>, IChangingValue<ReadOnlyCollection<ushort>>
    {
        IDpiParameterClass Owner { get; }
    }

    /// <summary>
    /// The datalink numbers to the network, read once by ReadDatalinksToNet.
    /// </summary>
    public interface IDpiDatalinksToNetValue : IReadableValue<ReadOnlyCollection<ushort>>, IChangingValue<ReadOnlyCollection<ushort>>
    {
        IDpiParameterClass Owner { get; }
    }
}
