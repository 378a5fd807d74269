namespace BRIROTO.StdDrive.DPI
{
  // Summary:
  //     Describes a virtual info stream for a DPI drive. Implemented as a C# class because
  //     of the need for byte[] objects.
  public class Stream_VirtualDualInfo
  {
    // Summary:
    //     Gets or sets if the device is virtual.
    public bool IsVirtual { get; set; }

    // Summary:
    //     Gets or sets if the device is part of a dual drive.
    public bool IsDual { get; set; }

    // Summary:
    //     Gets or sets the product family code of the device.
    public ushort ProductFamilyCode { get; set; }

    // Summary:
    //     Gets or sets the rating of the device.
    public ushort ProductConfigurationCode { get; set; }

    // Summary:
    //     Gets or sets the revision of the device.
    public ushort ProductMajorRevision { get; set; }

    // Summary:
    //     Gets or sets the size of the device logix data
    public int DeviceLogixSize { get; set; }

    // Summary:
    //     Gets or sets the device logix data
    public byte[] DeviceLogixHlpData { get; set; }
  }
}
