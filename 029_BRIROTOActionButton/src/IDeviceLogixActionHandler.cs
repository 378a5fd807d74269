/*
 * Declares the operations to launch, query, verify and close a DeviceLogix editor, with a callback
 * on launch, and to start and stop an event monitor.
 */
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.ActionButton
{
    public interface IDeviceLogixActionHandler
    {
        void LaunchDeviceLogixEditor(ThreadInvoker context, Response callback);
        bool IsAnyEditorLaunched();
        bool IsMyEditorLaunched();
        ResultInfo CloseDeviceLogixEditor();
        bool VerifyEditorConfiguration();
        void StartEventMonitor();
        void StopEventMonitor();
    }
}
