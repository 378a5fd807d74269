/*
 * Supplies a zero-size dialog that the calling thread blocks on with ShowDialog while the
 * navigation form runs its own message loop on another STA thread. Becoming visible signals
 * DialogShownResetEvent so the waiting thread may go on, each activation is handed to
 * AutoActivateForm, and closing is refused until CanClose is true.
 */
using System.Windows.Forms;
using System.Threading;

namespace BRIROTO.Comm.FenleRo
{
    public class InvisibleForm : Form
    {
        private Form m_autoActivateForm;
        private System.ComponentModel.IContainer components;
        private object m_lockObject = new object();

        public InvisibleForm()
        {
            InitializeComponent();
            // An empty 0x0 region clips the whole window, so nothing is drawn, yet it still acts
            // as a real modal window.
            this.Region = new System.Drawing.Region(new System.Drawing.Rectangle(0, 0, 0, 0));
            this.DialogShownResetEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Set by the browse thread just before it invokes Close; while false, OnClosing cancels
        /// every close request.
        /// </summary>
        public bool CanClose { get; set; }

        public AutoResetEvent DialogShownResetEvent { get; private set; }

        public Form AutoActivateForm
        {
            get
            {
                return m_autoActivateForm;
            }
            set
            {
                m_autoActivateForm = value;
                this.MoveFocusToModalForm();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancellation applies only outside runtime shutdown and when event arguments exist;
            // otherwise the close goes through.
            if (e != null && !System.Environment.HasShutdownStarted)
            {
                e.Cancel = !this.CanClose;
            }

            base.OnClosing(e);
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                // Wakes the thread waiting in WaitOne once this dialog is on screen.
                this.DialogShownResetEvent.Set();
            }
        }

        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            MoveFocusToModalForm();
        }

        private void MoveFocusToModalForm()
        {
            Form modalForm;

            lock (this.m_lockObject)
            {
                modalForm = this.m_autoActivateForm;
            }

            if (modalForm != null && modalForm.IsHandleCreated)
            {
                // this is changing the Z-order, and forcing it to activate
                // See http://stackoverflow.com/questions/15371513/activate-form-behind-another-form-that-has-just-been-shown
                modalForm.BeginInvoke(new System.Action(modalForm.Activate));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                this.DialogShownResetEvent.Close();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InvisibleForm));
            this.SuspendLayout();

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "InvisibleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
