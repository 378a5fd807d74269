/*
 * Extension predicates that fold ConnectionPresenter's DisplayedMode and SoftSwitch values into
 * run or enabled categories.
 */
using System.Diagnostics.CodeAnalysis;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public static class ConnectionPresenterExtensions
    {
        public static bool IsRun(this ConnectionPresenter.DisplayedMode mode)
        {
            // Run and RunRemote both count as run.
            return ((ConnectionPresenter.DisplayedMode.Run == mode) ||
                            (ConnectionPresenter.DisplayedMode.RunRemote == mode));
        }

        public static bool IsEnabled(this ConnectionPresenter.SoftSwitch softSwitch)
        {
            // Only Program and Run are enabled; RunDisabled is not.
            return ((ConnectionPresenter.SoftSwitch.Program == softSwitch) ||
                            (ConnectionPresenter.SoftSwitch.Run == softSwitch));
        }

        public static bool IsRun(this ConnectionPresenter.SoftSwitch softSwitch)
        {
            // RunDisabled counts as run, so a switch can be run yet not enabled.
            return ((ConnectionPresenter.SoftSwitch.Run == softSwitch) ||
                            (ConnectionPresenter.SoftSwitch.RunDisabled == softSwitch));
        }
    }
}
