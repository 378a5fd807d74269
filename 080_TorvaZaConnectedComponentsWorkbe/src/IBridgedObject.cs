using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// A shared value that the bridge manager holds for one key. Changes reach clients through
  /// NotifyClientChanged.
  /// </summary>
  public interface IBridgedObject
  {

    /// <summary>
    /// Invoked when the client is confirmed to have a modified object
    /// </summary>
    event Action<object> NotifyClientChanged;

    /// <summary>
    /// The object
    /// </summary>
    object Object { get; set; }

    /// <summary>
    /// Invoked by the client when the client relent on the changes notified by NotifyClientChanged
    /// </summary>
    void Update();
  }

  
}
