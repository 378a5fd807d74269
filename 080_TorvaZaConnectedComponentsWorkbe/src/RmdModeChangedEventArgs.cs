/*
 * Event data carrying the RmdMode in effect after a change. The mode is fixed at construction and
 * cannot be altered.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public class RmdModeChangedEventArgs : EventArgs
  {
    private readonly RmdMode _currentMode;
    public RmdModeChangedEventArgs(RmdMode currentMode)
    {
      _currentMode = currentMode;
    }

    public RmdMode CurrentMode
    {
      get
      {
        return _currentMode;
      }
    }
  }
}
