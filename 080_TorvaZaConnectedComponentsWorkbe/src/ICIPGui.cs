using System.Collections.Generic;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Supported operations for Windows Forms Controls that represent CIP Objlects
  /// </summary>
  public interface ICIPGui
  {
    /// <summary>
    /// Returns the CIP object that this control edits.
    /// </summary>
    ICIPConfigObject GetCIPObject();

    /// <summary>
    /// Perform the action specified by the action IG
    /// </summary>
    /// <param name="action"></param>
    void PerformAction(System.Guid action, CCWProxy args);

    /// <summary>
    /// Notify the UI of changes that are made
    /// </summary>
    void RegisterChangedCallback(List<string> propNames);

    /// <summary>
    /// Create the editor control for the host to host
    /// </summary>
    /// <returns></returns>
    Control CreateEditor();
  }
}
