/*
 * Shows validation results in a tool window. Each validation message becomes a localized row in a
 * DataTable, which is bound to a DataGridView and narrowed by a location drop-down and by error
 * and warning toggle buttons. The constructor subscribes to events from global services:
 * validation started, validation complete, application saved and bridge tags changed. When
 * validation starts, the grid is cleared and a timer-driven progress bar begins. When it
 * completes, the bar stops and the validity and saved flags are read again. SetValidationResults
 * passes each message through BuildMessageString and ResolveEnumeration, then UpdateResults
 * applies the row filter and binds the table, switching to the UI thread when needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing.Printing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.VisualStudio.Shell;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
//------------------------------------------------------------------------------
// File      : ValidationControl.cs
// Contents  : View for the 'validate' tool window
//------------------------------------------------------------------------------

namespace JALROTIX.PVcValidationUIPackage
{
    /// <summary>
    /// Class which managages the user interface for 'Validate' tool window.
    /// This inherits UserControl class. This can be thought of as the 'view' of the model -view -control pattern.
    /// </summary>
    public class ValidationControl : UserControl
    {
        #region Constants
        /// <summary>
        /// Constant to present application valid message
        /// </summary>
        private const int MSG_APP_VALID = 0;
        /// <summary>
        /// Constant to present application invalid message
        /// </summary>
        private const int MSG_APP_INVALID = 1;
        /// <summary>
        /// Constant to present application modified message
        /// </summary>
        private const int MSG_APP_MODIFIED = 2;
        /// <summary>
        /// Constant for None
        /// </summary>
        private const int NONE = 3;
        #endregion

        #region Fields
        /// <summary>
        /// Flag indicating whether the application is saved
        /// </summary>
        private bool m_bAppSaved;
        /// <summary>
        /// Flag indicating whether the application is valid
        /// </summary>
        private bool m_bAppValid;
        #endregion

        #region constructor

        /// <summary>
        /// Class Constructor
        /// </summary>
        public ValidationControl()
        {
            // InitializeComponent must run first, because ResetUI and every setup step below touch
            // the toolbar, grid and progress bar it creates.
            InitializeComponent();

            // The grid has no DataSource yet, so any filter or toggle events that ResetUI raises
            // reach UpdateResults with null and return without work.
            ResetUI();

            // register appropriate events with validation ui service
            IValidationUIService svc = Package.GetGlobalService(typeof(SValidationUIService))
                                       as IValidationUIService;

            // Each service is looked up on its own. If one is absent, its events are not
            // subscribed and the fields keep their defaults.
            if (svc != null)
            {
                // validation
                EventHandler<EventArgs> startHandler = new EventHandler<EventArgs>(OnValidationStarted);
                // ValidationStarted clears old results, starts the progress indication and
                // disables printing (see OnValidationStarted).
                svc.SubscribePVcValidationEvent<EventArgs>(
                    PVcValidationUIPackageEventType.ValidationStarted,
                    startHandler);

                // register with validation complete
                EventHandler<EventArgs> validationCompleteHandler = new EventHandler<EventArgs>(OnValidationComplete);
                // ValidationComplete stops the progress indication and re-evaluates the print
                // button.
                svc.SubscribePVcValidationEvent<EventArgs>(
                    PVcValidationUIPackageEventType.ValidationComplete,
                    validationCompleteHandler);
            }

            // register with project organizer
            IPVcPrjOrgService prjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService))
                                           as IPVcPrjOrgService;

            if (prjOrg != null)
            {
                EventHandler<EventArgs> evtHandler = new EventHandler<EventArgs>(OnApplicationSaved);
                prjOrg.SubscribePVcProjectOrganizerEvent<EventArgs>(
                    PVcProjectOrganizerEventType.ApplicationSaved,
                    evtHandler);
                // Both flags start false and only take real values when the project organizer
                // service is available.
                m_bAppValid = prjOrg.IsApplicationValid();
                m_bAppSaved = !prjOrg.IsApplicationModified();
            }

            // register with PVcBridge manager
            PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventPublisher bPub = Package.GetGlobalService(typeof(SPVcBridgeServices))
                                                                                     as PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventPublisher;

            if (bPub != null)
            {
                EventHandler<EventArgs> evtHndlr = new EventHandler<EventArgs>(OnAppInvalid);
                // A change of bridge tags routes to OnAppInvalid, which marks the application as
                // neither valid nor saved.
                bPub.SubscribePVcApplicationManagerEvent<EventArgs>(PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.BridgeTagsChanged,
                    evtHndlr);
            }

            // progress bar initialization
            tmrUpdateProgress.Interval = 500;
            // even handler for tick
            tmrUpdateProgress.Tick += new EventHandler(tmrUpdateProgress_Tick);
            // The Maximum of 5 and the 500 ms tick set above make the bar step up and wrap about
            // every 2.5 seconds. It stays hidden until StartProgress.
            progressValidation.Style = ProgressBarStyle.Blocks;
            progressValidation.Visible = false;
            progressValidation.Maximum = 5;

            // This affects only the grid's own clipboard copy; the Copy method below builds its
            // own tab-separated text.
            dataGridViewValidation.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            // The status label starts empty.
            SetInfoMessage(NONE);
        }

        /// <summary>
        /// Reset User Interface
        /// </summary>
        void ResetUI()
        {
            // The designer columns have DataPropertyName set to the DataTable column names (Icon,
            // Location, Description, No, Type). Turning off auto-generation stops binding from
            // adding a second column for each table column.
            dataGridViewValidation.AutoGenerateColumns = false;
            dataGridViewValidation.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // Rows grow in height so that wrapped description text stays fully visible.
            dataGridViewValidation.AutoSizeRowsMode =
                DataGridViewAutoSizeRowsMode.AllCells;

            // Restores the default view, with every location shown and both errors and warnings
            // shown. These assignments can raise SelectedIndexChanged and CheckStateChanged, whose
            // handlers call UpdateResults with the grid's current DataSource.
            toolStripValidationFilter.SelectedItem = PVcValidationUIPkgStrRes.All;
            toolStripErrorsCheck.Checked = true;
            toolStripWarningsCheck.Checked = true;
            // Append the error counts and warning counts to the text
            toolStripErrorsCheck.Text = PVcValidationUIPkgStrRes.Errors;
            // Both button texts lose any count that UpdateResults appended; the next successful
            // UpdateResults adds the counts back.
            toolStripWarningsCheck.Text = PVcValidationUIPkgStrRes.Warnings;
        }
        #endregion

        #region private functions

        /// <summary>
        /// Initialize the data table which is used as data source for data grid view
        /// </summary>
        /// <returns>a table for storing validation results</returns>
        private DataTable InitializeDataTable()
        {
            // The five column names must equal the grid columns' DataPropertyName values. Their
            // order must match the object array that SetValidationResults adds: image, location,
            // description, number, type.
            DataTable table = new DataTable();

            // "No" is typed String, so the integer MsgId stored there is converted to text when
            // the row is added.
            DataColumn[] columns = {
                new DataColumn("Icon", typeof(System.Drawing.Image)),
                new DataColumn("Location", typeof(String)),
                new DataColumn("Description", typeof(String)),
                new DataColumn("No", typeof(String)),
                new DataColumn("Type", typeof(String))
            };

            table.Columns.AddRange(columns);

            return table;
        }

        /// <summary>
        /// Update data grid view with table as source
        /// </summary>
        /// <param name="masterData">defines what can stored in masterData</param>
        /// <returns>true if update is successful, false otherwise</returns>
        private bool UpdateResults(DataTable masterData)
        {
            // When called off the UI thread, the call is re-posted with BeginInvoke and true is
            // returned at once, before any filtering or binding happens. The outcome of the posted
            // call is not reported back.
            if (this.InvokeRequired)
            {
                // invoke appropriate delegates
                UpdateResultsDelegate delg = new UpdateResultsDelegate(UpdateResults);
                object[] args = new object[] { masterData };
                this.BeginInvoke(delg, args);
                return true;
            }

            bool bRetValue = false;

            try
            {
                // A null table, for example from the toolbar handlers after ClearResults, returns
                // false and leaves the toggle texts unchanged.
                if (masterData == null)
                {
                    return false;
                }
                // Any earlier filter is dropped here and rebuilt in full below.
                if (masterData.DefaultView.RowFilter != string.Empty)
                {
                    masterData.DefaultView.RowFilter = String.Empty;
                }

                // Filter the data based on the user preference in this case
                int noOfErrors = masterData.Select("Type = 'Error'").Length;
                // Select queries the table rather than the view, so these totals include every
                // row, whatever location is selected and whether errors or warnings are hidden.
                int noOfWarnings = masterData.Select("Type = 'Warning'").Length;
                // If nothing is selected this throws, and the catch below returns false.
                String selectedItem = toolStripValidationFilter.SelectedItem.ToString();

                // default selection - show all locations, warings and errors
                string locationLike = "Location LIKE '*'";

                // default the string to empty.
                string warningsEnabledStr = String.Empty;
                string errorsEnabledStr = String.Empty;

                // hide warnings if not checked
                if (!toolStripWarningsCheck.Checked)
                {
                    // Unchecking warnings adds a clause that keeps only errors, and unchecking
                    // errors adds the opposite clause. With both unchecked, the clauses require
                    // Type to be both values at once, so no row is shown.
                    warningsEnabledStr = "AND Type = 'Error'";
                }
                // Append the warning counts to the text
                toolStripWarningsCheck.Text = noOfWarnings.ToString() + " " + PVcValidationUIPkgStrRes.Warnings;

                // hide errors if not checked
                if (!toolStripErrorsCheck.Checked)
                {
                    errorsEnabledStr = "AND Type = 'Warning'";
                }
                // Append the error counts to the text
                toolStripErrorsCheck.Text = noOfErrors.ToString() + " " + PVcValidationUIPkgStrRes.Errors;

                // check for specific column/location names
                if (selectedItem != PVcValidationUIPkgStrRes.All)
                {
                    // A specific location replaces the match-all LIKE clause with an equality
                    // test. Single quotes are doubled to escape them inside the filter expression,
                    // so a location A'B becomes 'A''B'.
                    locationLike = String.Format("Location = '{0}'", selectedItem.Replace("'", "''"));
                }

                // filer the datatable view
                masterData.DefaultView.RowFilter = locationLike + warningsEnabledStr + errorsEnabledStr;

                // Binding the table makes the grid display its DefaultView, so only rows passing
                // the filter appear.
                dataGridViewValidation.DataSource = masterData;

                bRetValue = true;
            }
            catch (Exception)
            {
                // Any failure, such as a filter expression that cannot be parsed, reports false.
                bRetValue = false;
            }

            return bRetValue;
        }

        /// <summary>
        /// Set information message in the control based on the application state.
        /// </summary>
        /// <param name="msgType"></param>
        private void SetInfoMessage(int msgType)
        {
            // The label is emptied for every msgType value, including the values that StopProgress
            // and OnApplicationSaved pass.
            lblValidationStatus.Text = String.Empty;
        }

        /// <summary>
        /// Format the message based on the arguments given. Handles corner cases specific to Validation.
        /// </summary>
        /// <param name="msgRaw"></param>
        /// <param name="args"></param>
        /// <param name="msgId"></param>
        /// <param name="msgProcessed"></param>
        /// <returns></returns>
        private bool BuildMessageString(string msgRaw,
            string args,
            Int32 msgId,
            out string msgProcessed)
        {
            // On any exception, false is returned and msgProcessed stays empty;
            // SetValidationResults then leaves that message out.
            bool bRetValue = false;
            msgProcessed = string.Empty;
            try
            {
                char[] delimeterChars = { ',' };

                // Arguments arrive as one comma-separated string with empty pieces removed, so
                // "a,,b" yields two arguments. Any comma inside an argument also splits it.
                string[] argsArray = args.Split(delimeterChars,
                                                StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < argsArray.Length; i++)
                {
                    // Each piece is replaced by localized enumeration text when it is a JSON enum
                    // descriptor; otherwise it is kept as it is.
                    argsArray[i] = ResolveEnumeration(argsArray[i]);
                }

                if (msgId == 3019 || msgId == 3020) // 3019 --> CON_CAPTION_INVALID, 3020 --> CON_CAPTION_NOT_FOUND
                {
                    // Get the resource manager's resource set and iterate through the keys, replace the HMI value with resource id for resolution
                    System.Resources.ResourceSet resourceSet = PVcValidationUIPkgStrRes.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
                    string resourceString = string.Empty;
                    // These message ids need at least two arguments. With fewer, this index throws
                    // and the message is dropped.
                    string captionForLookup = argsArray[1];

                    // The invariant-culture set is searched by value for the key whose text equals
                    // the caption. The first match wins, and that key's string is then read for
                    // the current UI culture. With no match the caption stays unchanged, and
                    // either way it is wrapped in single quotes.
                    foreach (System.Collections.DictionaryEntry entry in resourceSet)
                    {
                        // The resource name is the key in this dictionary
                        resourceString = entry.Key.ToString();

                        // Resx caption value is the value in this dictionary.
                        string valueInsideDictEntry = entry.Value.ToString();

                        // match the caption that we have to what's in the resx file.
                        if (valueInsideDictEntry == captionForLookup)
                        {
                            // Now we have the resource Id, get the resource string for the resource id.
                            captionForLookup = PVcValidationUIPkgStrRes.ResourceManager.GetString(resourceString);
                            break;
                        }
                    }

                    // Assign the appropriate argument value
                    argsArray[1] = @"'" + captionForLookup + @"'";
                }

                //Check how many arguments the message has
                string pattern_escape = @"(\{)(\d)(\})"; //Escaping braces - {}
                Regex reg_escape = new Regex(pattern_escape, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                _ = reg_escape.Matches(msgRaw).Count;

                // String.Format fills {0}, {1} and so on from the array. For example, raw text
                // "Tag {0} out of range {1}" with args "T1,5" gives "Tag T1 out of range 5". A
                // placeholder beyond the argument count, or a null raw string from a missing
                // resource, throws and the message is dropped.
                msgProcessed =
                    String.Format(msgRaw, argsArray);
                bRetValue = true;
            }
            catch (Exception)
            {
                bRetValue = false;
            }

            return bRetValue;
        }


        /// <summary>
        /// This resolves the enumerations&The localized text will be sent in this method
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private string ResolveEnumeration(String arg)
        {
            // Any argument not starting with { or [ is returned as it is.
            string argForConversion = arg;
            if (arg.StartsWith("{") || arg.StartsWith("["))
            {
                JObject argObj;
                try
                {
                    // JObject.Parse accepts only a JSON object, so text starting with [ or
                    // malformed text ends in the catch and is returned unchanged.
                    argObj = JObject.Parse(arg);
                }
                catch (Exception)
                {
                    // return argument passed as it is for Parse failures
                    return argForConversion;
                }

                // An empty object {} has no values and is returned unchanged.
                if (argObj.HasValues)
                {
                    // Old code does a #define and sends integers.If the argument that we see is a integer, we show just the number
                    // in the validation tool window, else we try to convert the enumeration into localized version to show the
                    // actual descriptive text. The enumerations are translated in the resx file of the 
                    // type converter.
                    string firstPropName = ((JProperty)argObj.First).Name;
                    // Only an object whose first property is named enum, in any letter case, is
                    // converted, for example {"enum":{"enDeadBandType":2}}. The inner object's
                    // first property names the enumeration, and its value is the integer to
                    // convert.
                    if (firstPropName.ToLower().Equals("enum"))
                    {
                        JToken enumToken = argObj;
                        enumToken = enumToken[firstPropName];
                        if (enumToken != null)
                        {
                            // If the enum value has any other shape, or its value is not numeric,
                            // the casts or Convert.ToInt32 throw. Nothing here catches that, so
                            // BuildMessageString's catch drops the whole message.
                            string enumeratorName = ((JProperty)enumToken.First).Name;
                            JToken enumeratorValue = ((JProperty)enumToken.First).Value;
                            JValue convVal = (JValue)enumeratorValue;
                            // Each known name turns the integer into display text through its type
                            // converter. eGlbConnCaptions passes the raw value through as text,
                            // and unknown names leave the original JSON text as the argument.
                            switch (enumeratorName)
                            {
                                case "enDeadBandType":
                                    var dbEnumConv = new DeadBandTypeEnumConverter();
                                    argForConversion =
                                        (String)dbEnumConv.ConvertTo(Convert.ToInt32(convVal.Value), typeof(String));
                                    break;
                                case "enEdgeDetect":
                                    var edEnumConv = new EdgeDetectEnumConverter();
                                    argForConversion =
                                        (String)edEnumConv.ConvertTo(Convert.ToInt32(convVal.Value), typeof(String));
                                    break;
                                case "EnumLanguage":
                                    var langEnumConv = new LanguageEnumConverter();
                                    argForConversion =
                                        (String)langEnumConv.ConvertTo(Convert.ToInt32(convVal.Value), typeof(String));
                                    break;
                                case "eGlbConnCaptions":
                                    argForConversion = convVal.Value.ToString();
                                    break;
                            }
                        }
                    }
                }
            }

            return argForConversion;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Set the validation results
        /// </summary>
        /// <param name="valResultList">the list of validation results</param>
        /// <returns>true if set successfully, false otherwise</returns>
        public bool SetValidationResults(List<CommonLibrary.Runtime.ValidationMsg> valResultList)
        {
            bool bRetValue = false;

            try
            {
                // A new table is built on every call, so new results replace earlier ones rather
                // than being appended.
                DataTable table = InitializeDataTable();

                string msgText;

                foreach (CommonLibrary.Runtime.ValidationMsg res in valResultList)
                {
                    // The raw message is the resource whose key is the MsgId in decimal, so MsgId
                    // 3019 reads the key "3019".
                    bRetValue = BuildMessageString(PVcValidationUIPkgStrRes.ResourceManager.GetString(res.MsgId.ToString()),
                                   res.Args,
                                   res.MsgId,
                                   out msgText);
                    // Messages that fail to format are skipped silently, and the method can still
                    // return true overall.
                    if (bRetValue)
                    {
                        object[] Rows = new object[5];
                        DataRowCollection aTable = table.Rows;
                        // Only VALIDATION_ERROR counts as an error; every other MsgType gets the
                        // warning icon and the type Warning.
                        if (res.MsgType == (int)CommonLibrary.Runtime.ValidationMessageType.VALIDATION_ERROR)
                        {
                            Rows[0] = Resources.Errors;
                        }
                        else
                        {
                            Rows[0] = Resources.Warnings;
                        }
                        // The location text is the resource named by LocationID. These values are
                        // what the location drop-down is compared with in UpdateResults.
                        Rows[1] = PVcValidationUIPkgStrRes.ResourceManager.GetString(res.LocationID);
                        Rows[2] = msgText;
                        Rows[3] = res.MsgId;
                        if (res.MsgType == (int)CommonLibrary.Runtime.ValidationMessageType.VALIDATION_ERROR)
                        {
                            // The literals "Error" and "Warning" must match the strings in
                            // UpdateResults' Select and RowFilter expressions, or the counts and
                            // toggles miss the row.
                            Rows[4] = "Error";
                        }
                        else
                        {
                            Rows[4] = "Warning";
                        }
                        // Values are added by position, in InitializeDataTable's column order.
                        aTable.Add(Rows);
                    }
                }

                // The result of UpdateResults is not checked. When it re-posts to the UI thread,
                // binding happens after this method returns.
                UpdateResults(table);

                bRetValue = true;
            }
            catch (Exception) { bRetValue = false; }

            // False comes only from an exception while building the table, for example a null
            // list.
            return bRetValue;
        }


        /// <summary>
        /// Start progress indication
        /// </summary>
        public void StartProgress()
        {
            // The Windows Forms timer raises Tick on the UI thread, so the tick handler can change
            // the bar directly.
            tmrUpdateProgress.Start();
            progressValidation.Visible = true;
        }

        /// <summary>
        /// Stop progress indication
        /// </summary>
        public void StopProgress()
        {
            tmrUpdateProgress.Stop();
            // The bar is reset to its minimum so the next StartProgress begins from empty.
            progressValidation.Value = progressValidation.Minimum;
            progressValidation.Visible = false;

            // set message accordingly.
            IPVcPrjOrgService prjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService))
                                       as IPVcPrjOrgService;

            if (prjOrg != null)
            {
                // The flags are read again from the project organizer. A valid but modified
                // application selects MSG_APP_MODIFIED, a valid saved one MSG_APP_VALID, and an
                // invalid one MSG_APP_INVALID. Without the service, the flags keep their previous
                // values.
                m_bAppValid = prjOrg.IsApplicationValid();
                m_bAppSaved = !prjOrg.IsApplicationModified();

                if (m_bAppValid)
                {
                    if (!m_bAppSaved)
                    {
                        SetInfoMessage(MSG_APP_MODIFIED);
                    }
                    else
                    {
                        SetInfoMessage(MSG_APP_VALID);
                    }
                }
                else
                {
                    SetInfoMessage(MSG_APP_INVALID);
                }
            }
        }

        /// <summary>
        /// Clear all results
        /// </summary>
        public void ClearResults()
        {
            // Clear out the datasource in the DataGridView.
            DataTable dgvDataSource = dataGridViewValidation.DataSource as DataTable;
            if (dgvDataSource != null)
            {
                // Rows and columns are removed from the table itself, not only unbound from the
                // grid.
                dgvDataSource.Clear();
                dgvDataSource.Columns.Clear();
            }
            // DataSource must be null before ResetUI runs, so the filter and toggle events it may
            // raise reach UpdateResults with null and do nothing.
            dataGridViewValidation.DataSource = null;

            ResetUI();
        }


        /// <summary>
        /// Check if any of the text in data grid view can be copied
        /// </summary>
        /// <returns>true if can be copied, false otherwise</returns>
        public bool CanCopy()
        {
            // With full-row selection, any selected row makes the count positive.
            if (dataGridViewValidation.GetCellCount(DataGridViewElementStates.Selected) > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Copy selected text from data grid view into clipboard
        /// </summary>
        public void Copy()
        {
            if (dataGridViewValidation.GetCellCount(DataGridViewElementStates.Selected) > 0)
            {
                try
                {
                    string lineTerminator = Environment.NewLine;
                    string columnTerminator = "\t";
                    String copytext = "";
                    // Rows are walked in grid order, so the copied lines follow the displayed
                    // order of the filtered rows, not the order in which rows were selected.
                    foreach (DataGridViewRow dataRow in dataGridViewValidation.Rows)
                    {
                        if (dataRow.Selected)
                        {
                            // we are excluding icon column
                            int nCellIndex = dataRow.Cells.Count - 1;
                            // With the five grid columns, nCellIndex is 4, so indexes 0 to 3 are
                            // written. Index 0 takes the Type value in place of the icon, followed
                            // by Location, Description and No. A selected row becomes, for
                            // example, Error, its location, its description and 3019, separated by
                            // tabs and ended by a newline.
                            for (int i = 0; i < nCellIndex; ++i)
                            {
                                string columnValue = string.Empty;
                                if (i == 0)
                                {
                                    columnValue = dataRow.Cells["Type"].Value.ToString();
                                }
                                else
                                {
                                    columnValue = dataRow.Cells[i].Value.ToString();
                                }

                                // The last written cell ends the line with a newline instead of a
                                // tab.
                                if (i == nCellIndex - 1)
                                {
                                    copytext += (columnValue + lineTerminator);
                                }
                                else
                                {
                                    copytext += (columnValue + columnTerminator);
                                }
                            }
                        }
                    }

                    // The second argument keeps the text on the clipboard after the application
                    // exits. When another process holds the clipboard, ExternalException is raised
                    // and ignored, so nothing is copied.
                    Clipboard.SetDataObject(copytext, true);
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {

                }
            }

        }

        /// <summary>
        /// Refresh/set the Print toolbar button depending on active Printer Installation and availability of validation results
        /// </summary>
        public void RefreshPrintButton()
        {
            // Default
            bool printerPresent = false;
            // The button is disabled first, so it stays off unless both conditions below hold.
            toolStripPrintButton.Enabled = false;

            // Check if atleast one printer is installed
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                _ = printer;
                // Only the existence of one installed printer matters, so the loop stops at the
                // first one.
                printerPresent = true;
                break;
            }

            // Printing is enabled only when a printer exists and the grid currently holds at least
            // one row.
            toolStripPrintButton.Enabled = printerPresent && dataGridViewValidation.Rows.Count > 0;
        }

        #endregion

        #region event handlers

        /// <summary>
        /// On Application Saved event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnApplicationSaved(object sender, EventArgs args)
        {
            // get the applicaion validity, saved info
            IPVcPrjOrgService prjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService))
                                    as IPVcPrjOrgService;

            if (prjOrg != null)
            {
                // Validity is read again only when the service exists, but the saved flag below is
                // set to true in every case.
                m_bAppValid = prjOrg.IsApplicationValid();
                if (m_bAppValid)
                {
                    SetInfoMessage(MSG_APP_VALID);
                }
                else
                {
                    SetInfoMessage(MSG_APP_INVALID);
                }
            }

            m_bAppSaved = true;
        }

        /// <summary>
        /// Validation Start Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnValidationStarted(object sender, EventArgs args)
        {
            // Clear the results 
            ClearResults();

            // progress bar starts
            StartProgress();

            // Refresh the Print button's status
            RefreshPrintButton();
        }

        /// <summary>
        /// On Validation Completed events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnValidationComplete(object sender, EventArgs args)
        {
            // progress bar has stopped 
            StopProgress();
            // Whether the grid has rows at this point depends on SetValidationResults having
            // already bound them.
            RefreshPrintButton();
        }

        /// <summary>
        /// Handles BridgeTagsChanged. The application counts as neither valid nor saved until a
        /// save or a completed validation reads the flags again.
        /// </summary>
        private void OnAppInvalid(object sender, EventArgs args)
        {
            m_bAppSaved = false;
            m_bAppValid = false;
            SetInfoMessage(NONE);
        }

        /// <summary>
        /// On Progress Update event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrUpdateProgress_Tick(object sender, EventArgs e)
        {
            // Move the progress bar in cycle...
            progressValidation.Value += 1;

            // With the Maximum of 5 set in the constructor, the value steps up by one per tick. On
            // reaching the maximum it is set back to the minimum in the same tick, so the bar
            // never stays full and keeps cycling.
            if (progressValidation.Value >= progressValidation.Maximum)
            {
                progressValidation.Value = progressValidation.Minimum;
            }
        }

        /// <summary>
        /// Refresh results based on selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripComboBox1_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // Re-applies filtering when the location drop-down changes. The cast yields null when
            // nothing is bound, and UpdateResults then returns false.
            UpdateResults((DataTable)dataGridViewValidation.DataSource);
        }

        /// <summary>
        /// Refresh data view on check state changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton2_CheckStateChanged(Object sender, EventArgs e)
        {
            // Wired to the errors toggle, so checking or unchecking it re-applies the filter.
            UpdateResults((DataTable)dataGridViewValidation.DataSource);
        }

        /// <summary>
        /// Refresh data view on check state changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton1_CheckStateChanged(Object sender, EventArgs e)
        {
            // Wired to the warnings toggle, so checking or unchecking it re-applies the filter.
            UpdateResults((DataTable)dataGridViewValidation.DataSource);
        }

        /// <summary>
        /// On Cell Mouse Double Click Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewValidation_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        /// <summary>
        /// On Toolbar Print click Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripPrintButton_Click(object sender, EventArgs e)
        {
            // Get the ApplicationName
            String appName = string.Empty;
            // The application name stays empty when the project organizer is unavailable.
            IPVcPrjOrgService prjOrg = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            ApplicationInfo appInfo = new ApplicationInfo();
            if (prjOrg != null)
            {
                // The out parameter replaces the default ApplicationInfo created above.
                prjOrg.GetCurrentApplicationInfo(out appInfo);
                appName = appInfo.Name;
            }

            PrintValidationResults.Print_DataGridView(dataGridViewValidation, appName);
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Matches UpdateResults' signature so it can be passed to BeginInvoke.
        /// </summary>
        delegate bool UpdateResultsDelegate(DataTable masterData);
        #endregion

        #region Properties
        /// <summary>
        /// Get if IME char can be enabled
        /// </summary>
        protected override bool CanEnableIme
        {
            get
            {
                // Returning true allows IME input to be enabled for this control.
                return true;
            }
        }
        #endregion

        #region Protected_Methods
        /// <summary>
        /// Process dialog char
        /// </summary>
        /// <param name="charCode">character code to be processed</param>
        /// <returns></returns>
        [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogChar(char charCode)
        { // process dialog character
            // act on mnemonic, except for spacebar
            if (charCode != ' ' && ProcessMnemonic(charCode))
            {
                // Space is excluded from mnemonic matching, so it always goes to the base
                // processing below.
                return true;
            }
            // invoke base dialog-char processing
            return base.ProcessDialogChar(charCode);
        }

        /// <summary>
        /// Dispose the resources
        /// </summary>
        /// <param name="disposing">boolean flag to decide if the resources need to be removed or not</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only on explicit disposal; base.Dispose runs in
            // both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationControl));
            panel2 = new System.Windows.Forms.Panel();
            toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            toolStripValidationFilter = new System.Windows.Forms.ToolStripComboBox();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripErrorsCheck = new System.Windows.Forms.ToolStripButton();
            toolStripWarningsCheck = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            toolStripPrintButton = new System.Windows.Forms.ToolStripButton();
            panel3 = new System.Windows.Forms.Panel();
            dataGridViewValidation = new System.Windows.Forms.DataGridView();
            Icon = new System.Windows.Forms.DataGridViewImageColumn();
            Location = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            No = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            lblValidationStatus = new System.Windows.Forms.Label();
            progressValidation = new System.Windows.Forms.ProgressBar();
            panel2.SuspendLayout();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            toolStrip1.SuspendLayout();
            panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridViewValidation).BeginInit();
            SuspendLayout();
            // 
            // panel2
            // 
            resources.ApplyResources(panel2, "panel2");
            panel2.Controls.Add(toolStripContainer1);
            panel2.Name = "panel2";
            // 
            // toolStripContainer1
            // 
            toolStripContainer1.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer1.ContentPanel
            // 
            toolStripContainer1.ContentPanel.Controls.Add(toolStrip1);
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            toolStripContainer1.LeftToolStripPanelVisible = false;
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.RightToolStripPanelVisible = false;
            toolStripContainer1.TopToolStripPanelVisible = false;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripLabel1, toolStripValidationFilter, toolStripSeparator1, toolStripErrorsCheck, toolStripWarningsCheck, toolStripSeparator2, toolStripPrintButton });
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripLabel1
            // 
            toolStripLabel1.Margin = new System.Windows.Forms.Padding(4, 1, 0, 2);
            toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(toolStripLabel1, "toolStripLabel1");
            // 
            // toolStripValidationFilter
            // 
            toolStripValidationFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            toolStripValidationFilter.Items.AddRange(new object[] { resources.GetString("toolStripValidationFilter.Items"), resources.GetString("toolStripValidationFilter.Items1"), resources.GetString("toolStripValidationFilter.Items2"), resources.GetString("toolStripValidationFilter.Items3"), resources.GetString("toolStripValidationFilter.Items4"), resources.GetString("toolStripValidationFilter.Items5"), resources.GetString("toolStripValidationFilter.Items6") });
            toolStripValidationFilter.Margin = new System.Windows.Forms.Padding(1, 0, 4, 0);
            toolStripValidationFilter.Name = "toolStripValidationFilter";
            resources.ApplyResources(toolStripValidationFilter, "toolStripValidationFilter");
            toolStripValidationFilter.SelectedIndexChanged += toolStripComboBox1_SelectedIndexChanged;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripErrorsCheck
            // 
            toolStripErrorsCheck.CheckOnClick = true;
            resources.ApplyResources(toolStripErrorsCheck, "toolStripErrorsCheck");
            toolStripErrorsCheck.Name = "toolStripErrorsCheck";
            toolStripErrorsCheck.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            toolStripErrorsCheck.CheckStateChanged += toolStripButton2_CheckStateChanged;
            // 
            // toolStripWarningsCheck
            // 
            toolStripWarningsCheck.CheckOnClick = true;
            resources.ApplyResources(toolStripWarningsCheck, "toolStripWarningsCheck");
            toolStripWarningsCheck.Margin = new System.Windows.Forms.Padding(4, 1, 0, 2);
            toolStripWarningsCheck.Name = "toolStripWarningsCheck";
            toolStripWarningsCheck.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            toolStripWarningsCheck.CheckStateChanged += toolStripButton1_CheckStateChanged;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripPrintButton
            // 
            toolStripPrintButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripPrintButton, "toolStripPrintButton");
            toolStripPrintButton.Name = "toolStripPrintButton";
            toolStripPrintButton.Click += toolStripPrintButton_Click;
            // 
            // panel3
            // 
            resources.ApplyResources(panel3, "panel3");
            panel3.Controls.Add(dataGridViewValidation);
            panel3.Name = "panel3";
            // 
            // dataGridViewValidation
            // 
            dataGridViewValidation.AllowUserToAddRows = false;
            dataGridViewValidation.AllowUserToDeleteRows = false;
            dataGridViewValidation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewValidation.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Icon, Location, Description, No, Type });
            resources.ApplyResources(dataGridViewValidation, "dataGridViewValidation");
            dataGridViewValidation.Name = "dataGridViewValidation";
            dataGridViewValidation.ReadOnly = true;
            dataGridViewValidation.RowHeadersVisible = false;
            dataGridViewValidation.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewValidation.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridViewValidation.CellMouseDoubleClick += dataGridViewValidation_CellMouseDoubleClick;
            // 
            // Icon
            // 
            Icon.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            Icon.DataPropertyName = "Icon";
            resources.ApplyResources(Icon, "Icon");
            Icon.Name = "Icon";
            Icon.ReadOnly = true;
            Icon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Location
            // 
            Location.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            Location.DataPropertyName = "Location";
            resources.ApplyResources(Location, "Location");
            Location.Name = "Location";
            Location.ReadOnly = true;
            Location.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Description
            // 
            Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            Description.DataPropertyName = "Description";
            Description.FillWeight = 300F;
            resources.ApplyResources(Description, "Description");
            Description.Name = "Description";
            Description.ReadOnly = true;
            // 
            // No
            // 
            No.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            No.DataPropertyName = "No";
            resources.ApplyResources(No, "No");
            No.Name = "No";
            No.ReadOnly = true;
            No.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Type
            // 
            Type.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            Type.DataPropertyName = "Type";
            resources.ApplyResources(Type, "Type");
            Type.Name = "Type";
            Type.ReadOnly = true;
            Type.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // lblValidationStatus
            // 
            resources.ApplyResources(lblValidationStatus, "lblValidationStatus");
            lblValidationStatus.ForeColor = System.Drawing.Color.Red;
            lblValidationStatus.Name = "lblValidationStatus";
            // 
            // progressValidation
            // 
            resources.ApplyResources(progressValidation, "progressValidation");
            progressValidation.Name = "progressValidation";
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(progressValidation);
            this.Controls.Add(lblValidationStatus);
            this.Controls.Add(panel3);
            this.Controls.Add(panel2);
            this.Name = "ValidationControl";
            resources.ApplyResources(this, "$this");
            panel2.ResumeLayout(false);
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dataGridViewValidation).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        /// <summary>
        /// UpdateResults appends the total error count to this toggle's text, and ResetUI removes
        /// it.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripErrorsCheck;
        private System.Windows.Forms.ToolStripButton toolStripWarningsCheck;
        private System.Windows.Forms.Panel panel3;
        /// <summary>
        /// Bound to the DataTable built in SetValidationResults, and read by Copy, CanCopy and
        /// printing.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridViewValidation;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        /// <summary>
        /// Its items come from resources. The selected text is compared with each row's Location,
        /// and the All entry means no location filter.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox toolStripValidationFilter;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.DataGridViewImageColumn Icon;
        private System.Windows.Forms.DataGridViewTextBoxColumn Location;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.DataGridViewTextBoxColumn No;
        private System.Windows.Forms.DataGridViewTextBoxColumn Type;
        /// <summary>
        /// Shown in red, and written only by SetInfoMessage.
        /// </summary>
        private System.Windows.Forms.Label lblValidationStatus;
        /// <summary>
        /// Shown only while the timer runs, between StartProgress and StopProgress.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressValidation;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripPrintButton;

        /// <summary>
        /// Created when the field is initialized rather than in InitializeComponent, so it is not
        /// added to components. The constructor sets its interval and Tick handler.
        /// </summary>
        private System.Windows.Forms.Timer tmrUpdateProgress = new System.Windows.Forms.Timer();
    }
}
