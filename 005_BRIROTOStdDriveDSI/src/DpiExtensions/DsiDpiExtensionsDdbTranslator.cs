/*
 * Serves the DPI extension interface from DDB files, answering a few reads with fixed values and
 * throwing NotSupportedException for the rest. ReadUserDefinableText parses the requested port
 * only to learn whether that succeeds: a failed parse is passed on, and a successful one always
 * yields an empty string. The international read delegates to the virtual ReadUserDefinableText,
 * so a subclass overriding the latter changes both. Serial number and component count come back as
 * successful zeros without touching the file. All results go to the callback via
 * ThreadInvoker.BeginInvoke.
 */
using System;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DSI.DpiExtensions
{
  class DsiDpiExtensionsDdbTranslator : DdbTranslator, IDsiDpiExtensionsTranslator
  {
    /// <summary>
    /// Returns a new, empty instance; a subclass overrides this again so its clones keep their own
    /// type.
    /// </summary>
    protected override BRIROTO.DataModel.Translator CloneWithoutData()
    {
      return new DsiDpiExtensionsDdbTranslator();
    }


    #region IDsiDpiExtensionsTranslator Members

    public bool DpiSupported { get { return true; } }

    /// <summary>
    /// Virtual so a subclass can read the text from a different file format while keeping this
    /// callback flow.
    /// </summary>
    public virtual void ReadUserDefinableText( byte portNumber, object userToken, MessagePriority priority, Response<string> callback )
    {
      var parsedDdb = base.DdbFileConnection.ParseDdbPort(portNumber);
      parsedDdb.UserToken = userToken;
      ResponseMessage<string> returnValue;
      if (!parsedDdb.ResultInfo.IsSuccess)
      {
        // Wraps the failed parse response so its result info reaches the caller.
        returnValue=new ResponseMessage<string>(parsedDdb);
      }
      else
      {
        // A successful parse yields no text from the DDB data; the reply carries an empty string.
        returnValue = new ResponseMessage<string>(userToken, ResultInfo.GetSuccessResult(), string.Empty, DateTime.UtcNow);
      }

      // Set after both branches so the reply carries the caller's token whichever way it was
      // built.
      returnValue.UserToken = userToken;
      ThreadInvoker.BeginInvoke(callback, returnValue);      
    }

    public virtual void ReadInternationalUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
    {
      // Virtual dispatch: on a subclass this runs the subclass's override of
      // ReadUserDefinableText.
      ReadUserDefinableText(portNumber, userToken, priority, callback);
    }

    public void WriteUserDefinableText(byte portNumber, string userText, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    public void WriteInternationalUserDefinableText(byte portNumber, string userText, object userToken, MessagePriority priority, Response<string> callback)
    {
      throw new NotSupportedException();
    }

    // Serial no.:
    public void ReadDpiSerialNumber( byte portNumber, object userToken, MessagePriority priority, Response<uint> callback )
    {
      // Answers with a successful 0 for any port; neither the file nor the priority is used.
      ThreadInvoker.BeginInvoke(callback, new ResponseMessage<uint>(userToken, ResultInfo.GetSuccessResult(), 0U, DateTime.UtcNow));
    }


    // Components:
    public void ReadDpiNumberOfComponents( byte portNumber, object userToken, MessagePriority priority, Response<byte> callback )
    {
      // Likewise a successful 0 component count for any port, so a caller that loops over the
      // reported count makes no per-component calls, which throw below.
      ThreadInvoker.BeginInvoke(callback, new ResponseMessage<byte>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow));
    }

    public void ReadDpiComponentName( byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentInternationalName( byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentRevision( byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<ushort> callback )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiComponentHardwareChangeNumber( byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback )
    {
      throw new NotSupportedException();
    }


    // Flash-objects:
    public void ReadDpiNumberOfFlashObjects( byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback )
    {
      // Flash-object members throw too, including the synchronous ones that return a
      // ResponseMessage directly.
      throw new NotSupportedException();
    }

    public ResponseMessage<ushort> ReadDpiFirstFlashObjectInstance( byte portNumber, ushort dpiComponentInstance, MessagePriority priority )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectName( byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectInternationalName( byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectRevision( byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback )
    {
      throw new NotSupportedException();
    }

    public ResponseMessage<ushort> ReadDpiFlashObjectBuildNumber( byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority )
    {
      throw new NotSupportedException();
    }

    public void ReadDpiFlashObjectChecksum( byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback )
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
