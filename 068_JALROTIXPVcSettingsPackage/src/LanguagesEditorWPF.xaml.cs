/*
 * Shows a language text table in a Windows Forms DataGridView hosted inside a WPF control, with a
 * combo box for choosing the startup language. The constructor subscribes to shell selection
 * events and calls InitializeEditor, which creates a new LanguagesVM, builds four fixed columns,
 * binds the grid to the VM's TextList and hooks the VM and project-organizer events. VM property
 * changes rename the two language column headers, and application close or save discards any
 * uncommitted cell edit. Cut, Copy and Paste act either on the text box of the cell being edited
 * or on whole selected cells, using a quoted tab/CRLF clipboard format. Cell-level cut and paste
 * are limited to the fourth column, Text2. When a frame whose document view is a
 * SettingsToolWindow becomes current, the text list is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcSettingsPackage.Languages.VM;
using JALROTIX.PVcPrjOrgPackage.Interfaces;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Interaction logic for LanguagesEditorWPF.xaml
    /// </summary>
    public partial class LanguagesEditorWPF : UserControl, IVsSelectionEvents
    {
        /// <summary>
        /// View model behind the grid, the headers and the combo box. Each InitializeEditor call
        /// replaces it with a new instance.
        /// </summary>
        Languages.VM.LanguagesVM m_LanguagesVM;
        public LanguagesEditorWPF()
        {
            this.InitializeComponent();
            // Registers for shell selection events so that OnElementValueChanged runs when the
            // active window or document frame changes. If the service is not available, this step
            // is skipped and the editor is still built.
            IVsMonitorSelection monitorSelection = Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            if (monitorSelection != null)
            {
                uint pdwCookie;
                monitorSelection.AdviseSelectionEvents(this, out pdwCookie);
            }
            InitializeEditor();
        }

        #region Public Methods
        /// <summary>
        /// Can be called again. It unhooks the previous VM, clears the grid's binding and columns,
        /// and rebuilds everything around a new LanguagesVM.
        /// </summary>
        public void InitializeEditor()
        {
            if (m_LanguagesVM != null)
            {
                // Detaches from the old VM before it is replaced, so that instance no longer
                // renames this grid's column headers.
                m_LanguagesVM.PropertyChanged -= new PropertyChangedEventHandler(m_LanguagesVM_PropertyChanged);
            }
            //Clear data gridview before make any modification
            m_LangGridView.DataSource = null;
            // Columns are defined by hand below (AutoGenerateColumns is false), and users cannot
            // add or delete rows.
            m_LangGridView.Columns.Clear();
            m_LangGridView.AllowUserToAddRows = false;
            m_LangGridView.AllowUserToDeleteRows = false;
            m_LangGridView.AutoGenerateColumns = false;
            m_LangGridView.AllowUserToResizeRows = false;
            m_LangGridView.AllowUserToResizeColumns = true;
            // The handler stays detached while the combo box is refilled, so selecting the current
            // startup language during the refill does not write it back into the new VM.
            m_StartupLangCboBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(m_StartupLangCboBox_SelectedIndexChanged);

            m_LanguagesVM = new LanguagesVM();
            RefreshStartupLangCboBox();
            m_StartupLangCboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(m_StartupLangCboBox_SelectedIndexChanged);


            // The order in which columns are added fixes their indices: 0 Id, 1 TextLocType, 2
            // Text1, 3 Text2. HostGrid_SizeChanged and IsLangGridViewSelectedCellsAllInText2Column
            // depend on these indices.
            System.Windows.Forms.DataGridViewTextBoxColumn textIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            textIdColumn.Name = "Id";
            textIdColumn.HeaderText = PVcSettingsPkgStrRes.TextID;
            textIdColumn.ReadOnly = true;
            textIdColumn.DataPropertyName = "Id";
            textIdColumn.CellTemplate.Style.BackColor = System.Drawing.Color.LightGray;
            textIdColumn.CellTemplate.Style.ForeColor = System.Drawing.Color.DarkGray;

            m_LangGridView.Columns.Add(textIdColumn);

            System.Windows.Forms.DataGridViewTextBoxColumn textTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            textTypeColumn.Name = "TextLocType";
            textTypeColumn.HeaderText = PVcSettingsPkgStrRes.Location;
            textTypeColumn.ReadOnly = true;
            textTypeColumn.DataPropertyName = "TextLocType";
            textTypeColumn.CellTemplate.Style.BackColor = System.Drawing.Color.LightGray;
            textTypeColumn.CellTemplate.Style.ForeColor = System.Drawing.Color.DarkGray;

            m_LangGridView.Columns.Add(textTypeColumn);


            // Text1 is read-only and grey like the first two columns. Its header is the display
            // name of the VM's Text1Lang and is updated later by m_LanguagesVM_PropertyChanged.
            JALROTIX.PVcSettingsPackage.Languages.DataGridView.DataGridViewLanguageTextBoxColumn text1Column = new JALROTIX.PVcSettingsPackage.Languages.DataGridView.DataGridViewLanguageTextBoxColumn();
            text1Column.Name = "Text1";
            text1Column.HeaderText = "";
            text1Column.ReadOnly = true;
            text1Column.DataPropertyName = "Text1";
            text1Column.HeaderText = new Languages.VM.VMLanguage(m_LanguagesVM.Text1Lang).DisplayName;
            text1Column.VM = m_LanguagesVM;
            text1Column.CellTemplate.Style.BackColor = System.Drawing.Color.LightGray;
            text1Column.CellTemplate.Style.ForeColor = System.Drawing.Color.DarkGray;
            text1Column.IsVariableText = false;

            m_LangGridView.Columns.Add(text1Column);

            // The global data service is given only to the Text2 column.
            IPVcGlobalDataService globalDataService = Package.GetGlobalService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;

            // Text2 is the only column left editable, with ReadOnly unset and the default cell
            // style.
            JALROTIX.PVcSettingsPackage.Languages.DataGridView.DataGridViewLanguageTextBoxColumn text2Column = new JALROTIX.PVcSettingsPackage.Languages.DataGridView.DataGridViewLanguageTextBoxColumn();
            text2Column.Name = "Text2";
            text2Column.HeaderText = "";
            text2Column.DataPropertyName = "Text2";
            text2Column.HeaderText = new Languages.VM.VMLanguage(m_LanguagesVM.Text2Lang).DisplayName;
            text2Column.VM = m_LanguagesVM;
            text2Column.GlobalDataService = globalDataService;
            m_LangGridView.Columns.Add(text2Column);

            // Binding happens after the columns exist, so each DataPropertyName maps onto a
            // TextList property.
            m_LangGridView.DataSource = m_LanguagesVM.TextList;
            m_LanguagesVM.PropertyChanged += new PropertyChangedEventHandler(m_LanguagesVM_PropertyChanged);

            // Close and save events from the project organizer both go to CleanupDirtyGridData.
            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (prjOrgService != null)
            {
                EventHandler<EventArgs> closedHandler = new EventHandler<EventArgs>(OnApplicationClosed);
                EventHandler<EventArgs> savedHandler = new EventHandler<EventArgs>(OnApplicationSaved);
                prjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicaionClosed, closedHandler);
                prjOrgService.SubscribePVcProjectOrganizerEvent<EventArgs>(PVcProjectOrganizerEventType.OnApplicationSaved, savedHandler);
            }
        }
        #endregion

        #region App Events
        void OnApplicationClosed(object sender, EventArgs args)
        {
            CleanupDirtyGridData();
        }
        void OnApplicationSaved(object sender, EventArgs args)
        {
            CleanupDirtyGridData();
        }
        /// <summary>
        /// If the current cell holds an uncommitted change, CancelEdit reverts it and EndEdit then
        /// leaves edit mode, so the pending value is dropped rather than committed.
        /// </summary>
        void CleanupDirtyGridData()
        {
            if (m_LangGridView.IsCurrentCellDirty)
            {
                m_LangGridView.CancelEdit();
                m_LangGridView.EndEdit();
            }
        }
        #endregion 
        #region Property Changed Event Handlers
        /// <summary>
        /// Finds the columns by the Names "Text1" and "Text2" given in InitializeEditor and sets
        /// their headers to the new language's DisplayName. Any other property name is ignored.
        /// </summary>
        void m_LanguagesVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "Text1Lang") == 0)
            {
                m_LangGridView.Columns["Text1"].HeaderText = new JALROTIX.PVcSettingsPackage.Languages.VM.VMLanguage(m_LanguagesVM.Text1Lang).DisplayName;
            }
            else if (String.Compare(e.PropertyName, "Text2Lang") == 0)
            {
                m_LangGridView.Columns["Text2"].HeaderText = new JALROTIX.PVcSettingsPackage.Languages.VM.VMLanguage(m_LanguagesVM.Text2Lang).DisplayName;
            }
        }
        #endregion
        #region Start Up Text Language Combo Box
        /// <summary>
        /// Casts the selected item to VMLanguage, since the combo box is filled only with
        /// VMLanguage objects, and stores it as the VM's startup language.
        /// </summary>
        void m_StartupLangCboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_LanguagesVM.StartupAppLang = (VMLanguage)m_StartupLangCboBox.SelectedItem;
        }
        /// <summary>
        /// Lets the VM edit the language list, then rebuilds the combo box so that it shows the
        /// changed list.
        /// </summary>
        void m_ManageLangListButton_Click(object sender, EventArgs e)
        {
            m_LanguagesVM.ManageLanguage();
            RefreshStartupLangCboBox();
        }
        /// <summary>
        /// Refills the combo box from TerminalLanguageList, showing DisplayName, and selects the
        /// entry whose LangId equals StartupAppLang.LangId. If no entry matches, no item is
        /// selected after the Clear.
        /// </summary>
        void RefreshStartupLangCboBox()
        {
            m_StartupLangCboBox.Items.Clear();
            foreach (Languages.VM.VMLanguage lang in m_LanguagesVM.TerminalLanguageList)
            {
                m_StartupLangCboBox.Items.Add(lang); 
            }
            m_StartupLangCboBox.SelectedValuePath = "LangId";
            m_StartupLangCboBox.DisplayMemberPath = "DisplayName";
            foreach (Languages.VM.VMLanguage lang in m_StartupLangCboBox.Items)
            {
                if (lang.LangId == m_LanguagesVM.StartupAppLang.LangId)
                {
                    m_StartupLangCboBox.SelectedItem = lang;
                    break;
                }
            }
        }
        #endregion

        void m_TerminalLangSetupButton_Click(object sender, EventArgs e)
        {
            // Passes terminal language setup to the VM. The grid is not refreshed here.
            m_LanguagesVM.SetupTerminalLanguage();
        }

        /// <summary>
        /// Same steps as the EventArgs overload above, in the RoutedEventArgs form used by WPF
        /// button handlers.
        /// </summary>
        private void m_ManageLangListButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_LanguagesVM.ManageLanguage();
            RefreshStartupLangCboBox();
        }

        private void m_TerminalLangSetupButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_LanguagesVM.SetupTerminalLanguage();
        }

        /// <summary>
        /// Fits the hosted grid to the WPF cell. Example: with an ActualWidth of 605, the host is
        /// 600 wide, columns 0 and 1 get 600/6-6 = 94 and columns 2 and 3 get 1200/6-23 = 177,
        /// using integer division after the int cast.
        /// </summary>
        private void HostGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            windowsFormsHost1.Width = HostGrid.ActualWidth - 5;
            m_LangGridView.Width = (int)HostGrid.ActualWidth - 5;
            m_LangGridView.Columns[0].Width = m_LangGridView.Columns[1].Width = (int)windowsFormsHost1.Width / 6 - 6;
            m_LangGridView.Columns[2].Width = m_LangGridView.Columns[3].Width = (int)windowsFormsHost1.Width * 2 / 6 - 23;
            windowsFormsHost1.Height = (int)HostGrid.ActualHeight - 1;
            m_LangGridView.Height = (int)HostGrid.ActualHeight - 1;
        }

        /// <summary>
        /// While a cell is being edited, cutting needs selected text in its text box. Otherwise
        /// every selected cell must be in the Text2 column, because Cut empties those cells.
        /// </summary>
        public bool CanCut()
        {
            System.Windows.Forms.TextBox dgvTextBox = m_LangGridView.EditingControl as System.Windows.Forms.TextBox;
            if (dgvTextBox != null)
            {
                return dgvTextBox.SelectionLength > 0;
            }
            else
            {
                return IsLangGridViewSelectedCellsAllInText2Column();
            }
        }
        /// <summary>
        /// In cell mode the cells are copied first and then each selected cell is set to an empty
        /// string. Any exception is only written to Trace.
        /// </summary>
        public void Cut()
        {
            try
            {
                if (!CanCut())
                {
                    return;
                }
                System.Windows.Forms.TextBox dgvTextBox = m_LangGridView.EditingControl as System.Windows.Forms.TextBox;
                if (dgvTextBox != null)
                {
                    dgvTextBox.Cut();
                }
                else
                {
                    CopySelectedCellsToClipboard();
                    for (int i = 0; i < m_LangGridView.SelectedCells.Count; i++)
                    {
                        m_LangGridView.SelectedCells[i].Value = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Cut Method: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Unlike CanCut, copying whole cells is allowed from any column, as long as at least one
        /// cell is selected.
        /// </summary>
        public bool CanCopy()
        {
            System.Windows.Forms.TextBox dgvTextBox = m_LangGridView.EditingControl as System.Windows.Forms.TextBox;
            if (dgvTextBox != null)
            {
                return dgvTextBox.SelectionLength > 0;
            }
            else
            {
                return m_LangGridView.SelectedCells.Count > 0 ? true : false;
            }
        }
        public void Copy()
        {
            try
            {
                if (!CanCopy())
                {
                    return;
                }
                System.Windows.Forms.TextBox dgvTextBox = m_LangGridView.EditingControl as System.Windows.Forms.TextBox;
                if (dgvTextBox != null)
                {
                    dgvTextBox.Copy();
                }
                else
                {
                    CopySelectedCellsToClipboard();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Copy Method: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Returns true when editing and the clipboard holds Unicode text. Otherwise it needs every
        /// selected cell to be in Text2 and the text to contain no tab, since tabbed text is
        /// multi-column. Clipboard errors are traced and leave both flags false.
        /// </summary>
        public bool CanPaste()
        {
            bool clipBoardIsNotSingleString = false;
            bool clipBoardHasText = false;
            try
            {
                if (System.Windows.Forms.Clipboard.ContainsData(System.Windows.Forms.DataFormats.UnicodeText))
                {
                    string clipBoardText = System.Windows.Forms.Clipboard.GetData(System.Windows.Forms.DataFormats.UnicodeText) as string;
                    if (clipBoardText != null)
                    {
                        clipBoardHasText = true;
                        clipBoardIsNotSingleString = !clipBoardText.Contains('\t');
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CanPaste Method: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
            // When editing with an empty clipboard, this does not return here but falls through to
            // the cell check below.
            System.Windows.Forms.TextBox dgvTextBox = m_LangGridView.EditingControl as System.Windows.Forms.TextBox;
            if (dgvTextBox != null)
            {
                if (clipBoardHasText)
                {
                    return true;
                }
            }
            if (IsLangGridViewSelectedCellsAllInText2Column())
            {
                return clipBoardIsNotSingleString;
            }
            return false;
        }
        /// <summary>
        /// In cell mode the clipboard text is split into lines, and each line is written to one
        /// selected cell in row order. Example: three lines with two cells selected fill the upper
        /// and lower cell, and the third line is ignored.
        /// </summary>
        public void Paste()
        {
            try
            {
                if (!CanPaste())
                {
                    return;
                }
                System.Windows.Forms.TextBox dgvTextBox = m_LangGridView.EditingControl as System.Windows.Forms.TextBox;
                if (dgvTextBox != null)
                {
                    dgvTextBox.Paste();
                }
                else
                {
                    // A failure while reading the clipboard is swallowed, leaving the empty
                    // string, which splits into an empty list, so nothing is written.
                    string clipBoardText = string.Empty;
                    List<string> textList = null;
                    try
                    {
                        if (System.Windows.Forms.Clipboard.ContainsData(System.Windows.Forms.DataFormats.UnicodeText))
                        {
                            clipBoardText = System.Windows.Forms.Clipboard.GetData(System.Windows.Forms.DataFormats.UnicodeText) as string;
                        }
                    }
                    catch (Exception) { }

                    if (clipBoardText != null)
                    {
                        SplitTextToList(clipBoardText, out textList);
                    }
                    if (textList != null)
                    {
                        int textIndex = 0;
                        // Sorting by row alone is enough here because CanPaste has already
                        // required all the cells to be in the single Text2 column.
                        IOrderedEnumerable<System.Windows.Forms.DataGridViewCell> orderedCells = m_LangGridView.SelectedCells.OfType<System.Windows.Forms.DataGridViewCell>().OrderBy(x => x.RowIndex);
                        for (; textIndex < textList.Count && textIndex < m_LangGridView.SelectedCells.Count; textIndex++)
                        {
                            orderedCells.ElementAt(textIndex).Value = textList[textIndex];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Paste Method: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Writes the selected cells as tab-separated columns and CRLF-separated rows, each value
        /// wrapped in double quotes with inner quotes doubled. Two cells "a" and "b" in one row,
        /// then "c" in the next, give "a"&lt;tab&gt;"b"&lt;CRLF&gt;"c". A clipboard failure is passed on,
        /// so Cut clears no cell.
        /// </summary>
        private void CopySelectedCellsToClipboard()
        {
            // Cells are sorted row by row and then by column, so the text follows the grid layout
            // whatever order the cells were selected in.
            IOrderedEnumerable<System.Windows.Forms.DataGridViewCell> orderedCells = m_LangGridView.SelectedCells.OfType<System.Windows.Forms.DataGridViewCell>().
                OrderBy(x => x.RowIndex).ThenBy(x => x.ColumnIndex);

            // ElementAt(0) needs at least one selected cell. Both callers reach this point only
            // after CanCopy or CanCut has required one.
            int currentRow = orderedCells.ElementAt(0).RowIndex;
            bool first = true;

            StringBuilder builder = new StringBuilder();

            // A change of row writes CRLF instead of a tab. The first flag stops a tab from being
            // written before the very first cell.
            for (int i = 0; i < m_LangGridView.SelectedCells.Count; ++i)
            {
                if (orderedCells.ElementAt(i).RowIndex != currentRow)
                {
                    builder.Append("\r\n");
                    currentRow = orderedCells.ElementAt(i).RowIndex;
                }
                else if (first)
                {
                    first = false;
                }
                else
                {
                    builder.Append("\t");
                }

                // Uses FormattedValue, the text as displayed, rather than the raw cell value.
                string text = orderedCells.ElementAt(i).FormattedValue.ToString();
                builder.Append("\"");
                text = text.Replace("\"", "\"\"");

                //There was a strange condition where there would be a \n as a line break.
                //Need to replace the \n with the /r/n pair recognized by notepad and other apps.
                text = text.Replace("\n", "\r\n");

                builder.Append(text);
                builder.Append("\"");
            }

            System.Windows.Forms.Clipboard.SetText(builder.ToString(), System.Windows.Forms.TextDataFormat.UnicodeText);
        }
        /// <summary>
        /// Reads the format written by CopySelectedCellsToClipboard back into one string per line.
        /// Text containing a tab gives an empty list. Example: "a""b"CRLFc gives the two items a"b
        /// and c.
        /// </summary>
        private void SplitTextToList(string text, out List<string> textList)
        {
            textList = new List<string>();
            if (text == null || text.Length == 0)
            {
                return;
            }
            if (text.Contains('\t'))
            {
                //Can't split text as multiple list
                return;
            }
            StringBuilder strBuilder = new StringBuilder();
            int i = 0;
            int total = text.Length;
            bool insideQuotes = false;
            for (; i < total; i++)
            {
                char charAt = text[i];
                if (insideQuotes)
                {
                    if (charAt == '"')
                    {
                        // A quote as the last character ends the parse, and that closing quote is
                        // dropped.
                        if (i + 1 > total - 1)
                        {
                            break;
                        }
                        char nextChar = text[i + 1];
                        if (nextChar == '"')
                        {
                            //use the two double quotes to escape the double quote
                            strBuilder.Append('"');
                            // Skips the second quote of the doubled pair so it is not read as the
                            // start of a new quoted section.
                            i++;
                        }
                        else
                        {
                            insideQuotes = false;
                        }
                    }
                    else
                    {
                        strBuilder.Append(charAt);
                    }
                }
                else
                {
                    if (charAt == '"')
                    {
                        insideQuotes = true;
                    }
                    else if (charAt != '\r')
                    {
                        if (charAt == '\n')
                        {
                            textList.Add(strBuilder.ToString());
                            strBuilder.Remove(0, strBuilder.Length);
                        }
                        else
                        {
                            strBuilder.Append(charAt);
                        }
                    }
                }
            }
            // Adds the last item only if it has text, so a trailing line break does not add an
            // empty entry.
            if (strBuilder.Length > 0)
            {
                textList.Add(strBuilder.ToString());
            }
        }
        /// <summary>
        /// True only when at least one cell is selected and every selected cell has ColumnIndex 3,
        /// the Text2 column.
        /// </summary>
        private bool IsLangGridViewSelectedCellsAllInText2Column()
        {
            bool isAllInText2Column = m_LangGridView.SelectedCells.Count > 0 ? true : false;
            foreach (System.Windows.Forms.DataGridViewCell cell in m_LangGridView.SelectedCells)
            {
                if (cell.ColumnIndex != 3)
                {
                    isAllInText2Column = false;
                    break;
                }
            }
            return isAllInText2Column;
        }

        /// <summary>
        /// Command UI context changes are not used and only return S_OK.
        /// </summary>
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Reacts only to changes of the window frame or document frame element. It refreshes the
        /// VM's text list when the new frame's DocView is a SettingsToolWindow.
        /// </summary>
        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_WindowFrame ||
                elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                IVsWindowFrame frame = varValueNew as IVsWindowFrame;

                if (frame != null)
                {
                    object pvar;
                    int hr = frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out pvar);
                    // If reading DocView fails, nothing is refreshed and S_OK is still returned.
                    if (!(ErrorHandler.Failed(hr)))
                    {
                        if ((pvar as SettingsToolWindow) != null)
                        {
                            //Now we are in the App Settings Window
                            //Editor may be not initialized when the window is not activated before
                            if (m_LanguagesVM != null)
                            {
                                m_LanguagesVM.RefreshTextList();
                            }
                        }
                    }
                }
            }
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Selection changes within hierarchies are ignored, and the method returns S_OK.
        /// </summary>
        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return VSConstants.S_OK;
        }
    }
}
