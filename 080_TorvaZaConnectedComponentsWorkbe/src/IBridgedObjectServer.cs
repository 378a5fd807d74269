using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// The server-side bridged object, which also learns when a client has committed a value.
  /// </summary>
  public interface IBridgedObjectServer : IBridgedObject
  {

    /// <summary>
    /// Invoked when the client notifies the server that it has committed the docuemnt, and the property specified by the key is intended for removing
    /// </summary>
    event Action<object> NotifyServerCommit;

    /// <summary>
    /// Invoked by the client when the client has committed the changes that notifed on the sever with the host manager
    /// </summary>
    void Commit(object o);
  }
}
