/*
 * Models the remote LCD configuration exchanged with the device as a packet of 16-bit words.
 * ControlWord packs flags: bit 10 enables the serial port for the remote LCD, bit 6 the customized
 * boot message, bits 3 and 4 the backlight color and bits 0 and 1 the backlight mode. The private
 * serialPortForRemoteLCD flag mirrors bit 10; the constructor, the UserConfigured setter and
 * FromPacket keep the two in step. FromPacket and ToPacket use the same order of twelve words, so
 * a packet read and written back keeps every field, with the reserved word written as zero.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.RemoteLCD;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using System.IO;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Linq;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
/// <summary>
/// Model implementation of the LCDConfiguration.csx file
/// </summary>


[Serializable]
[TypeVersionAttribute("6.0")]
public class RemoteLCDConfig : CIPFile
{
    private const UInt16 SERIALPORT_FOR_REMOTE_LCD_ENABLE = (1<<10); // Bit 10
    private const UInt16 CUSTOMIZED_BOOT_MSG_ENABLE       = (1 << 6); // Bit 6

    /// <summary>
    /// Color values occupy bits 3 and 4: white is zero, blue sets bit 3, red sets bit 4 and green
    /// sets both, giving 0x18.
    /// </summary>
    private const UInt16 BACKLIGHT_COLOR_WHITE                 = 0;
    private const UInt16 BACKLIGHT_COLOR_BLUE                  = (1 << 3);
    private const UInt16 BACKLIGHT_COLOR_RED                   = (1 << 4);
    private const UInt16 BACKLIGHT_COLOR_GREEN                 = (1 << 3) | (1 << 4);

    /// <summary>
    /// Mode values occupy bits 0 and 1: always off is zero, on for a time sets bit 0 and always on
    /// sets bit 1.
    /// </summary>
    private const UInt16 BACKLIGHT_COLOR_MODE_ALWAYS_OFF       = 0;
    private const UInt16 BACKLIGHT_COLOR_MODE_ON_FOR_TIME      = (1 << 0);
    private const UInt16 BACKLIGHT_COLOR_MODE_ALWAYS_ON        = (1 << 1);

    #region Serial port for remote LCD support
    private bool serialPortForRemoteLCD = true; // LCD config counts on the serial port, it should not be allowed to change its setting

    public RemoteLCDConfig()
        : base(345, 24)
    {
        BacklightTime = RemoteLCD_PPICD_Constants.RemoteLCD_BacklightTime_Default;
        LCDContrast = RemoteLCD_PPICD_Constants.RemoteLCD_Contrast_Default;
        P_Button = 1;
        // Field initializers run before this body, so serialPortForRemoteLCD is already true and
        // the check below always adds bit 10: 0x0040 | 0x0000 | 0x0001 gives 0x0041, then | 0x0400
        // gives 0x0441.
        ControlWord = CUSTOMIZED_BOOT_MSG_ENABLE; // Enabling boot message by default;
        ControlWord = (UInt16)(ControlWord | BACKLIGHT_COLOR_WHITE | BACKLIGHT_COLOR_MODE_ON_FOR_TIME);
        if (true == serialPortForRemoteLCD)
        {
            ControlWord = (UInt16)(ControlWord | SERIALPORT_FOR_REMOTE_LCD_ENABLE);
        }

    }
    /// <summary>
    /// Returns the cached flag, not bit 10 of ControlWord, so writing ControlWord directly does not
    /// change this value until the next FromPacket.
    /// </summary>
    public bool UserConfigured
    {
       get
       {
            return serialPortForRemoteLCD;
       }
        // Setting true only adds bit 10 and keeps the other bits. Setting false clears bit 10 alone
        // and keeps the other bits.
        set
        {
            serialPortForRemoteLCD = value;
            if (true == serialPortForRemoteLCD)
            {
                ControlWord = (UInt16)(SERIALPORT_FOR_REMOTE_LCD_ENABLE | ControlWord);
            }
            else
            {
                ControlWord = (UInt16)(ControlWord & ~SERIALPORT_FOR_REMOTE_LCD_ENABLE);
            }
        }
    }
    #endregion
    #region IRemoteLCDConfig Members

    /// <summary>
    /// LCDTypeConfigured member 
    /// </summary>
    public byte LCDTypeConfigured { get; set; }
    /// <summary>
    /// LCDTypeActual member 
    /// </summary>
    public byte LCDTypeActual { get; set; }
    /// <summary>
    /// LCDSeries member 
    /// </summary>
    public byte LCDSeries { get; set; }
    /// <summary>
    /// LCDRevision member 
    /// </summary>
    public byte LCDRevision { get; set; }
    /// <summary>
    /// LCDFWRevision member 
    /// </summary>
    public UInt16 LCDFWRevision { get; set; }
    /// <summary>
    /// ControlWord member 
    /// </summary>
    public UInt16 ControlWord { get; set; }
    /// <summary>
    /// LCDStatus member 
    /// </summary>
    public UInt16 LCDStatus { get; set; }
    /// <summary>
    /// KeyPadInputStatus member 
    /// </summary>
    public UInt16 KeyPadInputStatus { get; set; }
    /// <summary>
    /// DataInputTimeout member 
    /// </summary>
    public UInt16 DataInputTimeout { get; set; }
    /// <summary>
    /// OperationError member 
    /// </summary>
    public UInt16 OperationError { get; set; }
    /// <summary>
    /// P_Button member 
    /// </summary>
    public UInt16 P_Button { get; set; }
    /// <summary>
    /// LCDContrast member
    /// </summary>
    public UInt16 LCDContrast { get; set; }
    /// <summary>
    /// BacklightTime member
    /// </summary>
    public UInt16 BacklightTime { get; set; }

    #endregion

    public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
    {
        if (uploadDownloadType == eUploadDownload.Download)
        {
            return new UploadDownloadInfo(eUploadDownload.Download, 
                new System.Collections.Generic.List<Guid>() { SuperTDBConstants.GUID_Download }, 
                30);
        }
        else
        {
            return new UploadDownloadInfo(eUploadDownload.Upload,
                new System.Collections.Generic.List<Guid> { SuperTDBConstants.GUID_Upload }, 
                30);
        }
    }

    public override Guid GetGuid()
    {
        return SuperTDBConstants.GUID_RemoteLCDConfig;
    }

    public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
    {
        // A null or empty array, or any length other than FileSize, throws ArgumentException
        // before any field changes.
        if (data == null || data.Count() <= 0 || data.Count() != FileSize)
        {
            throw new System.ArgumentException();
        }
        Stream stream = new MemoryStream(data);
        BinaryReader reader = new OptimusReader(stream);
        // The first word holds the configured type in its high byte and the actual type in its low
        // byte; for example, 0x0203 gives configured 2 and actual 3. The second word splits the
        // same way into series and revision.
        UInt16 lcdTypeInfo= reader.ReadUInt16();
        //Actual value will be over written by device.
        LCDTypeConfigured = (byte)((lcdTypeInfo & 0xFF00) >> 8); 
        LCDTypeActual = (byte)(lcdTypeInfo & 0x00FF); 
        UInt16 deviceTypeInfo = reader.ReadUInt16();
        LCDSeries = (byte)((deviceTypeInfo & 0xFF00) >> 8); 
        LCDRevision = (byte)(deviceTypeInfo & 0x00FF); 
        LCDFWRevision = reader.ReadUInt16();
        ControlWord = reader.ReadUInt16();
        // Re-derives the cached flag from bit 10 of the loaded word so UserConfigured reports the
        // device's setting; 0x0441 gives true and 0x0041 gives false.
        serialPortForRemoteLCD = Convert.ToBoolean(SERIALPORT_FOR_REMOTE_LCD_ENABLE & ControlWord);
        LCDStatus = reader.ReadUInt16();
        KeyPadInputStatus = reader.ReadUInt16();
        DataInputTimeout= reader.ReadUInt16();
        OperationError= reader.ReadUInt16();
        P_Button= reader.ReadUInt16();
        LCDContrast= reader.ReadUInt16();
        BacklightTime = reader.ReadUInt16();
        // The twelfth word is reserved; it is read only to consume it, and its value is discarded.
        reader.ReadUInt16(); //Reserved Word
        reader.Close();

    }

    public override byte[] ToPacket(ICIPServiceCommand cmd)
    {
        OptimusWriter writer = new OptimusWriter();
        // Recombines the split bytes in the same high and low order FromPacket used, so
        // LCDTypeConfigured 2 and LCDTypeActual 3 give 0x0203 again.
        UInt16 lcdTypeInfo = (UInt16)((LCDTypeConfigured << 8) | LCDTypeActual);
        writer.Add(lcdTypeInfo);
        UInt16 deviceTypeInfo = (UInt16)((LCDSeries << 8) | LCDRevision);
        writer.Add(deviceTypeInfo);
        writer.Add(LCDFWRevision);
        writer.Add(ControlWord);
        writer.Add(LCDStatus);
        writer.Add(KeyPadInputStatus);
        writer.Add(DataInputTimeout);
        writer.Add(OperationError);
        writer.Add(P_Button);
        writer.Add(LCDContrast);
        writer.Add(BacklightTime);
        UInt16 LCD_Reserved = 0;
        // The reserved word is always sent as zero, whatever value the device sent before.
        writer.Add(LCD_Reserved); //Reserved Word

        return writer.Data.ToArray();
    }
}


}
