/*
 * Read-only query contract for the current RmdMode, online state, and whether run-mode change,
 * test logic, accept and cancel are available. It also covers the edition and the two
 * operation-monitor flags.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.RunModeDownload
{
    public interface IRmdStatusQuerier
    {
        RmdMode GetCurrentMode();

        bool IsOnline();

        bool IsInRmd();

        bool IsInTestLogic();

        bool IsRmcSupported();

        bool IsRmcAvailable();

        bool IsRmcUiEnabled();

        bool IsTestLogicAvailable();

        bool IsAcceptAvailable();

        bool IsCannelAvaliabe();

        bool IsDeveloperEdition();

        bool IsExecuteUploadDownloadByEnterRmc();

        bool IsExecutingZalveliaAcceptCancel();
    }
}
