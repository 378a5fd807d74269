namespace BRIROTO.StdDrive.DPI
{
  // Summary:
  //      Holds information about the general structure of the datastream. Assigned manaually
  //      because of the need for byte[] objects.
  public class Stream_InstanceHeaderInfo
  {
    // Summary:
    //     Gets or sets the port number.
    public int Port { get; set; }

    // Summary:
    //     Gets or sets the instance number.
    public int Instance { get; set; }

    // Summary:
    //      Gets or sets information about the behavior of the device.
    public ActiveStorageParameters ActiveStorageParameters { get; set; }

    // Summary:
    //     Gets or sets the device's vendor code.
    public ushort VendorCode { get; set; }

    // Summary:
    //     Gets or sets the device's family code.
    public ushort FamilyCode { get; set; }

    // Summary:
    //     Gets or sets the device's configuration code.
    public ushort ConfigurationCode { get; set; }

    // Summary:
    //     Gets or sets the device's major revision number.
    public ushort MajorRev { get; set; }

    // Summary:
    //     Gets or sets the device's custom configured drive code.
    public ushort CustomConfiguredDriveCode { get; set; }

    // Summary:
    //     Gets or sets the device's custom configured drive revision number.
    public ushort CustomConfiguredDriveRevision { get; set; }

    // Summary:
    //     Gets or sets the device's rating code.
    public int RatingCode { get; set; }

    // Summary:
    //     Gets or sets the total number of blocks in the instance.
    public ushort TotalBlocks { get; set; }
  }
}
