/*
 * Base for diagnostic view models that closes the shared diagnose tool window when debug mode is
 * entered, and shows the window on request. The window is looked up through the bridge manager on
 * every call.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using Microsoft.VisualStudio.Shell.Interop;
    using SELDALOR.Micro800Controller;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

    public abstract class DiagnoseViewModelBase : CCWViewModelBase
    {
        private const uint CloseFrameOptions = 0x10100u;

        public DiagnoseViewModelBase()
        {
        }

        public DiagnoseViewModelBase(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
        }

        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            // The old value is captured before the base call updates IsDebugMode, so only a
            // false-to-true change closes the window.
            bool oldDebugMode = this.IsDebugMode;
            base.OnDebugModeChanged(sender, e);
            if ((oldDebugMode == false) && (this.IsDebugMode == true))
            {
                this.CloseDiagnoseToolWindow();
            }
        }

        /// <summary>
        /// Left empty, so RMD mode changes do nothing here unless a subclass overrides this again.
        /// </summary>
        protected override void OnRmdModeChanged(object sender, RmdModeChangedEventArgs args)
        {
        }

        public void CloseDiagnoseToolWindow()
        {
            var frame = this.GetToolWindow();
            if (frame != null)
            {
                // A missing window is skipped without error.
                frame.CloseFrame(CloseFrameOptions);
            }
        }

        public virtual void ShowDiagnoseControl()
        {
            CommonDiagnoseFunction.ControllerDiagnosticSelectedModuleName = string.Empty;
            // The selected module name is cleared first. A failing Show result becomes an
            // exception through ThrowOnFailure.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(this.GetToolWindow().Show());
        }

        internal IVsWindowFrame GetToolWindow()
        {
            var diagnoseWindow = (Microsoft.VisualStudio.Shell.ToolWindowPane)CCWBridgeManager.Instance.GetValue(
                CCWBridgeManagerConstants.DiagnoseToolWindow);
            if (diagnoseWindow == null)
            {
                return null;
            }

            return (IVsWindowFrame)diagnoseWindow.Frame;
        }
    }
}
