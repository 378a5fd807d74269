/*
 * Shows a result as a modal error dialog: the title comes from the error's caption or header, the
 * body is rich text built from header, message, a save-log link, causes, solutions and an optional
 * question, and the visible buttons come from a ResultMessageBoxButtons bit set. Forms built from
 * a ReplyResponseMessage write a reply into that message when a button or Retry/Abort closes them.
 * If a retry/abort task is given, its progress item is hosted above the message, and the task's
 * start and stop events are passed to the thread that created the form. A successful end retries
 * and a failed end aborts with the task's result. The save-log link zips the readable files of
 * ResultInfo.LogDirectory into a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities.Properties;
using ElnoVan;

using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Zip;
using log4net;

namespace BRIROTO.GUI.Utilities
{
    public class ResultInfoForm : Form
    {
        #region Fields
        /// <summary>
        /// The result being shown; Abort(ResultInfo) replaces it, and OnClosed returns it as the
        /// reply on Abort.
        /// </summary>
        private ResultInfo resultInfo = null;
        /// <summary>
        /// Bit set of buttons to show; zero is treated like OK.
        /// </summary>
        private ResultMessageBoxButtons buttons = 0;
        /// <summary>
        /// Reply message that OnClosed fills in; stays null for the constructors that take only a
        /// ResultInfo, so no reply is written.
        /// </summary>
        private ReplyResponseMessage response = null;
        /// <summary>
        /// Set when a button, Retry or Abort closes the form; closing any other way leaves the
        /// reply untouched.
        /// </summary>
        private bool m_closedByButton;
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ResultInfoForm));
        /// <summary>
        /// Text appended after all other sections when not empty.
        /// </summary>
        private string question = null;
        /// <summary>
        /// Captured by the field initializer on the thread that constructs the form, and used to
        /// run task events on that thread.
        /// </summary>
        private ThreadInvoker m_mainContext = ThreadInvoker.Current;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Designer-only constructor: it throws unless DesignMode reports true.
        /// </summary>
        public ResultInfoForm()
        {
            if((DesignMode == false))
            {
                throw new System.NotSupportedException("This constructor should never be used at run time");
            }
        }

        /// <summary>
        /// Shows the result with no question and only an OK button.
        /// </summary>
        public ResultInfoForm(ResultInfo resultInfo) : this(resultInfo, string.Empty, ResultMessageBoxButtons.OK)
        {
        }

        public ResultInfoForm(ResultInfo resultInfo, string question, MessageBoxButtons buttons) :
            this(resultInfo, question, ConvertButtons(buttons))
        {
        }

        /// <summary>
        /// Always offers Retry, Ignore and Cancel; the window's close box is turned back on,
        /// because InitializeComponent turns it off. reply must not be null, since its ResultInfo
        /// is read before this body runs.
        /// </summary>
        public ResultInfoForm(ReplyResponseMessage reply, string question) : 
            this(reply.ResultInfo, question, ConvertButtons(reply))
        {
            ControlBox = true;
            response = reply;
        }

        public ResultInfoForm(ReplyResponseMessage reply, string question,  ITask retryAbortTask)
            : this(reply, question)
        {
            // Without a task the dialog behaves like the plain reply constructor.
            if (retryAbortTask.IsNotNull())
            {
                ProgressItem pi = new ProgressItem(retryAbortTask);
                SetHostChild(pi);
                // Later events come from the task and may be raised on another thread;
                // retryAbortTask_StartStop passes them to the form's thread.
                retryAbortTask.StartStop += new EventHandler<TaskEventArgs>(retryAbortTask_StartStop);
                // Apply the task's last event right away. A task that has already started shows
                // its progress, and one that has already ended closes the dialog once it is
                // shown.
                TaskEventArgs lastEvent = retryAbortTask.LastEvent;
                if (lastEvent.IsEnding)
                {
                    // Retry and Abort close the form, so an event that has already ended is
                    // handled after the form is shown rather than while it is being constructed.
                    Shown += (s, a) => RetryAbortError_GUI(lastEvent);
                }
                else
                {
                    RetryAbortError_GUI(lastEvent);
                }
            }
        }

        /// <summary>
        /// Same as the reply-and-task constructor, except allowIgnoreError decides whether Ignore
        /// is shown; the icon is always the error icon.
        /// </summary>
        public ResultInfoForm(ReplyResponseMessage reply, string question, bool allowIgnoreError, ITask retryAbortTask)
            : this(reply.ResultInfo, question, ConvertButtons(reply, allowIgnoreError),SystemIcons.Error)
        {
            ControlBox = true;
            response = reply;
            if (retryAbortTask.IsNotNull())
            {
                ProgressItem pi = new ProgressItem(retryAbortTask);
                SetHostChild(pi);
                retryAbortTask.StartStop += new EventHandler<TaskEventArgs>(retryAbortTask_StartStop);
                TaskEventArgs lastEvent = retryAbortTask.LastEvent;
                if (lastEvent.IsEnding)
                {
                    Shown += (s, a) => RetryAbortError_GUI(lastEvent);
                }
                else
                {
                    RetryAbortError_GUI(lastEvent);
                }
            }
        }
        
        public ResultInfoForm(ResultInfo resultInfo, string question, ResultMessageBoxButtons buttons)
            : this(resultInfo, question, buttons, SystemIcons.Error) //Default icon
        {
        }

        /// <summary>
        /// Main constructor that every runtime constructor reaches; the layout must exist before
        /// the fields, title, icon and button visibility are set.
        /// </summary>
        public ResultInfoForm(ResultInfo resultInfo, string question, ResultMessageBoxButtons buttons, Icon icon)
        {
            InitializeComponent();
            this.resultInfo = resultInfo;
            this.question = question;
            this.buttons = buttons;
            this.Text = resultInfo.ErrorMessage.Caption;
            // Title falls back from Caption to Header and then to a single space, so it is never
            // empty.
            if (string.IsNullOrEmpty(this.Text))
            {
                this.Text = resultInfo.ErrorMessage.Header;
            }
            if (string.IsNullOrEmpty(this.Text))
            {
                this.Text = string.Empty + " ";
            }
            // Scales the icon to 32 by 32 before converting it to the picture box image.
            icon = new Icon(icon, 32, 32);

            this.pictureBox1.Image = icon.ToBitmap();
            // Every dialog logs its result at error level when it is constructed.
            logger.Error(resultInfo);
            this.SuspendLayout();
            this.overallTable.SuspendLayout();
            this.buttonTable.SuspendLayout();

            try
            {
                // OK shows when its bit is set or when no bit is set at all, so an empty bit set
                // still gets a button.
                buttonOk.Visible = (EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.OK) ||
                            (this.buttons == 0));
                buttonYes.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Yes);
                // The Yes bit also shows the No button, which is why YesNo converts to Yes alone.
                buttonNo.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Yes);
                buttonAbort.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Abort);
                buttonRetry.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Retry);
                buttonContinue.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Continue);
                buttonIgnore.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Ignore);
                buttonCancel.Visible = EnumHelper.IsBitSetUInt32(this.buttons, ResultMessageBoxButtons.Cancel);
                // Help shows only when the result names a help file.
                HelpPushButton.Visible = !string.IsNullOrEmpty(this.resultInfo.HelpFileName);
            }
            finally
            {
                //Have to use a buttonTable resume layout here, since the resultInfo.HelpFileName 
                //field gets set after the constructor is called for results that require a retry
                //and abort

                buttonTable.ResumeLayout();
                overallTable.ResumeLayout();
                this.ResumeLayout();
            }

            // adjust the size of the rich text box to fill the available space that is no-longer
            // taken by the helpFile button
            int widthOfDialog = ResultRichTextBox.Right + ResultRichTextBox.Margin.Right + 
                messageTable.Padding.Right + messageTable.Margin.Right + 
                messageTable.Margin.Left + overallTable.Padding.Left + overallTable.Padding.Right;
            // Widens the text box to the table's right edge. Example: table width 400 and computed
            // right edge 350 makes the box 50 wider; when the edge already reaches the table,
            // nothing changes.
            if (widthOfDialog < overallTable.Width)
            {
                ResultRichTextBox.Width += (overallTable.Width - widthOfDialog);
            }
        }

        /// <summary>
        /// Passes the event to RetryAbortError_GUI through the context captured when the form was
        /// created, with a 10-second limit.
        /// </summary>
        void retryAbortTask_StartStop(object sender, BRIROTO.BasicObjects.TaskEventArgs e)
        {
            m_mainContext.TryThreadInvoke(new TimeSpan(0,0,10),
                RetryAbortError_GUI, e);
        }

        /// <summary>
        /// Starting shows the progress host. Ending retries if the task's result is a success and
        /// otherwise aborts with that result. Any other event does nothing.
        /// </summary>
        private void RetryAbortError_GUI(TaskEventArgs e)
        {
            if (e.IsStarting)
            {
                elementHost1.Visible = true;
            }
            else if (e.IsEnding)
            {
                if (e.EndingResponse.ResultInfo.IsSuccess)
                {
                    Retry();
                }
                else
                {
                    Abort(e.EndingResponse.ResultInfo);
                }
            }
           
        }

        /// <summary>
        /// Nothing happens once the form is disposed, so a late task event cannot touch a closed
        /// dialog. Setting m_closedByButton lets OnClosed write the Abort reply.
        /// </summary>
        public void Abort()
        {
            if (IsDisposed)
            {
                return;
            }
            DialogResult = System.Windows.Forms.DialogResult.Abort;
            m_closedByButton = true;
            Close();
        }
        /// <summary>
        /// The given result becomes the one shown and the one OnClosed returns as the reply.
        /// </summary>
        public void Abort(ResultInfo result)
        {
            resultInfo = result;
            Abort();
        }

        /// <summary>
        /// Sets Retry and marks the close as a button close, so OnClosed writes a RetryResult.
        /// </summary>
        public void Retry()
        {
            DialogResult = System.Windows.Forms.DialogResult.Retry;
            m_closedByButton = true;
            Close();
        }

        #endregion

        #region Public Methods

        #region Private Methods
        /// <summary>
        /// Gets the ResultMessageBoxButtons to show for a reply message
        /// </summary>
        /// <param name="reply">The reply message</param>
        /// <returns>The Retry, Ignore and Cancel buttons</returns>
        private static ResultMessageBoxButtons ConvertButtons(ReplyResponseMessage reply)
        {
            //The only reason this function is called is because the RetryAbortError controls don't
            //support this functionality
            return ResultMessageBoxButtons.Retry
                 | ResultMessageBoxButtons.Ignore
                 | ResultMessageBoxButtons.Cancel;
        }
        private static ResultMessageBoxButtons ConvertButtons(ReplyResponseMessage reply, bool allowIgnoreError)
        {
            // The reply argument does not change the result: it is always Retry, Ignore and
            // Cancel.
            ResultMessageBoxButtons rmb = ConvertButtons(reply);
            if (!allowIgnoreError)
            {
                // first, build the mask of bits we want to mask, which is the ignore bit
                ResultMessageBoxButtons mask = ~ResultMessageBoxButtons.Ignore;
                // and-ing the two will mean that the ignore button will not be turned on
                rmb &= mask;
            }
            // Example: with allowIgnoreError false, Retry|Ignore|Cancel masked with ~Ignore leaves
            // Retry|Cancel.
            return rmb;
        }

        /// <summary>
        /// Maps standard MessageBox button sets to the flag set; any unlisted value falls back to
        /// OK alone.
        /// </summary>
        private static ResultMessageBoxButtons ConvertButtons(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    return ResultMessageBoxButtons.Abort
                         | ResultMessageBoxButtons.Retry
                         | ResultMessageBoxButtons.Ignore;
                case MessageBoxButtons.OK:
                    return ResultMessageBoxButtons.OK;
                case MessageBoxButtons.OKCancel:
                    return ResultMessageBoxButtons.OK
                         | ResultMessageBoxButtons.Cancel;
                case MessageBoxButtons.RetryCancel:
                    return ResultMessageBoxButtons.Retry
                         | ResultMessageBoxButtons.Cancel;
                case MessageBoxButtons.YesNo:
                    return ResultMessageBoxButtons.Yes;
                case MessageBoxButtons.YesNoCancel:
                    return ResultMessageBoxButtons.Yes
                         | ResultMessageBoxButtons.Cancel;
                default:
                    return ResultMessageBoxButtons.OK;
            }
        }

        /// <summary>
        /// When the for is loaded, the RTF text needs to be populated
        /// This method gets called at that time to make sure the it happens
        /// before the form is shown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The text is built here rather than in the constructor, because the log file name is
            // set after the window is constructed.
            base.OnLoad(e);
            RefreshRtfText();
            if( resultInfo.IsNotNull())
            {
                // Marks the error as shown to the user once the dialog loads.
                resultInfo.ErrorMessage.UserInformedOfError = true;
            }
        }

        /// <summary>
        /// OnActive - when the form is shown 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Each activation moves focus to the control after buttonTable in the form's tab
            // order.
            GetNextControl(buttonTable, true).Focus();
        }

        /// <summary>
        /// A private method which actually populates the RTF Text.  This 
        /// method can be called at any time to update the RTF text.
        /// 
        /// Currently, this method is called from the OnLoad method because
        /// the LogFile name is set after the Window is constructed
        /// </summary>
        private void RefreshRtfText()
        {
            // The box is cleared first, so calling this again rebuilds the text instead of adding
            // to it.
            ResultRichTextBox.Text = string.Empty;
            ResultInfoErrorText resultError = resultInfo.ErrorMessage;
            string breakString = Environment.NewLine + Environment.NewLine;
            // Tracks whether any section has been written; a blank line goes before a section only
            // when one has.
            bool preText = false;

            // Header
            if (string.IsNullOrEmpty(resultError.Header) == false)
            {
                // Header uses twice the form font size, cut to an integer: 8.25 gives 16.5, which
                // becomes 16.
                ResultRichTextBox.AppendTextAsRtf(resultError.Header,
                                                  new Font(this.Font.Name, (int)(this.Font.Size * (2.0f)),
                                                           FontStyle.Bold | FontStyle.Underline));
                preText = true;
            }
            // Message
            if (string.IsNullOrEmpty(resultError.Message) == false)
            {
                if (preText)
                {
                    ResultRichTextBox.AppendText(breakString);
                }

                ResultRichTextBox.AppendText(resultError.Message);
                preText = true;
            }
            // Show Logfile
            if (resultError.ShowSaveLog &&
                ResultInfo.LogDirectory.IsNotNull() &&
                ResultInfo.LogDirectory.IndexOfAny(Path.GetInvalidPathChars()) == -1 &&
                Directory.Exists(ResultInfo.LogDirectory))
            {
                if (preText)
                {
                    ResultRichTextBox.AppendText(breakString);
                }

                ResultRichTextBox.AppendText(Resources.ExceptionMsg_LogDir);
                ResultRichTextBox.AppendText(Environment.NewLine + "\t");
                // The link text is a resource string; clicking it reaches
                // ResultRichTextBox_LinkClicked, which saves the log because the text does not
                // start with http.
                ResultRichTextBox.AppendLink(Resources.SaveLog);
                preText = true;
            }
            // Cause
            AddListOfItems(ref preText, Resources.Cause, resultError.Causes);
            // Solutions
            AddListOfItems(ref preText, Resources.Solution, resultError.Solutions); 
            // Additionally, if a question has been passed in, add that as well
            if (string.IsNullOrEmpty(question) == false)
            {
                // Bullets and indent are reset on the empty line, so the question is not formatted
                // as the last list item.
                if (preText)
                {
                    ResultRichTextBox.AppendText(Environment.NewLine);
                    ResultRichTextBox.SelectionBullet = false;
                    ResultRichTextBox.SelectionIndent = 0;
                    ResultRichTextBox.AppendText(Environment.NewLine);
                }
                ResultRichTextBox.SelectionBullet = false;
                ResultRichTextBox.SelectionIndent = 0;
                ResultRichTextBox.AppendText(question);
            }
        }

        /// <summary>
        /// Writes a bold heading and one bulleted, indented line per item. Null and empty items are
        /// dropped, and if none remain nothing is written and addBreak stays as it was. list must
        /// not be null, because the List constructor throws on null.
        /// </summary>
        private void AddListOfItems(ref bool addBreak, string header, IEnumerable<string> list)
        {
            List<string> al = new List<string>(list);
            al.RemoveAll(str => string.IsNullOrEmpty(str));
            if (al.Count > 0)
            {
                if (addBreak)
                {
                    ResultRichTextBox.AppendText(Environment.NewLine);
                    ResultRichTextBox.SelectionBullet = false;
                    ResultRichTextBox.SelectionIndent = 0;
                    ResultRichTextBox.AppendText(Environment.NewLine);
                }
                // Heading size is 1.3 times the form font, cut to an integer: 8.25 gives 10.725,
                // which becomes 10.
                ResultRichTextBox.AppendTextAsRtf(header,
                                                  new Font(this.Font.Name, (int)(this.Font.Size * 1.3),
                                                           FontStyle.Bold));
                foreach (string str in al)
                {
                    ResultRichTextBox.AppendText(Environment.NewLine);
                    ResultRichTextBox.SelectionBullet = true;
                    ResultRichTextBox.SelectionFont = this.Font; 
                    ResultRichTextBox.SelectionIndent = 10;
                    ResultRichTextBox.AppendText(str);
                }
                // Tells the next section to add a blank line before itself.
                addBreak = true;
            }
        }

        /// <summary>
        /// The box height follows its content, so the table layout grows the dialog to fit the text
        /// instead of scrolling.
        /// </summary>
        private void ResultRichTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            ResultRichTextBox.Height = e.NewRectangle.Height;
        }

        /// <summary>
        /// After the dialog closes, this method sets some specific 
        /// result properties, based on what type of button caused the dialog
        /// to close.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // The reply changes only on a button close of a reply-based form. OK, Yes and No leave
            // it unchanged. The Abort button's DialogResult is Cancel, so clicking it takes the
            // Cancel branch; the Abort branch is reached through Abort().
            if( m_closedByButton && (response.IsNotNull()) )
            {
                if (this.DialogResult == DialogResult.Ignore)
                {
                    // Ignore, from either the Ignore or the Continue button, turns the reply into
                    // a success.
                    response.Reply = ResultInfo.GetSuccessResult();
                }
                else if (this.DialogResult == DialogResult.Retry)
                {
                    response.Reply = new RetryResult();
                }
                else if (this.DialogResult == DialogResult.Abort)
                {
                    response.Reply = resultInfo;
                }
                else if (this.DialogResult == DialogResult.Cancel)
                {
                    response.Reply = ResultInfo.GetCanceledResult();
                }
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Opens the result's help file from a fixed Help folder under the common program files
        /// folder, at the result's help topic.
        /// </summary>
        private void HelpPushButton_Click(object sender, EventArgs e)
        {
            string iaHelpPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Fenlevio\MELVIZA\Help");
            Help.ShowHelp(this, Path.Combine(iaHelpPath, resultInfo.HelpFileName), resultInfo.HelpTopic);
        }

        /// <summary>
        /// The link of "Save Log..." in the error dialog has been clicked.
        /// Launch a file save dialog to ask the user where to save to log file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResultRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // Any exception from opening the link, creating the folder or writing the zip ends in
            // the error message box below.
            try
            {
                // Don't save log for web pages
                if (e.LinkText.StartsWith("http://") || e.LinkText.StartsWith("https://"))
                {
                    Process.Start(e.LinkText);
                }
                else
                {
                    string path;
                    using (SaveFileDialog sfd = new SaveFileDialog())
                    {
                        sfd.DefaultExt = "zip";
                        sfd.Title = Resources.SaveLogTitle;
                        sfd.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" +
                                       Resources.LogFileName + ".zip";
                        sfd.Filter = Resources.LogFileFilter + "|*.zip";
                        // Cancelling the save dialog returns without writing anything.
                        if (sfd.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                        path = sfd.FileName;
                    }


                    FileInfo fileInfo = new FileInfo(path);

                    DirectoryInfo info = fileInfo.Directory;
                    // Creates the chosen folder if it is missing, so the zip can be written there.
                    if (!info.Exists)
                    {
                        info.Create();
                    }

                    List<string> files = new List<string>();
                    DirectoryInfo logDirInfo = new DirectoryInfo(ResultInfo.LogDirectory);
                    // Takes only top-level files of the log directory; a file that cannot be
                    // opened for reading throws and is skipped, so a locked log does not stop the
                    // others from being saved.
                    foreach (FileInfo logFileInfo in logDirInfo.GetFiles())
                    {
                        try
                        {
                            using (logFileInfo.OpenRead())
                            {
                                files.Add(logFileInfo.FullName);
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Packs the collected full paths into the chosen zip, with no source
                    // directory.
                    ZipInfo zo = new ZipInfo(path);
                    zo.PackFiles(null, files, null);
                }
            }
            catch
            {
                MessageBoxLocalized.Show(this, Resources.ErrorSavingLog, string.Empty, MessageBoxButtons.OK,
                                               MessageBoxIcon.Hand);
            }
        }

        private void ZipProgress(object sender, ArchiveProgressEventArgs e)
        {
        }

        /// <summary>
        /// The buttons' DialogResult closes the modal form; this handler only marks the close, so
        /// OnClosed writes the reply.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            m_closedByButton = true;
        }

        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Hides or shows the whole button row.
        /// </summary>
        public bool ShowButtons
        {
            get { return buttonTable.Visible; }
            set { buttonTable.Visible = value; }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Overall table rows: progress host in row 0, message in row 1, buttons in row 2. Buttons
        /// fill columns 1 to 8 in a fixed order and Help takes column 9. Escape maps to the Cancel
        /// button, and the close box starts off.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultInfoForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.HelpPushButton = new System.Windows.Forms.Button();
            this.overallTable = new System.Windows.Forms.TableLayoutPanel();
            this.buttonTable = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonAbort = new System.Windows.Forms.Button();
            this.buttonRetry = new System.Windows.Forms.Button();
            this.buttonContinue = new System.Windows.Forms.Button();
            this.buttonIgnore = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.messageTable = new System.Windows.Forms.TableLayoutPanel();
            this.ResultRichTextBox = new BRIROTO.GUI.Utilities.ExRichTextBox();
            this.elementHost1 = CreateElementHost();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.overallTable.SuspendLayout();
            this.buttonTable.SuspendLayout();
            this.messageTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // HelpPushButton
            // 
            resources.ApplyResources(this.HelpPushButton, "HelpPushButton");
            this.HelpPushButton.Name = "HelpPushButton";
            this.HelpPushButton.UseVisualStyleBackColor = true;
            this.HelpPushButton.Click += new System.EventHandler(this.HelpPushButton_Click);
            // 
            // overallTable
            // 
            resources.ApplyResources(this.overallTable, "overallTable");
            this.overallTable.Controls.Add(this.buttonTable, 0, 2);
            this.overallTable.Controls.Add(this.messageTable, 0, 1);
            this.overallTable.Controls.Add(this.elementHost1, 0, 0);
            this.overallTable.Name = "overallTable";
            // 
            // buttonTable
            // 
            resources.ApplyResources(this.buttonTable, "buttonTable");
            this.buttonTable.Controls.Add(this.buttonOk, 1, 0);
            this.buttonTable.Controls.Add(this.HelpPushButton, 9, 0);
            this.buttonTable.Controls.Add(this.buttonYes, 2, 0);
            this.buttonTable.Controls.Add(this.buttonNo, 3, 0);
            this.buttonTable.Controls.Add(this.buttonAbort, 4, 0);
            this.buttonTable.Controls.Add(this.buttonRetry, 5, 0);
            this.buttonTable.Controls.Add(this.buttonContinue, 6, 0);
            this.buttonTable.Controls.Add(this.buttonIgnore, 7, 0);
            this.buttonTable.Controls.Add(this.buttonCancel, 8, 0);
            this.buttonTable.Name = "buttonTable";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonYes
            // 
            resources.ApplyResources(this.buttonYes, "buttonYes");
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonNo
            // 
            resources.ApplyResources(this.buttonNo, "buttonNo");
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.UseVisualStyleBackColor = true;
            this.buttonNo.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonAbort
            // 
            resources.ApplyResources(this.buttonAbort, "buttonAbort");
            this.buttonAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonRetry
            // 
            resources.ApplyResources(this.buttonRetry, "buttonRetry");
            this.buttonRetry.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonContinue
            // 
            resources.ApplyResources(this.buttonContinue, "buttonContinue");
            this.buttonContinue.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.buttonContinue.Name = "buttonContinue";
            this.buttonContinue.UseVisualStyleBackColor = true;
            this.buttonContinue.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonIgnore
            // 
            resources.ApplyResources(this.buttonIgnore, "buttonIgnore");
            this.buttonIgnore.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.buttonIgnore.Name = "buttonIgnore";
            this.buttonIgnore.UseVisualStyleBackColor = true;
            this.buttonIgnore.Click += new System.EventHandler(this.button_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.button_Click);
            // 
            // messageTable
            // 
            resources.ApplyResources(this.messageTable, "messageTable");
            this.messageTable.Controls.Add(this.pictureBox1, 0, 0);
            this.messageTable.Controls.Add(this.ResultRichTextBox, 1, 0);
            this.messageTable.Name = "messageTable";
            // 
            // ResultRichTextBox
            // 
            this.ResultRichTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.ResultRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ResultRichTextBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.ResultRichTextBox.DetectUrls = true;
            resources.ApplyResources(this.ResultRichTextBox, "ResultRichTextBox");
            this.ResultRichTextBox.Name = "ResultRichTextBox";
            this.ResultRichTextBox.PrintingPageReducedTopMargin = 0;
            this.ResultRichTextBox.ReadOnly = true;
            this.ResultRichTextBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.ResultRichTextBox_ContentsResized);
            this.ResultRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.ResultRichTextBox_LinkClicked);
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            // 
            // ResultInfoForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.overallTable);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ResultInfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.overallTable.ResumeLayout(false);
            this.overallTable.PerformLayout();
            this.buttonTable.ResumeLayout(false);
            this.buttonTable.PerformLayout();
            this.messageTable.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private PictureBox pictureBox1;
        private ExRichTextBox ResultRichTextBox;
        private Button HelpPushButton;
        private TableLayoutPanel overallTable;
        private Button buttonOk;
        private Button buttonYes;
        private Button buttonNo;
        private Button buttonAbort;
        private Button buttonRetry;
        private Button buttonContinue;
        private Button buttonIgnore;
        private Button buttonCancel;
        private TableLayoutPanel messageTable;
        private TableLayoutPanel buttonTable;
        /// <summary>
        /// Typed as Control because CreateElementHost may return a Panel instead of an ElementHost.
        /// </summary>
        private Control elementHost1;

        /// <summary>
        /// The host of the WPF progress item. Where WPF interop is missing (Mono) an empty panel
        /// takes its place, so the form still opens.
        /// </summary>
        private static Control CreateElementHost()
        {
            try
            {
                // If ElementHost cannot be loaded, the exception is caught here and an empty Panel
                // is used instead.
                return NewElementHost();
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
                return new Panel();
            }
        }

        /// <summary>
        /// No inlining keeps the ElementHost reference in its own method, so a missing interop
        /// assembly fails when this method is compiled, inside CreateElementHost's try, rather than
        /// when CreateElementHost itself is compiled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Control NewElementHost()
        {
            return new System.Windows.Forms.Integration.ElementHost();
        }

        /// <summary>
        /// The cast needs elementHost1 to be a real ElementHost, not the Panel fallback.
        /// </summary>
        private void SetHostChild(ProgressItem item)
        {
            ((System.Windows.Forms.Integration.ElementHost)elementHost1).Child = item;
        }
    }
}
