/*
 * Subtask that closes the tool window identified by GuidLcdToolWindow through the CCW shell
 * utilities service, and does nothing when that service or the window frame cannot be found.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using Microsoft.VisualStudio.Shell.Interop;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    class CloseToolWindowSubTask : IRmdExecutableTask
    {
        public const string GuidLcdToolWindow = "98d7f15f-68a0-420d-8e30-a1282dc2a156";

        public void Execute()
        {
            CloseLCDVariableToolWindow();
        }

        private static void CloseLCDVariableToolWindow()
        {
            ICCWShellUtilities shellUtilities = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            // A missing service or a missing frame means there is nothing to close, so the method
            // returns without error.
            if (shellUtilities == null) return;
            IVsWindowFrame frame = shellUtilities.GetToolWindow(new Guid(GuidLcdToolWindow));
            if (frame == null) return;
            frame.CloseFrame(0x10100u);
        }
    }
}
