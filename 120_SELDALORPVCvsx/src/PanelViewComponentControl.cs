/*
 * Hosts web-browser tabs inside a WinForms user control: a dashboard tab is created at
 * construction, and every new-window request from a page opens another browser in an editor tab
 * instead of a separate window. Every browser exposes this control to page script and shares the
 * same title, completion and new-window handlers, which act on the selected tab and choose
 * captions from its name. Flags set by OpenReportWin and OpenHelpWin change how the next title
 * change or new-window request is handled. Text dropped on the control is parsed as XML tag data,
 * turned into tab-separated rows, put on the clipboard and pasted by clicking the page's paste
 * image. Host code shuts down and queries the dashboard page through script calls on the first
 * tab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Resources;
using System.Xml;
using System.Threading;

using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Core.Frameworks;

using SELDALOR.PVC.vsx.Nodes;
using Microsoft.VisualStudio.Shell.Interop;
namespace SELDALOR.PVC.vsx
{
    /// <summary>
    /// ComVisible is required because each browser's ObjectForScripting is set to this control, and
    /// WebBrowser rejects objects that are not COM-visible.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public class PanelViewComponentControl : UserControl
    {
        #region Public Events/Attributes and Properties
        // Public Properties
        public PvcNode PanelViewNode
        {
            get { return m_pvcNode; }
            // Only a non-null value triggers UpdateForPvcNodeChange; assigning null just clears
            // the field.
            set
            {
                {
                    m_pvcNode = value;
                    if (m_pvcNode != null)
                    {
                        UpdateForPvcNodeChange();
                    }
                }
            }
        }

        /// <summary>
        /// Set true by the constructor, and false by ClosePanelViewDashboard and by ShutdownPVC
        /// when a document is present.
        /// </summary>
        public bool PVcLoaded
        {
            get
            {
                return m_PVcLoaded;
            }
            set
            {
                m_PVcLoaded = value;
            }
        }
        #endregion
        private System.ComponentModel.IContainer components;
        public TabControl tabBrowser;
        private PvcNode m_pvcNode;

        /// <summary>
        /// One-shot flag set by OpenReportWin; the next title change renames the selected tab to
        /// PVc_Report, prefixes its caption with "Report - " and clears the flag.
        /// </summary>
        private bool m_ReportWin = false;
        /// <summary>
        /// One-shot flag set by OpenHelpWin; the next NewWindow2 clears it and returns without
        /// setting PPDisp, so no tab is created and the event's default handling applies.
        /// </summary>
        private bool m_HelpWin = false;
        /// <summary>
        /// Placeholder caption for a new tab; the title handler compares against it to tell whether
        /// a tab has been named yet.
        /// </summary>
        private const string m_sDefaultTabText = "Loading...";
        /// <summary>
        /// Milliseconds the UI thread sleeps in NewWindow2 before handing the new browser to the
        /// event.
        /// </summary>
        private const int LOAD_SLEEPTIME = 500;
        /// <summary>
        /// Milliseconds the UI thread sleeps after asking the dashboard page to shut down.
        /// </summary>
        private const int UNLOAD_SLEEPTIME = 1000;
        private bool m_PVcLoaded;

        #region User Control
        #region Creation
        /// <summary>
        /// The dashboard tab built here is index 0, and ShowStartupWin, ClosePanelViewTabs,
        /// ShutdownPVC and PVCAppModified all index TabPages[0] on that basis.
        /// </summary>
        public PanelViewComponentControl()
        {
            InitializeComponent();

            // Create First Tab
            TabPage newTabPage = new TabPage();
            newTabPage.Name = "PVc_Dashboard";
            newTabPage.Text = m_sDefaultTabText;
            ExtendedWebBrowser newWebBrowser = new ExtendedWebBrowser();
            newWebBrowser.Parent = newTabPage;
            newWebBrowser.Dock = DockStyle.Fill;
            newWebBrowser.Tag = newTabPage;
            // Passing false with SET_FEATURE_ON_PROCESS turns off Local Machine Lockdown for the
            // whole process, so pages loaded from the local machine can run script in every
            // browser it creates, not only this one.
            ExtendedWebBrowser.CoInternetSetFeatureEnabled(
                ExtendedWebBrowser.INTERNETFEATURELIST.FEATURE_LOCALMACHINE_LOCKDOWN,
                (int)ExtendedWebBrowser.CoInternetSetFeatureEnabledEnum.SET_FEATURE_ON_PROCESS,
                false);

            InitializeBrowserEvents(newWebBrowser);

            // Add Initialized Tab
            tabBrowser.TabPages.Add(newTabPage);
            m_PVcLoaded = true;
        }

        /// <summary>
        /// Tabs are torn down from the last to the first, each browser before its page, whether or
        /// not disposing is true; the cast assumes a tab's first child is its browser, which holds
        /// for every tab this class creates.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            while (tabBrowser.TabCount > 0)
            {
                TabPage TabPageX = tabBrowser.TabPages[tabBrowser.TabCount - 1];
                if (TabPageX.Controls.Count > 0)
                {
                    ((ExtendedWebBrowser)(TabPageX.Controls[0])).Dispose();
                }
                tabBrowser.TabPages.Remove(TabPageX);
                TabPageX.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Forces a full garbage collection once the browsers and pages have been released.
            GC.Collect();
        }

        /// <summary>
        /// Layout is in code: the tab control fills the control, the minimum size is 575 by 400,
        /// and right-clicks on tabs and drag-and-drop are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabBrowser = new TabControl();
            this.SuspendLayout();
            // 
            // tabBrowser
            // 
            this.tabBrowser.Dock = DockStyle.Fill;
            this.tabBrowser.Location = new Point(0, 0);
            this.tabBrowser.Name = "tabBrowser";
            this.tabBrowser.SelectedIndex = 0;
            this.tabBrowser.Size = new Size(573, 398);
            this.tabBrowser.TabIndex = 6;
            this.tabBrowser.MouseUp += new MouseEventHandler(this.tabBrowser_MouseUp);
            // 
            // PanelViewComponentControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tabBrowser);
            this.MinimumSize = new Size(575, 400);
            this.Name = "PanelViewComponentControl";
            this.Size = new Size(573, 398);
            this.DragOver += new DragEventHandler(this.Drag_Over);
            this.DragDrop += new DragEventHandler(this.Drag_Drop);
            this.DragEnter += new DragEventHandler(this.Drag_Enter);
            this.ResumeLayout(false);
        }
        #endregion

        #region Helper Code
        /// <summary>
        /// Empty; the PanelViewNode setter calls it only for non-null nodes.
        /// </summary>
        private void UpdateForPvcNodeChange()
        {
        }
        #endregion

        #region Extend Browser Events
        /// <summary>
        /// Setting ObjectForScripting to this control gives page script access to its public
        /// members; because all browsers share these handlers, the handlers work on the selected
        /// tab rather than on the sender.
        /// </summary>
        private void InitializeBrowserEvents(ExtendedWebBrowser SourceBrowser)
        {
            SourceBrowser.ObjectForScripting = this;
            SourceBrowser.NewWindow2 += new System.EventHandler<NewWindow2EventArgs>(SourceBrowser_NewWindow2);
            SourceBrowser.DocumentTitleChanged += new EventHandler(SourceBrowser_DocumentTitleChanged);
            SourceBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(SourceBrowser_DocumentCompleted);
        }

        /// <summary>
        /// Both extension hooks are empty: the dashboard hook is called after a document completes
        /// on the dashboard tab, and the editor hook is called after a title change on an editor
        /// tab and when the mouse leaves the framework tags.
        /// </summary>
        private void ExtendDashboardFunctionality(ExtendedWebBrowser webBrowser)
        {
        }

        private void ExtendEditorFunctionality(ExtendedWebBrowser webBrowser)
        {
        }
        #endregion

        #region Browser Events
        /// <summary>
        /// The title comes from the selected tab's browser, not from sender. The caption is
        /// replaced while it still shows the placeholder or when the new title is non-blank, so a
        /// blank title keeps an existing caption. Example: a placeholder tab titled "Tags" becomes
        /// "Tags"; with the report flag set, it becomes "Report - Tags" and is renamed PVc_Report.
        /// </summary>
        private void SourceBrowser_DocumentTitleChanged(object sender, EventArgs e)
        {
            string strTitle = ((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]).Document.Title;
            if (tabBrowser.SelectedTab.Text == m_sDefaultTabText || strTitle.Trim() != "")
            {
                if (tabBrowser.SelectedTab.Name == "PVc_Report")
                {
                    tabBrowser.SelectedTab.Text = "Report - " + strTitle;
                }
                else
                {
                    tabBrowser.SelectedTab.Text = strTitle;
                }
            }

            if (m_ReportWin)
            {
                tabBrowser.SelectedTab.Name = "PVc_Report";
                tabBrowser.SelectedTab.Text = "Report - " + strTitle;
                m_ReportWin = false;
            }

            // Access and null-reference errors from the editor hook are swallowed so a title
            // change never fails because of it.
            if (tabBrowser.SelectedTab.Name == "PVc_Editor")
            {
                try
                {
                    ExtendEditorFunctionality((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]);
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (NullReferenceException)
                {
                }
            }

        }
        /// <summary>
        /// Only the dashboard tab runs the dashboard hook; the same two exception types are
        /// ignored.
        /// </summary>
        private void SourceBrowser_DocumentCompleted(object sender, EventArgs e)
        {
            if (tabBrowser.SelectedTab.Name == "PVc_Dashboard")
            {
                try
                {
                    ExtendDashboardFunctionality((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]);
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        /// <summary>
        /// Assigning the new browser's Application to e.PPDisp makes the requested page open inside
        /// the new browser rather than in a separate window. The new tab is named PVc_Editor, so
        /// repeated requests create several editor tabs, and the new tab becomes the selected one.
        /// </summary>
        private void SourceBrowser_NewWindow2(object sender, NewWindow2EventArgs e)
        {
            if (m_HelpWin)
            {
                m_HelpWin = false;
                return;
            }

            // Create New TabPage
            TabPage newTabPage = new TabPage();
            newTabPage.Name = "PVc_Editor";
            newTabPage.Text = m_sDefaultTabText;

            ExtendedWebBrowser newWebBrowser = new ExtendedWebBrowser();
            newWebBrowser.Parent = newTabPage;
            newWebBrowser.Dock = DockStyle.Fill;
            newWebBrowser.Tag = newTabPage;

            Thread.Sleep(LOAD_SLEEPTIME);

            e.PPDisp = newWebBrowser.Application;

            InitializeBrowserEvents(newWebBrowser);

            // Add initialized Tab
            tabBrowser.TabPages.Add(newTabPage);
            tabBrowser.SelectedTab = newTabPage;
        }
        #endregion
        #endregion

        #region Public Methods

        #region Dashboard
        /// <summary>
        /// Returns to the dashboard, which is expected at index 0.
        /// </summary>
        private void PanelViewComponentControl_HomeControl_MouseUp(object sender, HtmlElementEventArgs e)
        {
            tabBrowser.SelectedTab = tabBrowser.TabPages[0];
        }

        private void PanelViewComponentControl_Quit_MouseUp(object sender, HtmlElementEventArgs e)
        {
            ClosePanelViewDashboard();
        }

        #endregion

        #region Editor
        private void PanelViewComponentControl_CloseProjectControl_MouseUp(object sender, HtmlElementEventArgs e)
        {
            CloseCurrentTab();
        }

        /// <summary>
        /// Runs the editor hook again on the selected tab; unlike the title handler, no exceptions
        /// are caught here.
        /// </summary>
        private void PanelViewComponentControl_FrameWorkTags_MouseLeave(object sender, HtmlElementEventArgs e)
        {
            ExtendEditorFunctionality((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]);
        }

        /// <summary>
        /// The dashboard tab is never closed here. Any other selected tab has its browser disposed,
        /// is removed and then disposed itself; a selection must exist, since SelectedTab is read
        /// without a null check.
        /// </summary>
        public void CloseCurrentTab()
        {
            if (tabBrowser.SelectedTab.Name != "PVc_Dashboard")
            {
                if (tabBrowser.SelectedTab.Controls.Count > 0)
                {
                    ((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]).Dispose();
                }
                TabPage current = tabBrowser.SelectedTab;
                tabBrowser.TabPages.Remove(current);
                current.Dispose();
            }
        }

        private void PanelViewComponentControl_PasteControl_MouseUp(object sender, HtmlElementEventArgs e)
        {
            TranslateTags();
        }
        #endregion

        #region ContextMenu
        /// <summary>
        /// A close menu is built for the tab under the pointer, but it is shown only when the
        /// selected tab, which may differ from the clicked one, is neither the dashboard nor an
        /// editor, so only report, help and other named tabs offer it. ArgumentException from Show
        /// is ignored.
        /// </summary>
        private void tabBrowser_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                for (int i = 0; i < tabBrowser.TabCount; ++i)
                {
                    if (tabBrowser.GetTabRect(i).Contains(e.Location))
                    {
                        ContextMenu RightClickMenu = new ContextMenu();
                        MenuItem RightClickItem = new MenuItem();
                        RightClickMenu.MenuItems.AddRange(new MenuItem[] {RightClickItem});

                        RightClickItem.Index = 0;
                        RightClickItem.Text = Globalization.ShellAndIFRes.PvcControlTabBrowserCloseItemCaption;
                        RightClickItem.Click += new System.EventHandler(closeItem_Click);
                        try
                        {
                            if (tabBrowser.SelectedTab.Name != "PVc_Dashboard" && tabBrowser.SelectedTab.Name != "PVc_Editor")
                            {
                                RightClickMenu.Show(tabBrowser.TabPages[i], e.Location);
                            }
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the selected tab, not necessarily the one that was right-clicked.
        /// </summary>
        private void closeItem_Click(object sender, System.EventArgs e)
        {
            CloseCurrentTab();
        }
        #endregion

        /// <summary>
        /// Selecting index 0 first keeps the selection off the pages being removed; pages are then
        /// removed from the end until one remains, relying on the dashboard being at index 0.
        /// </summary>
        public void ClosePanelViewTabs()
        {
            tabBrowser.SelectedTab = tabBrowser.TabPages[0];
            while (tabBrowser.TabCount > 1)
            {
                TabPage TabPageX = tabBrowser.TabPages[tabBrowser.TabCount - 1];
                if (TabPageX.Name != "PVc_Dashboard")
                {
                    if (TabPageX.Controls.Count > 0)
                    {
                        ((ExtendedWebBrowser)(TabPageX.Controls[0])).Dispose();
                    }
                    tabBrowser.TabPages.Remove(TabPageX);
                    TabPageX.Dispose();
                }
            }
        }

        /// <summary>
        /// After the other tabs are closed, the dashboard is removed when it is selected, leaving
        /// no tabs. TabPages[0] then throws ArgumentOutOfRangeException in ShowStartupWin and
        /// ClosePanelViewTabs, while ShutdownPVC and PVCAppModified return early on the TabCount
        /// check.
        /// </summary>
        public void ClosePanelViewDashboard()
        {
            m_PVcLoaded = false;

            ClosePanelViewTabs();
            if (tabBrowser.SelectedTab.Name == "PVc_Dashboard")
            {
                TabPage current = tabBrowser.SelectedTab;
                if (current.Controls.Count > 0)
                {
                    ((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]).Dispose();
                }
                tabBrowser.TabPages.Remove(current);
                current.Dispose();
            }
        }

        /// <summary>
        /// Removes only the first tab named PVc_Help and returns at once, since removal shifts the
        /// indexes of later tabs.
        /// </summary>
        public void ClosePanelViewHelp()
        {
            for (int i = 0; i < tabBrowser.TabCount; ++i)
            {
                if (tabBrowser.TabPages[i].Name == "PVc_Help")
                {
                    if (tabBrowser.TabPages[i].Controls.Count > 0)
                    {
                        ((ExtendedWebBrowser)(tabBrowser.TabPages[i].Controls[0])).Dispose();
                    }
                    TabPage TabPageX = tabBrowser.TabPages[i];
                    tabBrowser.TabPages.Remove(TabPageX);
                    TabPageX.Dispose();
                    return;
                }
            }
        }

        /// <summary>
        /// Arms the report flag; the next title change in the selected tab names it as a report.
        /// </summary>
        public void OpenReportWin()
        {
            m_ReportWin = true;
        }

        /// <summary>
        /// Arms the help flag; the next new-window request is passed to the browser's default
        /// handling instead of opening a tab.
        /// </summary>
        public void OpenHelpWin()
        {
            m_HelpWin = true;
        }

        public void ShowStartupWin()
        {
            tabBrowser.SelectedTab = tabBrowser.TabPages[0];
        }
        /// <summary>
        /// Selects the first editor tab, if any; with none, the selection is unchanged.
        /// </summary>
        public void ShowEditorWin()
        {
            for (int i = 0; i < tabBrowser.TabCount; ++i)
            {
                if (tabBrowser.TabPages[i].Name == "PVc_Editor")
                {
                    tabBrowser.SelectedTab = tabBrowser.TabPages[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Only when a first tab exists and its document is loaded, calls the page's RTEShutdown
        /// function with false, clears the loaded flag, and then blocks the UI thread for 1000 ms.
        /// </summary>
        public void ShutdownPVC()
        {
            if(tabBrowser.TabCount > 0 && ((ExtendedWebBrowser)(tabBrowser.TabPages[0].Controls[0])).Document != null)
            {
                m_PVcLoaded = false;

                ((ExtendedWebBrowser)(tabBrowser.TabPages[0].Controls[0])).Document.InvokeScript("RTEShutdown", new object[] { false });
                Thread.Sleep(UNLOAD_SLEEPTIME);
            }
        }

        /// <summary>
        /// Asks the dashboard page's AppModified script function; a null result gives false, and a
        /// non-null result is cast to bool, so a non-boolean return throws InvalidCastException.
        /// </summary>
        public bool PVCAppModified()
        {
            if(tabBrowser.TabCount > 0)
            {
                Object modified = ((ExtendedWebBrowser)(tabBrowser.TabPages[0].Controls[0])).Document.InvokeScript("AppModified");
                if(modified != null)
                {
                    return (bool)modified;
                }
            }
            return false;
        }
        #endregion

        #region Drag and Drop

        /// <summary>
        /// Empty; the paste-control handler calls it.
        /// </summary>
        private void TranslateTags()
        {
        }
        /// <summary>
        /// Flow: Unicode text is read, empty text is ignored, and text that is not XML shows a
        /// message and stops. Otherwise the translated rows go to the clipboard and the page's
        /// paste images are clicked.
        /// </summary>
        private void Drag_Drop(object sender, DragEventArgs e)
        {

            if (e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                // Get the data
                e.Data.GetData(DataFormats.UnicodeText);
                String strSourceData = (String)e.Data.GetData(DataFormats.UnicodeText);

                // No valid Drag data..simply return
                if (strSourceData.Length < 1) return;
                String clipBoardData;
                try
                {
                    clipBoardData = TranslateDropData(strSourceData);
                }
                catch (XmlException)
                {
                    MessageBox.Show(Globalization.ShellAndIFRes.PvcControlNoDropDataMessage);
                    return;
                }

                // Set the data into the clipboard   
                Clipboard.SetDataObject(clipBoardData);

                // Invoke the paste Event
                InvokePaste();
            }
        }

        /// <summary>
        /// Name, DataType and Comment elements are paired by position across the whole document, so
        /// the i-th Name uses the i-th DataType and Comment. XmlResolver is null, so loading
        /// fetches no external DTDs or entities. A message is shown and an empty string returned
        /// when there are no Name elements or no supported types.
        /// </summary>
        private string TranslateDropData(string strSourceData)
        {
            string strDestinationData = "";

            // Create XMLDocument Object.  Use xml methods to parse source data params.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // Throws XmlException on text that is not XML; the caller catches it.
            xmlDoc.LoadXml(strSourceData);


            // Create Nodelist with all tag names and data types.
            XmlNodeList rgvarTagName = xmlDoc.GetElementsByTagName("Name");
            XmlNodeList rgvarTagDataType = xmlDoc.GetElementsByTagName("DataType");
            XmlNodeList rgvarTagComment = xmlDoc.GetElementsByTagName("Comment");
            XmlNodeList rgvarTagAttribute = xmlDoc.GetElementsByTagName("Attribute");

            // Verify we got XML nodes from the drag and drop operation
            if (rgvarTagName.Count < 1)
            {
                MessageBox.Show(Globalization.ShellAndIFRes.PvcControlNoDropDataMessage);
                return strDestinationData;
            }

            // Create all our data variables to parse into PV+ targeted data.
            const string recipe_col_num = "500";
            string bool_recipe_col_Value = "false";
            string strDataLine;
            string strDataType = "";
            string strAddress = "";
            string strSource = "Optimus";
            string strDescription = "";
            string strMinimum = "";
            string strMaximum = "";
            const string strAccess = "Read/Write";
            const string strRecipeDataSourceName = "";
            const string strRecipeHMIStructOptimusPath = "";
            const string strRecipeHMIServerName = "";
            string strRecipeAccessLevel = "";
            string strRecipeNameAndCommentData;


            // Parse the data into applicable PV+ DataTags fields.
            // Start with the Name.
            String strName;
            strRecipeAccessLevel = "";
            // The four trailing recipe fields are empty constants, so this suffix is four tabs and
            // is the same for every row.
            strRecipeNameAndCommentData = String.Format
            ("\t{0}\t{1}\t{2}\t{3}", strRecipeHMIStructOptimusPath, strRecipeHMIServerName, strRecipeDataSourceName, strRecipeAccessLevel);
            for (int i = 0; i < rgvarTagName.Count ; ++i)
            {
                strName = rgvarTagName[i].InnerText;
                // Example row for Name "Motor1", DataType "INT", Comment "Run": Motor1, 16 bit
                // Integer, Addr_Motor1, Optimus, Run, -32768, 32767, Read/Write, 500, false, then
                // the four empty fields, which gives fourteen tab-separated columns ending in a
                // newline.
                strAddress = String.Format("Addr_{0}", strName);

                // There is a possibility that somehow we won't pick up the data type correctly
                strDataType = "Unsupported";
                bool_recipe_col_Value = "false";
                // Each tag needs a DataType at the same index; the XmlNodeList indexer returns
                // null past the end, so a missing one throws NullReferenceException.
                if (rgvarTagDataType[i].InnerText == "BOOL")
                {
                    strDataType = "Boolean";
                    // BOOL is the only type that writes "0" in the last recipe column; every other
                    // supported type writes "false".
                    bool_recipe_col_Value = "0";
                    strMinimum = "";
                    strMaximum = "";
                }
                else if (rgvarTagDataType[i].InnerText == "SINT")
                {
                    strDataType = "8 bit Integer";
                    strMinimum = "-128";
                    strMaximum = "127";
                }
                else if (rgvarTagDataType[i].InnerText == "INT")
                {
                    strDataType = "16 bit Integer";
                    strMinimum = "-32768";
                    strMaximum = "32767";
                } 
                else if (rgvarTagDataType[i].InnerText == "DINT")
                {
                    strDataType = "32 bit Integer";
                    strMinimum = "-2147483648";
                    strMaximum = "2147483647";
                }
                else if (rgvarTagDataType[i].InnerText == "USINT")
                {
                    strDataType = "Unsigned 8 bit Integer";
                    strMinimum = "0";
                    strMaximum = "255";
                }
                else if (rgvarTagDataType[i].InnerText == "UINT")
                {
                    strDataType = "Unsigned 16 bit Integer";
                    strMinimum = "0";
                    strMaximum = "65535";
                }
                else if (rgvarTagDataType[i].InnerText == "UDINT")
                {
                    strDataType = "Unsigned 32 bit Integer";
                    strMinimum = "0";
                    strMaximum = "4294967295";
                }
                else if (rgvarTagDataType[i].InnerText == "REAL")
                {
                    strDataType = "Real";
                    strMinimum = "-9999999";
                    strMaximum = "9999999";
                }
                else if (rgvarTagDataType[i].InnerText == "STRING")
                {
                    strDataType = "String";
                    strMinimum = "";
                    strMaximum = "";
                }
                if (strDataType != "Unsupported")
                {
                    // Each supported tag also needs a Comment element at its index, for the same
                    // null-indexer reason.
                    strDescription = rgvarTagComment[i].InnerText;
                    // Setup new data line.
                    strDataLine = String.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}",
                                                                    strName,
                                                                    strDataType,
                                                                    strAddress,
                                                                    strSource,
                                                                    strDescription,
                                                                    strMinimum,
                                                                    strMaximum,
                                                                    strAccess,
                                                                    recipe_col_num,
                                                                    bool_recipe_col_Value);

                    strDestinationData = strDestinationData + strDataLine + strRecipeNameAndCommentData + Environment.NewLine;
                }
            }
            // Reached when every tag's type was unsupported: the message is shown here and the
            // empty string goes back to Drag_Drop.
            if (strDestinationData.Length < 1)
            {
                MessageBox.Show(Globalization.ShellAndIFRes.PvcControlInCompatibleDataMessage);
                return strDestinationData;
            }
            return strDestinationData;
        }

        /// <summary>
        /// Clicks every img element in the selected tab whose outer HTML contains "paste_", so a
        /// page with two such images gets two clicks; the result is always true.
        /// </summary>
        private Boolean InvokePaste()
        {
            foreach (HtmlElement elem in ((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]).Document.GetElementsByTagName("img"))
            {
                if (elem.OuterHtml.Contains("paste_"))
                {
                    elem.InvokeMember("click");                    
                }
            }

            return true;
        }
        /// <summary>
        /// Uses the same image search as InvokePaste but stops at the first match.
        /// </summary>
        private Boolean IsPasteSupported()
        {
            foreach (HtmlElement elem in ((ExtendedWebBrowser)tabBrowser.SelectedTab.Controls[0]).Document.GetElementsByTagName("img"))
            {
                if (elem.OuterHtml.Contains("paste_"))
                {
                    return (true);
                }
            }
            return false;
        }
        
        private void Drag_Enter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Without Unicode text, the drop is refused; with text and a paste image, the effect
        /// becomes Copy; with text but no paste image, the effect is left as the event supplied it.
        /// </summary>
        private void Drag_Over(object sender, DragEventArgs e)
        {
            // Setup Variables
            if (!e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Check for supported paste events
            if (IsPasteSupported()) e.Effect = DragDropEffects.Copy;
        }
    }
    #endregion
}
