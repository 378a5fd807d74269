using System;
using Microsoft.VisualStudio.Shell;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{

  /// <summary>
  /// CCW bridge manager interface present in the ProjectNode to expose the
  /// operations GetValue, Commit, Update, Subscribe and Unsubscribe
  /// </summary>
  public interface ICCWBridgeManager
  {
    /// <summary>
    /// Gets the host service provider
    /// </summary>
    ServiceProvider ServiceProvider { get; }

    #region Interface methods
    /// <summary>
    /// Gets the value of 'key' stored on the host
    /// </summary>
    /// <param name="key">Key to retrieve the requested value</param>
    /// <returns>returns the requested value</returns>
    object GetValue(string key);
    /// <summary>
    /// Sets the value of 'key' stored on the host
    /// </summary>
    /// <param name="key">Key to set the value specified</param>
    void Commit(string key, object value);

    /// <summary>
    /// Asks the host to refresh the value for the key so that subscribers are notified.
    /// </summary>
    void Update(string key);

    /// <summary>
    /// Registers a change callback for the key. The result tells whether registration succeeded,
    /// and the same delegate must be passed to Unsubscribe.
    /// </summary>
    bool Subscribe(string key, Action<object> changed);

    bool Unsubscribe(string key, Action<object> changed);
    #endregion
  }

  /// <summary>
  /// Host-side bridge manager that owns the bridged objects and can set values without going
  /// through a client commit.
  /// </summary>
  public interface ICCWBridgeManagerServer : ICCWBridgeManager
  {
    void AddBridgedObject(string key, IBridgedObject bridgedObj, Action<object> notifyServerCommit);
    void SetValue(string key, object value);
  }
}
