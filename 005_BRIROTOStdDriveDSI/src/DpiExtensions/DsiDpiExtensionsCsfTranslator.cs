/*
 * Reads the user-definable text of a port from a parsed CSF configuration, while every other read
 * or write member of the DPI extension interface throws NotSupportedException.
 * ReadUserDefinableText parses the port, then its config data blocks. It looks for blocks with
 * class 0x0001 and attribute 0x0005 and decodes exactly 16 bytes with the West European encoding.
 * Results and errors alike reach the caller through the callback via ThreadInvoker.BeginInvoke,
 * not as a return value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DSI.DpiExtensions
{
  class DsiDpiExtensionsCsfTranslator : CsfTranslator, IDsiDpiExtensionsTranslator
  {
    /// <summary>
    /// Creates a new, empty instance of this class, so a clone keeps the CSF behaviour instead of
    /// becoming whatever the base class would create.
    /// </summary>
    protected override BRIROTO.DataModel.Translator CloneWithoutData()
    {
      return new DsiDpiExtensionsCsfTranslator();
    }


    #region IDsiDpiExtensionsTranslator Members

    /// <summary>
    /// True unconditionally, although ReadUserDefinableText is the only member here that does not
    /// throw NotSupportedException.
    /// </summary>
    public bool DpiSupported { get { return true; } }

    public void ReadUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
    {
      var parsedCsf = CsfFileConnection.ParseCsfPort(portNumber);
      // If the port cannot be parsed, the callback still gets an empty string stamped with the
      // current UTC time, not the parse error.
      if (!parsedCsf.ResultInfo.IsSuccess) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(string.Empty, DateTime.UtcNow)); return; }

      var parsingConfig = parsedCsf.ResponseData.ParsedData.TryParseConfigDataBlocks();
      // A failure while parsing the config blocks, unlike a port failure, is passed on as the
      // response's error result.
      if (!parsingConfig.IsSuccess) { ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(parsingConfig)); return; }

      // Answer used when no block matches: an empty string with the current UTC time.
      ResponseMessage<string> returnValue = new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
      // Every block is visited. If several have class 0x0001 and attribute 0x0005, the last one
      // overwrites returnValue, but a matching block of the wrong length ends the scan at once
      // with an error.
      foreach (var config in parsedCsf.ResponseData.ParsedData.ConfigData)
      {
        var location = config.Location;
        if (location.ClassNumber == 0x0001)
        {
          if (config.Location.AttributeNumber == 0x0005)
          {
            var standardUserTextBytes = new byte[config.Data.Count];
            config.Data.CopyTo(standardUserTextBytes, 0);
            // Exactly 16 bytes are accepted: a 12-byte block yields DpiResultInfo 0xE1, a 20-byte
            // block yields DpiResultInfo 0x09, and only a 16-byte block is decoded.
            if (standardUserTextBytes.Length < 16)
            {
              var resultNotEnoughData = new ResponseMessage<string>(new DpiResultInfo(0xE1));
              resultNotEnoughData.ResultInfo.ErrorMessage.AppendLogInfo("Decoding Standard user text has < 16 bytes: " + standardUserTextBytes.ToByteString());
              ThreadInvoker.BeginInvoke(callback, resultNotEnoughData);
              return;
            }
            else if (standardUserTextBytes.Length > 16)
            {
              var resultTooMuchData = new ResponseMessage<string>(new DpiResultInfo(0x09));
              resultTooMuchData.ResultInfo.ErrorMessage.AppendLogInfo("Decoding Standard user text has > 16 bytes: " + standardUserTextBytes.ToByteString(25));
              ThreadInvoker.BeginInvoke(callback, resultTooMuchData);
              return;
            }

            // All 16 bytes are decoded as they stand, with no trimming; this result carries
            // DateTime.MinValue as its timestamp instead of the current time.
            returnValue = new ResponseMessage<string>(OtherEncoding.WestEurope.GetString(standardUserTextBytes, 0, 16), DateTime.MinValue);
          }
        }
      }

      // Return information..
      returnValue.UserToken = userToken;
      // Only this final response is given the caller's userToken; the error responses above are
      // sent without setting it.
      ThreadInvoker.BeginInvoke(callback, returnValue);
    }

    public void ReadInternationalUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
    {
      // This and every member below have no CSF implementation and throw as soon as they are
      // called.
      throw new NotSupportedException();
    }

    public void WriteUserDefinableText(byte portNumber, string userText, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    public void WriteInternationalUserDefinableText(byte portNumber, string userText, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    // SERIAL NUMBER:

    public void ReadDpiSerialNumber(byte portNumber, object userToken, MessagePriority priority, Response<uint> callback)
    {
      throw new NotSupportedException();
    }

    // COMPONENTS:

    public void ReadDpiNumberOfComponents(byte portNumber, object userToken, MessagePriority priority, Response<byte> callback)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentName(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentInternationalName(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentRevision(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<ushort> callback)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentHardwareChangeNumber(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback)
    {
      throw new NotSupportedException();
    }

    // FLASH-OBJECTS:

    public void ReadDpiNumberOfFlashObjects(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The synchronous queries that return a ResponseMessage directly also throw, rather than
    /// returning an error result.
    /// </summary>
    public ResponseMessage<ushort> ReadDpiFirstFlashObjectInstance(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectName(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectInternationalName(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectRevision(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback)
    {
      throw new NotSupportedException();
    }

    public ResponseMessage<ushort> ReadDpiFlashObjectBuildNumber(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectChecksum(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
