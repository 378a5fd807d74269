namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Runtime.Serialization;
  using TorvaZa.ConnectedComponentsWorkbench;
  using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
  using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
  using TorvaZa.ConnectedComponentsWorkbench.Utilities;

  /// <summary>
  /// It reflects the SystemStatus file.
  /// </summary>
  [Serializable]
  [TypeVersion("1.0")]
  public class SystemStatus : CIPFile
  {
    /// <summary>
    /// Values of InternalCM that a Micro810 does not accept (read by 150's SystemStatusValidator); no values
    /// are given, so the members take the next free ones.
    /// </summary>
    public enum eInternalCM
    {
      EtherNet,
      USB_Controller,
      USB_Boot,
      USB_Disable,
      USB_Server
    }

    /// <summary>Positions of the mechanical key switch (MechSW); no value is given, so it takes the next free one.</summary>
    public enum eMechSW
    {
      Protection
    }

    /// <summary>
    /// Base Boot Major Version.
    /// </summary>
    [ReadOnly(true)]
    public ushort BootMajorVer
    {
      get;
      set;
    }

    /// <summary>
    /// Base Boot Minor Version.
    /// </summary>
    [ReadOnly(true)]
    public ushort BootMinorVer
    {
      get;
      set;
    }

    /// <summary>
    /// Base OS Series.
    /// </summary>
    [ReadOnly(true)]
    public ushort OSSeries
    {
      get;
      set;
    }

    /// <summary>
    /// Base OS Major Revision.
    /// </summary>
    [ReadOnly(true)]
    public ushort OSMajorRev
    {
      get;
      set;
    }

    /// <summary>
    /// Base OS Minor Revision.
    /// </summary>
    [ReadOnly(true)]
    public ushort OSMinorRev
    {
      get;
      set;
    }

    /// <summary>
    /// Base Run On Power Up.
    /// </summary>
    public byte RunOnPowerUp
    {
      get;
      set;
    }

    /// <summary>
    /// Base Override Fault On Power Up.
    /// </summary>
    public byte OverrideFaultOnPowerUp
    {
      get;
      set;
    }

    /// <summary>
    /// Base StartUp Protection POU.
    /// </summary>
    public byte RunStartupProtectionPOU
    {
      get;
      set;
    }

    /// <summary>
    /// Base Major Error Halted.
    /// </summary>
    public byte MajorErrorHalted
    {
      get;
      set;
    }

    /// <summary>
    /// Major error code, shown as Hex.
    /// </summary>
    [TypeConverter(typeof(HexTypeConverter))]
    public ushort MajorErrorCode
    {
      get;
      set;
    }

    /// <summary>
    /// Base Major Error During to running Fault Routine.
    /// </summary>
    public byte MajorErrorDuringRunningUserFaultRoutine
    {
      get;
      set;
    }

    /// <summary>
    /// Base UserFault RoutinePOUNumber.
    /// </summary>
    public ushort UserFaultRoutinePOUNumber
    {
      get;
      set;
    }

    /// <summary>
    /// Base MMLoad Always.
    /// </summary>
    public byte MMLoadAlways
    {
      get;
      set;
    }

    /// <summary>
    /// Base Memory Module Load Always value.
    /// </summary>
    public byte LoadAlways
    {
      get
      {
        // The value is the low two bits, so it can read 2 or 3 if the device set bit 1, e.g. a raw
        // byte of 0x0E reads 2.
        return (byte)(this.MMLoadAlways & 3);
      }

      set
      {
        // Only 1 sets a bit and that bit is bit 0; any other value clears both low bits. Writing 1
        // does not clear bit 1, so a raw 0x02 becomes 0x03 and reads back 3.
        if (value == 1)
        {
          this.MMLoadAlways = (byte)(this.MMLoadAlways | 1);
        }
        else
        {
          // Only bits 0 and 1 are cleared; the logical-value bits 2 and 3 keep their state.
          this.MMLoadAlways = (byte)(this.MMLoadAlways & 0xFC);
        }
      }
    }

    /// <summary>
    /// Base Memory Module logical value.
    /// Determines whether in the memory module is chosen or not.
    /// </summary>
    public bool MMLoadLogicalValue
    {
      get
      {
        // True if either bit 2 or bit 3 is set, but the setter below only sets bit 2; e.g. a raw
        // 0x08 reads true.
        return !((this.MMLoadAlways & 0x0C) == 0x0);
      }

      set
      {
        if (value)
        {
          this.MMLoadAlways |= 0x4;
        }
        else
        {
          // Clearing removes both bit 2 and bit 3, so false always reads back false.
          this.MMLoadAlways = (byte)(this.MMLoadAlways & 0xF3);
        }
      }
    }

    /// <summary>
    /// Base Memory Module Load on error.
    /// </summary>
    public byte MMLoadOnError
    {
      get;
      set;
    }

    /// <summary>
    /// Base Memory Module Load password.
    /// </summary>
    [ReadOnly(true)]
    public byte MMPasswordMismatch
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is ignore Ethernet Settings.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is ignore Ethernet Settings; otherwise, <c>false</c>.
    /// </value>
    public bool IgnoreEthernetSettings
    {
      get
      {
        // Only bit 1 of the ignore-port byte is read; the other bits are kept as they are through
        // get and set.
        return !((this.ignorePort_ & 0x2) == 0x0);
      }

      set
      {
        if (value)
        {
          this.ignorePort_ |= 0x2;
        }
        else
        {
          // 0xFD clears bit 1 and leaves the rest, e.g. 0x03 becomes 0x01.
          this.ignorePort_ = (byte)(this.ignorePort_ & 0xfd);
        }
      }
    }

    /// <summary>
    /// MicroPLC Sys Status FreeRunClock.
    /// </summary>
    public ushort FreeRunClock
    {
      get;
      set;
    }

    /// <summary>
    /// Forces Installed.
    /// </summary>
    [ReadOnly(true)]
    public byte ForcesInstalled
    {
      get;
      set;
    }

    // Private member for Ignore Port.
    [OptionalField(VersionAdded = 2)]
    private byte ignorePort_;

    /// <summary>
    /// Embeded input filter modified.
    /// </summary>
    [ReadOnly(true)]
    public byte EmbeddedInputFilterModified
    {
      get;
      set;
    }

    /// <summary>
    /// Field for internal Controller Mode.
    /// </summary>
    [NonSerialized]
    private byte internalCM_;

    /// <summary>
    /// Controller mode specifies the currrent mode of the controller.
    /// </summary>
    public byte InternalCM
    {
      get
      {
        return this.internalCM_;
      }

      set
      {
        this.internalCM_ = value;
      }
    }

    /// <summary>
    /// Gets or sets Controller mode assecced as enum.
    /// </summary>
    public PPICDConstants.InternalControllerMode InternalControllerMode
    {
      get
      {
        // The byte is cast without range checks, so a device byte with no matching enum member
        // yields an unnamed enum value.
        return (PPICDConstants.InternalControllerMode)internalCM_;
      }

      set
      {
        internalCM_ = (byte)value;
      }
    }

    /// <summary>
    /// Mechanical Key switch.
    /// </summary>
    [NonSerialized]
    private byte mechSW_;

    /// <summary>
    /// Mechanical Key switch.
    /// </summary>
    public byte MechSW
    {
      get
      {
        return this.mechSW_;
      }

      set
      {
        this.mechSW_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the mechanical switch position.
    /// </summary>
    public PPICDConstants.MechanicalSwitchPosition MechanicalSwitchPosition
    {
      get
      {
        return (PPICDConstants.MechanicalSwitchPosition)(this.mechSW_);
      }

      set
      {
        this.mechSW_ = (byte)value;
      }
    }

    /// <summary>
    /// Field for password protect.
    /// </summary>
    [NonSerialized]
    private byte pwdProtect_;

    /// <summary>
    /// Password protect.
    /// </summary>
    public byte PwdProtect
    {
      get
      {
        return this.pwdProtect_;
      }

      set
      {
        this.pwdProtect_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the Password Protected.
    /// </summary>
    public PPICDConstants.PasswordProtected PasswordProtected
    {
      get
      {
        return (PPICDConstants.PasswordProtected)(this.pwdProtect_);
      }

      set
      {
        this.pwdProtect_ = (byte)value;
      }
    }

    /// <summary>
    /// Field for soft mode change flag.
    /// </summary>
    [NonSerialized]
    private byte softModeChange_;

    /// <summary>
    /// Gets or sets the soft mode change flag.
    /// </summary>
    internal byte SoftModeChangeAttrib
    {
      get
      {
        return this.softModeChange_;
      }

      set
      {
        this.softModeChange_ = value;
      }
    }

    /// <summary>
    /// Gets or sets the soft mode change flag.
    /// </summary>
    public PPICDConstants.SoftModeChange SoftModeChange
    {
      get
      {
        return (PPICDConstants.SoftModeChange)softModeChange_;
      }

      set
      {
        softModeChange_ = (byte)value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in run mode.
    /// </summary>
    public bool IsInRunMode
    {
      get
      {
        // The mode checks all read the raw byte through the enum, so they follow whatever the
        // device last sent in FromPacket.
        return PPICDConstants.IsRun(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in program mode.
    /// </summary>
    public bool IsInProgramMode
    {
      get
      {
        return PPICDConstants.IsProgram(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in download.
    /// </summary>
    public bool IsInDownload
    {
      get
      {
        return PPICDConstants.IsDownload(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is faulted.
    /// </summary>
    public bool IsFaulted
    {
      get
      {
        return PPICDConstants.IsFaulted(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in suspend.
    /// </summary>
    public bool IsSuspend
    {
      get
      {
        return PPICDConstants.IsSuspend(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in remote single rung.
    /// </summary>
    public bool IsRemoteSingleRung
    {
      get
      {
        return PPICDConstants.IsRemoteSingleRung(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in remote single scan.
    /// </summary>
    public bool IsRemoteSingleScan
    {
      get
      {
        return PPICDConstants.IsRemoteSingleScan(this.InternalControllerMode);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in remote.
    /// </summary>
    public bool InRemote
    {
      get
      {
        return PPICDConstants.IsRemote(this.MechanicalSwitchPosition);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in hard run.
    /// </summary>
    public bool InHardRun
    {
      get
      {
        return PPICDConstants.IsHardRun(this.MechanicalSwitchPosition);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is in hard program.
    /// </summary>
    public bool InHardProgram
    {
      get
      {
        return PPICDConstants.IsHardProgram(this.MechanicalSwitchPosition);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is protected.
    /// </summary>
    public bool IsProtected
    {
      get
      {
        return PPICDConstants.IsProtected(this.PasswordProtected);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller has a major error.
    /// </summary>
    public bool HasMajorError
    {
      get
      {
        // The byte is cast through int into the enum; any value the helper does not treat as
        // halted reports no major error.
        return PPICDConstants.IsHalted((PPICDConstants.MajorErrorHalted)(int)this.MajorErrorHalted);
      }
    }

    /// <summary>
    /// Gets a value indicating whether controller is operational.
    /// </summary>
    public bool IsOperational
    {
      get
      {
        // Operational means not downloading and not faulted; a controller in program mode still
        // counts as operational.
        return this.IsResourceStarted && !this.IsFaulted;
      }
    }

    /// <summary>
    /// Gets a value indicating whether resource is started.
    /// </summary>
    public bool IsResourceStarted
    {
      get
      {
        return !this.IsInDownload;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SystemStatus" /> class.
    /// </summary>
    public SystemStatus()
      : base(0x141, 0x20)
    {
      // A new record starts in program mode, remote switch position, no soft mode change and no
      // password, with no halt flag.
      this.InternalControllerMode = PPICDConstants.InternalControllerMode.InternalControllerModeProgram;
      this.MechanicalSwitchPosition = PPICDConstants.MechanicalSwitchPosition.MechanicalSwitchPositionRemote;
      this.SoftModeChange = PPICDConstants.SoftModeChange.SoftModeChangeNotChanged;
      this.PasswordProtected = PPICDConstants.PasswordProtected.NotPasswordProtected;
      this.MajorErrorHalted = 0;
    }

    /// <summary>
    /// Gets more information on UploadDownload.
    /// </summary>
    /// <param name="uploadDownloadType">the type of request for more info.</param>
    /// <returns>The IUploadDownloadInfo object.</returns>
    public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
    {
      if (uploadDownloadType == eUploadDownload.Download)
      {
        // Both directions use the transfer count 9; only the direction and GUID differ.
        return new UploadDownloadInfo(
          eUploadDownload.Download,
          new List<Guid> { SuperTDBConstants.GUID_Download },
          9);
      }

      // Every value other than Download is treated as an upload.
      return new UploadDownloadInfo(
        eUploadDownload.Upload,
        new List<Guid> { SuperTDBConstants.GUID_Upload },
        9);
    }

    /// <summary>
    /// Gets the Guid of the file.
    /// </summary>
    /// <returns>File Guid.</returns>
    public override System.Guid GetGuid()
    {
      return SuperTDBConstants.GUID_StatusFile;
    }

    /// <summary>
    /// Returns a byte array representation of this
    /// object.
    /// </summary>
    /// <param name="cmd">Provides some context for parsing.</param>
    /// <returns>A Byte Array representation.</returns>
    public override byte[] ToPacket(ICIPServiceCommand cmd)
    {
      // FileSize comes from the base class; the writes below fill offsets 0 through 31, so it must
      // be at least 32 (the constructor passes 0x20) or a BlockCopy throws.
      byte[] returnValue = new byte[this.FileSize];
      byte[] buffer;

      // Two-byte fields are swapped before BitConverter.GetBytes, so on a little-endian host they
      // land most significant byte first, e.g. 0x0102 is written as 01 02.
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.BootMajorVer)), 0, returnValue, 0, 2);
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.BootMinorVer)), 0, returnValue, 2, 2);
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.OSSeries)), 0, returnValue, 4, 2);
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.OSMajorRev)), 0, returnValue, 6, 2);
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.OSMinorRev)), 0, returnValue, 8, 2);
      // Single-byte fields go through a short and copy only its first byte; on a little-endian
      // host that byte is the value itself, e.g. 5 becomes 05 00 and only 05 is kept.
      Buffer.BlockCopy(BitConverter.GetBytes(RunOnPowerUp), 0, returnValue, 10, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(OverrideFaultOnPowerUp), 0, returnValue, 11, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(RunStartupProtectionPOU), 0, returnValue, 12, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(MajorErrorHalted), 0, returnValue, 13, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.MajorErrorCode)), 0, returnValue, 14, 2);
      // Offset 17 is never written and stays zero; the POU number starts at 18 and keeps its
      // two-byte alignment.
      Buffer.BlockCopy(BitConverter.GetBytes(MajorErrorDuringRunningUserFaultRoutine), 0, returnValue, 16, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.UserFaultRoutinePOUNumber)), 0, returnValue, 18, 2);
      Buffer.BlockCopy(BitConverter.GetBytes(MMLoadAlways), 0, returnValue, 20, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(MMLoadOnError), 0, returnValue, 21, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(MMPasswordMismatch), 0, returnValue, 22, 1);
      // The whole ignore-port byte is sent, including bits other than the one
      // IgnoreEthernetSettings controls.
      Buffer.BlockCopy(BitConverter.GetBytes(ignorePort_), 0, returnValue, 23, 1);

      // if controller is micro810, clock and forces are written as zeros
      if (DeviceInfo.Instance.Controller.IsMicro810())
      {
        // The clock and forces bytes are written as zeros on this controller whatever the
        // properties hold.
        byte[] clockAndForces = new byte[2];
        buffer = new byte[1];
        Buffer.BlockCopy(clockAndForces, 0, returnValue, 24, 2); // Clock and Forces are not supported
        Buffer.BlockCopy(buffer, 0, returnValue, 26, 1);
      }
      else
      {
        Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(this.FreeRunClock)), 0, returnValue, 24, 2);
        Buffer.BlockCopy(BitConverter.GetBytes(ForcesInstalled), 0, returnValue, 26, 1);
      }

      Buffer.BlockCopy(BitConverter.GetBytes(EmbeddedInputFilterModified), 0, returnValue, 27, 1);
      Buffer.BlockCopy(BitConverter.GetBytes(InternalCM), 0, returnValue, 28, 1);
      // Each call to GetBytes returns a new array, so reusing buffer here does not touch the bytes
      // already copied.
      buffer = BitConverter.GetBytes(MechSW);
      Buffer.BlockCopy(buffer, 0, returnValue, 29, 1);
      buffer = BitConverter.GetBytes(PwdProtect);
      Buffer.BlockCopy(buffer, 0, returnValue, 30, 1);
      buffer = BitConverter.GetBytes(SoftModeChangeAttrib);
      Buffer.BlockCopy(buffer, 0, returnValue, 31, 1);

      return returnValue;
    }

    /// <summary>
    /// Parses the byte array to initialize the object.
    /// </summary>
    /// <param name="cmd">Provides some context for parsing.</param>
    /// <param name="data">The input byte array.</param>
    public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
    {
      // The data must hold at least 32 bytes; a shorter array throws on the first read past its
      // end, and the fields already set keep their new values.
      BootMajorVer = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 0));
      BootMinorVer = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 2));
      OSSeries = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 4));
      OSMajorRev = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 6));
      OSMinorRev = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 8));
      RunOnPowerUp = data[10];
      OverrideFaultOnPowerUp = data[11];
      RunStartupProtectionPOU = data[12];
      MajorErrorHalted = data[13];
      MajorErrorCode = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 14));
      MajorErrorDuringRunningUserFaultRoutine = data[16];
      UserFaultRoutinePOUNumber = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 18));
      MMLoadAlways = data[20];
      MMLoadOnError = data[21];
      MMPasswordMismatch = data[22];
      this.ignorePort_ = data[23];

      // On this controller the clock and forces bytes in the data are ignored and the properties
      // are set to zero, which matches what ToPacket writes.
      if (DeviceInfo.Instance.Controller.IsMicro810())
      {
        FreeRunClock = 0;
        ForcesInstalled = 0;
      }
      else
      {
        FreeRunClock = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 24));
        ForcesInstalled = data[26];
      }

      EmbeddedInputFilterModified = data[27];
      // These four bytes fill fields marked NonSerialized, so they survive a packet round trip but
      // not binary serialization.
      InternalCM = data[28];
      MechSW = data[29];
      PwdProtect = data[30];
      SoftModeChangeAttrib = data[31];
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>A hash code for the current System.Object.</returns>
    public override int GetHashCode()
    {
      // The hash comes from the base class only, so two instances that are Equal here still hash
      // equal as long as the base hash ignores these fields.
      return base.GetHashCode();
    }

    /// <summary>
    /// Determines whether the specified Object is equal to the current Object.
    /// </summary>
    /// <param name="obj">The Object to compare with the current Object.</param>
    /// <returns>True if the specified Object is equal to
    /// the current Object; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      // The same instance is equal at once and skips the base and field comparison.
      if (Object.ReferenceEquals(this, obj))
      {
        return true;
      }

      bool result = false;
      // The base class must agree first; a null or foreign object falls through with false.
      if (base.Equals(obj))
      {
        SystemStatus sys_status = obj as SystemStatus;
        if (sys_status != null)
        {
          // Every field written by ToPacket is compared, plus the raw ignore-port byte, so a
          // change in any bit of these bytes makes the records differ.
          result = this.BootMajorVer == sys_status.BootMajorVer &&
                   this.BootMinorVer == sys_status.BootMinorVer &&
                   this.OSSeries == sys_status.OSSeries &&
                   this.OSMajorRev == sys_status.OSMajorRev &&
                   this.OSMinorRev == sys_status.OSMinorRev &&
                   this.RunOnPowerUp == sys_status.RunOnPowerUp &&
                   this.OverrideFaultOnPowerUp == sys_status.OverrideFaultOnPowerUp &&
                   this.RunStartupProtectionPOU == sys_status.RunStartupProtectionPOU &&
                   this.MajorErrorHalted == sys_status.MajorErrorHalted &&
                   this.MajorErrorCode == sys_status.MajorErrorCode &&
                   this.MajorErrorDuringRunningUserFaultRoutine == sys_status.MajorErrorDuringRunningUserFaultRoutine &&
                   this.UserFaultRoutinePOUNumber == sys_status.UserFaultRoutinePOUNumber &&
                   this.MMLoadAlways == sys_status.MMLoadAlways &&
                   this.MMLoadOnError == sys_status.MMLoadOnError &&
                   this.MMPasswordMismatch == sys_status.MMPasswordMismatch &&
                   this.ignorePort_ == sys_status.ignorePort_ &&
                   this.FreeRunClock == sys_status.FreeRunClock &&
                   this.ForcesInstalled == sys_status.ForcesInstalled &&
                   this.EmbeddedInputFilterModified == sys_status.EmbeddedInputFilterModified &&
                   this.InternalCM == sys_status.InternalCM &&
                   this.MechSW == sys_status.MechSW &&
                   this.PwdProtect == sys_status.PwdProtect &&
                   this.SoftModeChangeAttrib == sys_status.SoftModeChangeAttrib;
        }
      }

      return result;
    }

    /// <summary>
    /// Clear relevant member variables of MM protection names accumilated in the container class variable.
    /// </summary>
    public void ClearDataForMM()
    {
      // The raw byte is zeroed first; the two property setters below then act on that zero value.
      MMPasswordMismatch = 0;
      MMLoadAlways = 0;
      MMLoadOnError = 0;
      // Setting true after clearing leaves only bit 1 of the ignore-port byte set among the bits
      // touched here.
      IgnoreEthernetSettings = true;
      // The logical bits are already zero after the clear, so this leaves MMLoadAlways at zero.
      MMLoadLogicalValue = false;
    }

    /// <summary>
    /// Gets the major error code in string.
    /// </summary>
    /// <param name="errorCode">error code</param>
    /// <returns>string with major error code name</returns>
    public static string GetMajorErrorCodeDescription(ushort errorCode)
    {
      // The unknown message is the starting value and is passed to the group lookup, so a code
      // that matches neither switch returns it.
      string result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUnknownMajorErrorMessage;

      switch (errorCode)
      {
        case (ushort)MajorErrorCodeEnum.EP_NO_FAULT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusNoFaultMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UNEXPECTED:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUnexpectedMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_NVRAM_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusNvramFailureMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_WDT_HARD_FAULT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusWdtHardFaultMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_BASE_TYPE_MISMATCH:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusBaseTypeMismatchMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_MM_HARD_FAULT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMHardFaultMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_MM_XFER_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMTransferMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UPROG_DATA_CORRUPT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUprogIntegrityrMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UPROG_NOT_COMPATIBLE:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUprogIncompatibleMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_INVALID_UFR:
          // Some codes return the bare code name instead of a localized message.
          result = "EP_INVALID_UFR";
          break;
        case (ushort)MajorErrorCodeEnum.EP_UNSUPPORTED_INSTRUCTION:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUnsupportedInstMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_PTO_ERR:
          result = "EP_PTO_ERR";
          break;
        case (ushort)MajorErrorCodeEnum.EP_PWM_ERR:
          result = "EP_PWM_ERR";
          break;
        case (ushort)MajorErrorCodeEnum.EP_EXIO_EXCEED:
          result = "EP_EXIO_EXCEED";
          break;
        case (ushort)MajorErrorCodeEnum.EP_MM_UPROG_CORRUPT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMUprogCorruptMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_FATAL_SOFT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusFatalSoftMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_FATAL_HARD:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusFatalHardMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UNEXPECTED_INTERRUPT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUnexpectedHardwareInterruptMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_SPI_COMMUNICATION_FAILED:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusSPICommunicationFailedMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_MALLOC_FAILED:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMemoryResourceIssueMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_BASE_HARD_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusBaseHardFaultMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_OBJ_CONFIG_FILE_MISMATCH:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusIOCfgFileMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_MM_UPROG_INCOMPATIBLE:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMUprogIncompatibleMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_FLASH_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusFlashFailureMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_RCP_ERR:
          result = "EP_RCP_ERR";
          break;
        case (ushort)MajorErrorCodeEnum.EP_DLG_CFG_ERR:
          result = "EP_DLG_CFG_ERR";
          break;
        case (ushort)MajorErrorCodeEnum.EP_DLG_XFER_ERR:
          result = "EP_DLG_XFER_ERR";
          break;
        case (ushort)MajorErrorCodeEnum.EP_PD_INFO_SAVE_FAILED:
        // All four power-down save codes share one message.
        case (ushort)MajorErrorCodeEnum.EP_PD_INFO_SAVE_FAILED_E:
        case (ushort)MajorErrorCodeEnum.EP_PD_INFO_SAVE_FAILED_P:
        case (ushort)MajorErrorCodeEnum.EP_PD_INFO_SAVE_FAILED_O:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusPowerDownInfoWrittenFailedMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_WDT_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusWdtExpiredMajorErrorMessage;
          break;

        case (ushort)MajorErrorCodeEnum.EP_MOTION_CONFIG_GENERAL_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMotionConfigGeneralErrorMessage;
          break;

        case (ushort)MajorErrorCodeEnum.EP_MOTION_CONFIG_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMotionConfigMismatchResourceErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_APP_EMPTY:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMEmptyErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_APP_INVALID:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMProjectIncompatibleErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_APP_PWD_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMPasswordMismatchErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_APP_NO_EXIST:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMMNotFoundErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_PLC5_EII:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusEiiMajorErrorMessage;
          break;

        case (ushort)MajorErrorCodeEnum.EP_HSC:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusHscMajorErrorMessage;
          break;

        case (ushort)MajorErrorCodeEnum.EP_STI:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusStiMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_DATA_OVERFLOW:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusDataOverFlowMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_DATA_OUT_OF_RANGE:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusIdxAddrOutOfDataSpaceMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_DATA_CONVERSION:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusDataConversionMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_STACK_OVERFLOW:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusNestingExceedMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UPM_UI_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUpmUIMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_INVALID_TOW_PARA:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusInvalidTowParaMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_INVALID_DOY_PARA:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusInvalidDoyParaMajorErrorMessage;
          break;

        case (ushort)MajorErrorCodeEnum.EP_CFG_MEM_RMC_FLASH_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.RMCPowerFailureBeforeWritingChangesMsg;
          break;

        default:
          // Codes with no exact match are looked up by group, so the exact matches above win over
          // any group that holds the same code.
          result = GetBriefErrorGroupDescription(errorCode, result);
          break;
      }

      return result;
    }

    /// <summary>
    /// Gets the description of the error group the error code belongs to.
    /// </summary>
    /// <param name="errorCode">error code</param>
    /// <param name="result">string returned when the error group is unknown</param>
    /// <returns>string with the given result or error group name</returns>
    public static string GetBriefErrorGroupDescription(ushort errorCode, string result)
    {
      // The low four bits are cleared before matching, so a whole group of sixteen codes maps to
      // one message, e.g. 0x1234 and 0x123F both match a group value of 0x1230.
      switch (errorCode & 0xFFF0)
      {
        // These cases only match if the group values have zero in their low four bits; a value
        // with any of those bits set can never be reached here.
        case (ushort)MajorErrorCodeEnum.EP_IOEM_CFG_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusIoemCfgMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_TERMINATOR_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOTerminatorMissingMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_EXCEED_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOMaxNumModuleExceedMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_DETECTION_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIODetectionErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_MASTER_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOMasterErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_COMM_FAULT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOCommunicationFaultMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_BAUDRATE_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOBaudrateErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_MODULE_FAULT:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOModuleFaultMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_POWER_FAILURE:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOPowerFailureMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_IOEM_CFG_MISMATCH:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusExpansionIOConfigurationFaultMessage;
          break;

        //
        // motion major error
        //
        case (ushort)MajorErrorCodeEnum.EP_MOTION_CONFIG_AXIS_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMotionConfigAxisErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_MOTION_CONFIG_LOGICAL_AXIS_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusMotionConfigLogicErrorMessage;
          break;
        //
        // user plugin model major error
        //
        case (ushort)MajorErrorCodeEnum.EP_UPIO_HARD_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUPIOHardMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UPIO_CFG_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUPIOCfgMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UPIO_TYPE_MISMATCH:
          // The type-mismatch group returns a fixed text with a literal "(x)" rather than the
          // actual code.
          result = "EP_UPIO_OBJ_TYPE_MISMATCH(x)";
          break;

        //
        // upm major error
        //
        case (ushort)MajorErrorCodeEnum.EP_UPM_HARD_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUpmHardMajorErrorMessage;
          break;
        case (ushort)MajorErrorCodeEnum.EP_UPM_CFG_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUpmCfgMajorErrorMessage;
          break;

        //
        // user created major error
        //
        case (ushort)MajorErrorCodeEnum.EP_USER_CREATE_ERR:
          result = SELDALOR.Micro800.Globalization.DataAndMetadataRes.SystemStatusUserCreateMajorErrorMessage;
          break;
      }

      // When no group matches, the result passed in is returned unchanged.
      return result;
    }
  }
}
