/*
 * Abstract WinForms tool strip base for control bars. Subclasses build the bar for a module port,
 * start and stop control, and report whether control is active. The shared helpers remove the bar
 * from its parent and show comm-loss or control-loss warnings. Each helper first re-runs itself on
 * the UI thread through a blocking Invoke. A warning is shown at most once per error message,
 * because the UserInformedOfError flag on the response is checked and then set before the box
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage.Properties;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.IMainPage
{
    public abstract class ControlBarToolStrip : ToolStrip
    {
        public abstract bool CreateControlBar(ModulePort modulePort);
        public abstract ResponseMessage StartControl();
        public abstract ResponseMessage StopControl();
        public abstract bool ControlActive { get; }

        #region Protected methods
        protected virtual void RemoveControlBar()
        {
            // The parent's thread is checked because Parent.Controls is the collection being
            // changed, and Invoke waits until the re-run call has removed the bar.
            if (Parent.InvokeRequired)
            {
                Parent.Invoke(new Action(RemoveControlBar));
                return;
            }
            Parent.Controls.Remove(this);
        }

        protected virtual void ShowCommLossWarning(ResponseMessage<Node> response)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<ResponseMessage<Node>>(ShowCommLossWarning), response);
                return;
            }

            // The flag is set before the box is shown, so a later call with the same response
            // returns here without showing a second warning.
            if (response.ResultInfo.ErrorMessage.UserInformedOfError) return;
            response.ResultInfo.ErrorMessage.UserInformedOfError = true;

            MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, Resources.CommLossWarning,
                Resources.CommLossWarningHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected virtual void ShowControlLossWarning(ResponseMessage<Node> response)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<ResponseMessage<Node>>(ShowControlLossWarning), response);
                return;
            }

            if (response.ResultInfo.ErrorMessage.UserInformedOfError) return;
            response.ResultInfo.ErrorMessage.UserInformedOfError = true;

            MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, Resources.ControlLostWarning,
                Resources.ControlLostWarningHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        #region Public methods
        public virtual void SetLaunchButton(ToolStripButton controlBarButton) {}
        #endregion
    }
}
