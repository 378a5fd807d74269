using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
  /// <summary>Hold or define the NvsCrc (NonVolatileStorage CRC or ChecKSum) when the device is communicating NvsCrc.</summary>
  /// <display_name>Settings Checksum (NvsCrc)</display_name>
  /// <description>This number is the signature number for the current NvsCrc. Generally a NvsCrc is needed when needed when writing or reading the device because the device could've change. So, to prevent a write or read to a wrong device, the NvsCrc is important. The CRC value is a combination of all the unigue configurations.</description>
  /// <impact>You might need to read this value or cause other values to read this value first.</impact>
  /// <detail_path>Diagnostic/DeviceInformation</detail_path>
  /// <see_also>This value is defined as BRIROTO.StdDrive.DPI.DeviceInfo.DpiNvsCrcValue in the source code.</see_also>
  internal class DpiNvsCrcValue : BasicReadableValue<uint>, IDpiNvsCrcValue
  {
    DpiDeviceInfoClass m_owner;
    bool m_is32Bit;

    /// <summary>
    /// SetInvalidChecksum only clears IsValid once this is set, so invalidations before
    /// initialization are ignored.
    /// </summary>
    internal bool InitDone;

    /// <summary>
    /// When set before Initialize, a device without the extended CRC bit or the config descriptor
    /// bit is still treated as supporting the checksum.
    /// </summary>
    internal bool KnownGoodChecksum;

    /// <summary>Initializes a new instance of the DpiNvsCrcValue class.</summary>
    /// <param name="owner">The object that controls information about the drive.</param>
    public DpiNvsCrcValue(DpiDeviceInfoClass owner)
      : base(owner)
    {
      m_owner = owner;
      IsValid = false;
    }

    public void Initialize()
    {
      // The extended CRC support bit selects the 32-bit CRC read; without it the 16-bit checksum
      // read is used.
      m_is32Bit = EnumHelper.IsBitSetUInt64(m_owner.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.NvsCrc);
      if (m_is32Bit)
      {
        IsSupported = true;
      }
      else
      {
        BRIROTO.StdDrive.DPI.Config.IDpiConfigClass config = m_owner.Owner.Data_GetValue<BRIROTO.StdDrive.DPI.Config.IDpiConfigClass>();
        // The config class must report support and the descriptor bit before the 16-bit checksum
        // counts as supported.
        if (config.IsSupported && EnumHelper.IsBitSetUInt32(config.Descriptor, Config.DpiConfigClassDescriptor.CompliesWv2_02))
        {
          IsSupported = true;
        }
        else if(KnownGoodChecksum)
        {
          IsSupported = true;
        }
        else
        {
          IsSupported = false;
        }
      }
    }

    protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<uint>> callback)
    {
      if (m_is32Bit)
      {
        m_owner.Translator.ReadNvsCrc(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<uint>(userToken, callback), priority, ReadCallback);
      }
      else
      {
        m_owner.Translator.ReadNvsChecksum(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<uint>(userToken, callback), priority, ReadCallback);
      }
    }

    void ReadCallback(ResponseMessage<uint> response)
    {
      UpdateToken<uint> tok = (UpdateToken<uint>)response.UserToken;
      ReadHandled(InterpretRead(tok.UserToken, response), tok.Callback);
    }

    /// <summary>
    /// The 16-bit checksum reply is widened into a uint message so both reads share InterpretRead;
    /// the null first argument leaves the new message without a user token, so the token is taken
    /// from the original response.
    /// </summary>
    void ReadCallback(ResponseMessage<ushort> response)
    {
      ResponseMessage<uint> fullCrc = new ResponseMessage<uint>(null, response.ResultInfo, response.ResponseData, response.ReceiveTimeStamp);
      UpdateToken<uint> tok = (UpdateToken<uint>)response.UserToken;
      ReadHandled(InterpretRead(tok.UserToken, fullCrc), tok.Callback);
    }

    /// <summary>Gets whether this value is valid for the current device.</summary>
    public bool IsSupported { get; set; }

    /// <summary>Gets the management/owner object for this value.</summary>
    public IDpiDeviceInfoClass Owner { get { return m_owner; } }

    public bool IsValid { get; private set; }

    public override CanWorkResult CanRead()
    {
      if (!IsSupported)
      {
        return new CanWorkResult(new ResultInfoErrorText(Properties.Resources.CantGetChecksum_Header, Properties.Resources.NotSupported_Message));
      }
      return base.CanRead();
    }

    /// <summary>Converts an internal value to a value to display.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The displayable value.</returns>
    public string GetPrintedValue(decimal value)
    {
      return value.ToString();
    }

    public DataUsage DataUsage
    {
      get
      {
        return DataUsage.SaveToFile;
      }
    }

    public IReadableValue ReadSource
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// Locked like the LastRead setter so IsValid is not cleared and set concurrently.
    /// </summary>
    internal void SetInvalidChecksum()
    {
      lock (this)
      {
        if (InitDone)
        {
          IsValid = false;
        }
      }
    }

    public override KindredData<uint> LastRead
    {
      get
      {
        return base.LastRead;
      }
      set
      {
        // The signature is voided only when the checksum actually changes and the new reading is
        // newer than the signature's last read, so a stale or repeated read leaves the signature
        // alone.
        if ((base.LastRead.Value_Data != value) && (value.UtcTimeStamp > m_owner.AdcConfigSignature.LastRead.UtcTimeStamp))
        {
          // "Any CRC changes in the system voids the signature"
          ((DpiAdcConfigSignatureValue)m_owner.AdcConfigSignature).SetInvalidSignature();
                    Owner.Node.IsDirty = true;
        }

        // IsValid becomes true on every assignment, including the one from SetLastRead; that
        // method clears it afterwards when the caller says the value is not valid.
        lock (this)
        {
          base.LastRead = value;
          IsValid = true;
        }
      }
    }

    protected override KindredData<uint> GetFullData(uint data, DateTime timeStamp)
    {
      return new KindredData<uint>(timeStamp, data, data.ToString(), (decimal)data);
    }

    ResponseMessage<KindredData<uint>> InterpretRead(object userToken, ResponseMessage<uint> response)
    {
      ResponseMessage<KindredData<uint>> ret = new ResponseMessage<KindredData<uint>>(response);
      ret.UserToken = userToken;

      if (response.ResultInfo.IsSuccess)
      {
        ret.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      }
      else
      {
        // The error header names the CRC or the checksum, matching which read was issued, and
        // includes the port number.
        if (m_is32Bit)
        {
          ret.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantGetCrc_Header, m_owner.Port.Number);
        }
        else
        {
          ret.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantGetChecksum_Header, m_owner.Port.Number);
        }
      }

      return ret;
    }

    /// <summary>
    /// Stores a checksum obtained elsewhere; going through LastRead still voids the signature when
    /// the value changes.
    /// </summary>
    internal void SetLastRead(uint crc, DateTime timestamp, bool isValid)
    {
      LastRead = GetFullData(crc, timestamp);
      if (!isValid)
      {
        IsValid = false;
      }
    }
  }
}
