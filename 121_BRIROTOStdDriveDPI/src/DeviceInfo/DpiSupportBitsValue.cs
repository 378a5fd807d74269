/*
 * Reads the device's product support flags through the owner's translator and keeps them as a
 * timestamped value whose display text is the enum's text. AsyncRead sends the request with an
 * UpdateToken that wraps the caller's token and callback. ReadCallback unwraps that token, and
 * InterpretRead either builds the stored data or puts the port number into the error header.
 * ConstantOptions is a separate copy of the flags that other values check in their Initialize, and
 * IsPeripheral reads that copy rather than LastRead.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{

  /// <summary>Hold or define the ProductSupportOptions.</summary>
  /// <display_name>Support Bits</display_name>
  /// <description>Support bits identify certain constant options of the device.</description>
  /// <detail_path>Diagnostic/DeviceInformation</detail_path>
  /// <see_also>This value is defined as BRIROTO.StdDrive.DPI.DeviceInfo.DpiSupportBitsValue in the source code.</see_also>
  internal class DpiSupportBitsValue : BasicReadableValue<DpiProductSupportOptions>, IDpiSupportBitsValue
  {
    DpiDeviceInfoClass m_owner;

    /// <summary>Initializes a new instance of the DpiSupportBitsValue class.</summary>
    /// <param name="owner">The object that controls information about the drive.</param>
    internal DpiSupportBitsValue(DpiDeviceInfoClass owner)
      : base(owner)
    {
      m_owner = owner;
      // Seeds LastRead with a zero flag set, the minimum timestamp and empty text, so anything
      // reading it before the first device read gets an all-clear value instead of nothing.
      base.LastRead = new KindredData<DpiProductSupportOptions>(DateTime.MinValue, 0, string.Empty);
    }

    /// <summary>
    /// Lets the owner store flags it got elsewhere without a device read; the value goes through
    /// the locked LastRead setter below.
    /// </summary>
    internal void SetLastRead(KindredData<DpiProductSupportOptions> lastRead)
    {
      LastRead = lastRead;
    }

    /// <summary>Gets the management/owner object for this value.</summary>
    public IDpiDeviceInfoClass Owner { get { return m_owner; } }

    protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiProductSupportOptions>> callback)
    {
      m_owner.Translator.ReadSupportBits(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiProductSupportOptions>(userToken, callback), priority, ReadCallback);
    }

    void ReadCallback(ResponseMessage<DpiProductSupportOptions> response)
    {
      UpdateToken<DpiProductSupportOptions> tok = (UpdateToken<DpiProductSupportOptions>)response.UserToken;
      ReadHandled(InterpretRead(tok.UserToken, response), tok.Callback);
    }


    public override KindredData<DpiProductSupportOptions> LastRead
    {
      get{return base.LastRead;}
      set
      {
        // Locks on this instance so that the stored value is replaced under the same lock that
        // other code holding this object uses.
        lock (this)
        {
          base.LastRead = value;
        }
      }
    }

    /// <summary>
    /// Reads and LastRead do not change this; only code with internal access assigns it, so it can
    /// differ from LastRead until the owner copies flags in.
    /// </summary>
    public DpiProductSupportOptions ConstantOptions { get; internal set; }

    public bool IsPeripheral
    {
      get
      {
        // Tests the DeviceIsPeripheral bit of ConstantOptions; while ConstantOptions still holds
        // its zero default, this returns false.
        return EnumHelper.IsBitSetUInt64(ConstantOptions, DpiProductSupportOptions.DeviceIsPeripheral);
      }
    }

    public DataUsage DataUsage { get { return DataUsage.SaveLogFooter; } }
    public IReadableValue ReadSource { get { return this; } }

    protected override KindredData<DpiProductSupportOptions> GetFullData(DpiProductSupportOptions data, DateTime timeStamp)
    {
      return new KindredData<DpiProductSupportOptions>(timeStamp, data, data.ToString());
    }

    ResponseMessage<KindredData<DpiProductSupportOptions>> InterpretRead(object userToken, ResponseMessage<DpiProductSupportOptions> response)
    {
      ResponseMessage<KindredData<DpiProductSupportOptions>> ret = new ResponseMessage<KindredData<DpiProductSupportOptions>>(response);
      ret.UserToken = userToken;

      if (response.ResultInfo.IsSuccess)
      {
        ret.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      }
      else
      {
        // The header resource is a format string whose placeholder takes the port number, and the
        // rest of the response's result info is kept.
        ret.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantGetSupportBits_Header, m_owner.Port.Number);
      }

      return ret;
    }
  }
}
