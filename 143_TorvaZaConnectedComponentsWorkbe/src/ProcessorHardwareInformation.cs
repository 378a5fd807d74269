/*
 * Holds the processor and base hardware identity read from the device: two catalog number strings
 * plus series and revision words. FromPacket fills the five properties from a packet of exactly
 * FileSize bytes in a fixed field order. ToPacket throws, so the object is only filled from the
 * device, and GetUploadDownloadInfo matches this by offering upload information and null for
 * download. Equals compares the five fields after the base comparison succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
/// <summary>
/// Model implementation of the HardwareInformation.csx file
/// </summary>
[Serializable]
[TypeVersionAttribute("1.0")]
public class ProcessorHardwareInformation : CIPFile
{
    private const string DefaultProcessorCatalogNumber = "";
    private const UInt16 DefaultProcessorSeries = 0x0;
    private const string DefaultHardwareCatalogNumber = "";
    private const UInt16 DefaultBaseSeries = 0x001;
    private const UInt16 DefaultBaseRevision = 0x001;

    /// <summary>
    /// Passes fixed values to the CIPFile base, then sets each property to its default, so an
    /// object not yet filled from the device has processor series zero and base series and revision
    /// one.
    /// </summary>
    public ProcessorHardwareInformation()
        : base(308, 24)
    {
        ProcessorCatalogNumber = DefaultProcessorCatalogNumber;
        ProcessorSeries = DefaultProcessorSeries;
        BaseHardwareCatalogNumber = DefaultHardwareCatalogNumber;
        BaseSeries = DefaultBaseSeries;
        BaseRevision = DefaultBaseRevision;
    }
    #region IMainProcessorInformation Members

    /// <summary>
    /// Gets or sets Processor Catalog Number property
    /// </summary>
    [Description("Processor Catalog Number")]
    [Category("Processor Hardware Information")]
    [ReadOnly(true)]
    public String ProcessorCatalogNumber { get; set; }

    /// <summary>
    /// Gets or sets Processor Series property
    /// </summary>
    [Description("Processor Series")]
    [Category("Processor Hardware Information")]
    [ReadOnly(true)]
    public UInt16 ProcessorSeries { get; set; }

    /// <summary>
    /// Gets or sets Base Hardware Catalog Number property
    /// </summary>
    [Description("Base Hardware Catalog Number")]
    [Category("Processor Hardware Information")]
    [ReadOnly(true)]
    public String BaseHardwareCatalogNumber { get; set; }

    /// <summary>
    /// Gets or sets Base Series property
    /// </summary>
    [Description("Base Series")]
    [Category("Processor Hardware Information")]
    [ReadOnly(true)]
    public UInt16 BaseSeries { get; set; }

    /// <summary>
    /// Gets or sets Base Hardware Revision property
    /// </summary>
    [Description("Processor Revision")]
    [Category("Processor Hardware Information")]
    [ReadOnly(true)]
    public UInt16 BaseRevision { get; set; }


    #endregion

    public override Guid GetGuid()
    {
        return SuperTDBConstants.GUID_PHI;
    }

    public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
    {
        // A null array or any length other than FileSize throws ArgumentException before any
        // property changes, so a bad packet leaves the previous values in place.
        if (data == null || data.Count() != FileSize)
        {
            throw new System.ArgumentException();
        }
        MemoryStream stream = new MemoryStream(data);

        // Fields are read back to back in this order: a 10-character processor catalog number, the
        // processor series word, an 8-character base catalog number, then the base series and base
        // revision words.
        BinaryReader reader = new OptimusReader(stream);

        // The string keeps every character read, so any trailing NUL characters stay part of the
        // value and take part in Equals.
        ProcessorCatalogNumber = new String(reader.ReadChars(10));

        ProcessorSeries = reader.ReadUInt16();

        BaseHardwareCatalogNumber = new String(reader.ReadChars(8));

        BaseSeries = reader.ReadUInt16();

        BaseRevision = reader.ReadUInt16();
    }

    public override byte[] ToPacket(ICIPServiceCommand cmd)
    {
        throw new NotSupportedException();
    }

    public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
    {
        return base.ActionToServiceConversion(action);
    }

    private List<ICIPServiceCommand> SetToServiceCodeConversion()
    {
        List<ICIPServiceCommand> commands = new List<ICIPServiceCommand>();
        return commands;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // The same instance is equal at once. Otherwise the base comparison must succeed and obj
        // must be a ProcessorHardwareInformation, and all five hardware fields must match, or the
        // result stays false.
        if (Object.ReferenceEquals(this, obj))
        {
            return true;
        }
        bool result = false;
        if (base.Equals(obj))
        {
            ProcessorHardwareInformation temp = obj as ProcessorHardwareInformation;
            if (temp != null)
            {
                result = ProcessorCatalogNumber == temp.ProcessorCatalogNumber && 
                         ProcessorSeries == temp.ProcessorSeries &&
                         BaseHardwareCatalogNumber == temp.BaseHardwareCatalogNumber &&
                         BaseSeries == temp.BaseSeries && 
                         BaseRevision == temp.BaseRevision;
            }
        }
        return result;
    }
    public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
    {
        // Download yields null, and any other value yields upload information with the upload GUID
        // and the value 15.
        if (uploadDownloadType == eUploadDownload.Download)
        {
            return null;
        }
        else
        {
            return new UploadDownloadInfo(eUploadDownload.Upload,
                new System.Collections.Generic.List<Guid> { SuperTDBConstants.GUID_Upload },
                15);
        }
    }
}
}
