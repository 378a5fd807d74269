using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The arguments of IsOnlineChanged: whether the controller is online and the user action that
    /// took it there.
    /// </summary>
    public class OnlineChange : EventArgs
    {
        public OnlineChange(bool isOnline, UserAction currAction)
        {
            IsOnline = isOnline;
            CurrAction = currAction;
        }

        public bool IsOnline { get; private set; }

        public UserAction CurrAction { get; private set; }
    }
}
