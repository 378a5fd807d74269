/*
 * WinForms user control that hosts a WPF ToolBar through an ElementHost and serves as a concrete
 * base for control bars. The constructor builds the toolbar, wraps it in a WPF UserControl and
 * sets that wrapper as the host's child. By default CreateControlBar reports false and
 * StartControl and StopControl report success. The helpers pass their work to BeginThreadInvoke on
 * the invoker captured when the instance was created, instead of calling Invoke on the control.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage.Properties;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.IMainPage
{
    public class ControlBarWpf : System.Windows.Forms.UserControl
    {
        public ControlBarWpf()
        {
            InitializeComponent();
            ToolBar = new System.Windows.Controls.ToolBar
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                FocusVisualStyle = null
            };

            System.Windows.Controls.UserControl toolBarContainer = new System.Windows.Controls.UserControl();
            toolBarContainer.Content = ToolBar;

            // elementHost1 is created in InitializeComponent, so this assignment must stay after
            // that call.
            elementHost1.Child = toolBarContainer;
        }

        protected System.Windows.Controls.ToolBar ToolBar { get; private set; }

        public virtual bool ControlActive { get; protected set; }

        #region Protected methods

        /// <summary>
        /// The field initializer captures the invoker on the thread that constructs the control,
        /// and every helper below sends its work to it.
        /// </summary>
        readonly ThreadInvoker m_mainInvoker = ThreadInvoker.Current;

        protected virtual void RemoveControlBar()
        {
            // The bar is hidden rather than removed from its parent's controls.
            m_mainInvoker.BeginThreadInvoke(new Action(() =>
                {
                    Visible = false;
                }));
        }

        protected virtual void ShowCommLossWarning(ResponseMessage<Node> response)
        {
            m_mainInvoker.BeginThreadInvoke(new Action<ResponseMessage<Node>>(r =>
            {
                // The flag is read and set inside the delegate, so the check and the message box
                // run together on the captured thread, and a response already marked is skipped.
                if (r.ResultInfo.ErrorMessage.UserInformedOfError) return;
                r.ResultInfo.ErrorMessage.UserInformedOfError = true;

                MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, Resources.CommLossWarning,
                    Resources.CommLossWarningHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }), response);
        }

        protected virtual void ShowControlLossWarning(ResponseMessage<Node> response)
        {
            m_mainInvoker.BeginThreadInvoke(new Action<ResponseMessage<Node>>(r =>
            {
                if (r.ResultInfo.ErrorMessage.UserInformedOfError) return;
                r.ResultInfo.ErrorMessage.UserInformedOfError = true;

                MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, Resources.ControlLostWarning,
                    Resources.ControlLostWarningHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }), response);
        }
        #endregion

        #region Public methods
        public virtual void SetLaunchButton(ToolStripButton controlBarButton) {}
        // A plain bar holds no device control; the device bars fill it and start and stop control.
        public virtual bool CreateControlBar(ModulePort modulePort) { return false; }
        /// <summary>
        /// Builds a success message with no payload, stamped with the current UTC time.
        /// </summary>
        public virtual ResponseMessage StartControl() { return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow); }
        public virtual ResponseMessage StopControl() { return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow); }
        #endregion

        #region Wpf Designer Generated Code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Designer components are released only when disposing is true, not during finalization,
        /// and then the base class disposes the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlBarWpf));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // ControlBarWpf
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.elementHost1);
            this.Name = "ControlBarWpf";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        #endregion
    }
}
