/*
 * Reads a port's DsiRefFdbkDefinitionData asynchronously and delivers it to the callback.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiDriveNetworkIoTranslator
  {
    void GetDefinitionData(byte portNumber, object userToken, MessagePriority priority, Response<DsiRefFdbkDefinitionData> callback);
  }
}
