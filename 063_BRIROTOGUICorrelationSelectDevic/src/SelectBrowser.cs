/*
 * Lets the user pick one of the available communication browsers, creates that browser's comm
 * object and runs the browser's own browse step to get a connection string. The choice is made in
 * the constructor whenever it can be: with no browsers an error is shown and the result is Cancel,
 * and with exactly one the browse runs at once, so a caller has to check DialogResult before
 * showing the form. Once DialogResult is OK, Comm and ConnectionString hold the selection.
 * PromptForDbCreate is a separate yes/no question shown over the same owner window.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.FenleRo;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Correlation.SelectDevice.Properties;

namespace BRIROTO.GUI.Correlation.SelectDevice
{
    //==========================================================================

    /// <summary>
    /// This class implements a dialog with buttons for each type of
    /// communication browser.
    /// </summary>
    public partial class SelectBrowser : Form
    {
        //----------------------------------------------------------------------

        private System.Threading.SynchronizationContext m_mainContext;
        /// <summary>
        /// Null until a browser's CreateComm succeeds in Browse.
        /// </summary>
        private CommConnection m_comm;
        /// <summary>
        /// Set only when the browser's own browse step succeeds.
        /// </summary>
        private string m_connectionString;

        //----------------------------------------------------------------------

        private System.Windows.Forms.IWin32Window m_Win32Window;

        //----------------------------------------------------------------------

        public CommConnection Comm { [System.Diagnostics.DebuggerStepThrough] get { return m_comm; } }

        //----------------------------------------------------------------------

        public string ConnectionString { get { return m_connectionString; } }

        //----------------------------------------------------------------------

        public SelectBrowser( IWin32Window Win32Window)
        {
            // The layout panel must exist and the owner window must be stored before LoadButtons
            // runs, because it fills the panel and may show a message or run a browse over that
            // owner.
            InitializeComponent();
            
            m_mainContext = System.Threading.SynchronizationContext.Current;
            m_Win32Window = Win32Window;

            LoadButtons();
        }

        //----------------------------------------------------------------------

        private void LoadButtons()
        {
            ReadOnlyCollection<CommBrowser> browsers =
                CommBrowser.GetBrowserList();

            int row = 0;

            GUI_ButtonTableLayoutPanel.RowCount = 1;

            // With no browsers there is nothing to choose, and the caller sees Cancel.
            if (browsers.Count == 0)
            {
                Close();
                MessageBoxLocalized.Show(
                    m_Win32Window, 
                    "Error, no communication browsers found." );
                DialogResult = DialogResult.Cancel;
                return;
            }

            // A single browser is used directly, so the user never sees a one-button choice;
            // Browse sets the result.
            if (browsers.Count == 1)
            {
                Close();
                Browse(browsers[0]);
                return;
            }

            foreach( CommBrowser browser in browsers )
            {
                Button button = new Button();
                button.Text = browser.MenuText;
                button.BackColor = SystemColors.InactiveCaptionText;
                button.FlatStyle = FlatStyle.Popup;
                button.Dock = DockStyle.Top;
                // Each button carries its browser in Tag for BrowserClicked; RowCount stays one
                // ahead of the buttons added so Cancel gets the last row, e.g. three browsers fill
                // rows 0 to 2, RowCount becomes 4 and Cancel goes in row 3.
                button.Tag = browser;
                button.Click += new EventHandler(BrowserClicked);
                GUI_ButtonTableLayoutPanel.Controls.Add(button, 0, row);
                ++row;
                GUI_ButtonTableLayoutPanel.RowCount = row + 1;
            }

            Button cancelButton = new Button();
                cancelButton.Text = BRIROTO.GUI.Correlation.SelectDevice.Properties.Resources.Cancel;
            cancelButton.BackColor = SystemColors.InactiveCaptionText;
            cancelButton.FlatStyle = FlatStyle.Popup;
            cancelButton.Dock = DockStyle.Top;
            cancelButton.Click += new EventHandler(Cancel);
            GUI_ButtonTableLayoutPanel.Controls.Add(cancelButton, 0, row);
        }

        //----------------------------------------------------------------------

        protected void BrowserClicked( object sender, EventArgs e )
        {
            // Only an exact Button (not a subclass) whose Tag is a CommBrowser starts a browse;
            // any other sender is ignored and the dialog stays open.
            if( sender.GetType() == typeof( Button ) )
            {
                Button button = (Button)sender;
                if( button.Tag is CommBrowser )
                {
                    Browse( (CommBrowser)button.Tag );
                    return;
                }
            }
        }

        //----------------------------------------------------------------------

        protected void Browse( CommBrowser browser )
        {
            // Failure to create the comm object, from a missing native library or a CommException,
            // cancels the dialog; other exceptions are not caught here.
            try
            {
                m_comm = browser.CreateComm();
            }
            catch( DllNotFoundException )
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            catch( CommException )
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            ResponseMessage<string> message = null;
            // The browser shows its own UI over the owner window and returns the connection string
            // as response data.
            message = browser.Browse( m_Win32Window );

            // Either way the form closes; only success records the connection string and sets OK.
            if( message.ResultInfo.IsSuccess )
            {
                m_connectionString = message.ResponseData;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        //----------------------------------------------------------------------

        protected void Cancel( object sender, EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        //----------------------------------------------------------------------

        /// <summary>
        /// Asks the user whether the databases of the chosen device are to be
        /// created; Yes gives success, anything else a cancel.
        /// </summary>
        public ResultInfo PromptForDbCreate()
        {
            // Summary, a blank line, then the question.
            string text = Resources.DbCreateSummary + Environment.NewLine +
                Environment.NewLine + Resources.ContinueDbCreatePrompt;
            if( MessageBoxLocalized.Show( m_Win32Window, text,
                    BRIROTO.DataModel.CommonStrings.CreatingDatabaseTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question ) != DialogResult.Yes )
                return ResultInfo.GetCanceledResult();
            return ResultInfo.GetSuccessResult();
        }
    }

    //==========================================================================
}
