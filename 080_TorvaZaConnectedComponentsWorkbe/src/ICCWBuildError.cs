/*
 * Lets a caller ask a build error entry to run its own navigation handling.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public interface ICCWBuildError
    {
        void OnNavigate();
    }
}
