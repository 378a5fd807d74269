/*
 * Starts an asynchronous write of the last written value, answering through the callback.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiCommandReference
  {
    IDsiNode Owner { get; }

    void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback);
  }
}
