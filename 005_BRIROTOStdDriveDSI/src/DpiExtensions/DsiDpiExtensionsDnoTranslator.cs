/*
 * Reads the user-defined text from a DNO file's user project data, reusing the DDB translator for
 * everything else, including its fixed zero serial number and component count.
 */
using System;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Config;

namespace BRIROTO.StdDrive.DSI.DpiExtensions
{
  class DsiDpiExtensionsDnoTranslator : DsiDpiExtensionsDdbTranslator
  {
    protected override BRIROTO.DataModel.Translator CloneWithoutData()
    {
      return new DsiDpiExtensionsDnoTranslator();
    }

    public override void ReadInternationalUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
    {
      ReadUserDefinableText(portNumber, userToken, priority, callback);
    }

    public override void ReadUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
    {

      // The connection must also implement IDnoFileConnection; otherwise the as-cast yields null
      // and this call throws NullReferenceException.
      var parsedDno = (base.DdbFileConnection as IDnoFileConnection).ParseDnoPort(portNumber);
      parsedDno.UserToken = userToken;
      ResponseMessage<string> returnValue;
      if (!parsedDno.ResultInfo.IsSuccess)
      {
        returnValue = new ResponseMessage<string>(parsedDno);
      }
      else
      {
        // Unlike the DDB base, success returns the project's UserDefinedText.
        returnValue = new ResponseMessage<string>(userToken, ResultInfo.GetSuccessResult(), parsedDno.ResponseData.UserProjectData.UserDefinedText, DateTime.UtcNow);
      }

      returnValue.UserToken = userToken;
      ThreadInvoker.BeginInvoke( callback, returnValue );    
    }
  }
}
