/*
 * Event data giving the slot and module involved in a UP module change; only this assembly can set
 * them.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class UPModuleChangedEventArgs: EventArgs
    {
        public int Slot { get; internal set; }
        public IUPModule UPModule { get; internal set; }
    }
}
