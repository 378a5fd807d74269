using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Project, download and controller notifications handed on to module pages and page managers.
    /// </summary>
    public interface IModuleEvent
    {
        void OnProjectOpen(EventArgs e);

        void OnProjectClosed(EventArgs e);

        void OnProjectImproted(EventArgs e);

        void OnProjectExported(EventArgs e);

        void OnBeforeDownload(EventArgs e);

        void OnAfterDownload(EventArgs e);

        void OnBeforeUpload(EventArgs e);

        void OnAfterUpload(EventArgs e);

        void OnStartBuild(EventArgs e);

        void OnIsOnlineChanged(OnlineStateChangeEventArgs e);

        void OnRmdModeChanged(RmdModeChangedEventArgs e);

        void OnControllerStateChanged(ControllerStateChangedEventArgs e);

        void OnConfigDataRefreshed(EventArgs e);

        void OnCIPObjectDataChanged(EventArgs e);
    }
}
