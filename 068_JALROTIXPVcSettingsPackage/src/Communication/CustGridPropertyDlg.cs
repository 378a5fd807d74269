/*
 * Edits the list of slot-module entries for one device inside the shared comms configuration JSON,
 * shown as rows in a grid. Every handler re-parses CommsConfigWriter.CurCommsconfig, picks the
 * device by the parent cell's row index, and finds the module array through the part of the
 * property path that starts at "CustomDeviceProperties". It then changes the array and writes the
 * whole serialized tree back. Grid row N stands for array entry N: SetupCustomProperties rebuilds
 * the grid after Add and Delete, CellValidating checks edits against each cell's Tag descriptor,
 * and CellValueChanged writes accepted values into the matching entry. Close removes entries whose
 * Slot is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JALROTIX.PVcSettingsPackage.Communication
{
    public class CustGridPropertyDlg : Form
    {
        /// <summary>
        /// Add refuses to go past this row count, and the empty-slot warnings show it as the top of
        /// the allowed range.
        /// </summary>
        private const int MAX_SLOTS = 30;
        /// <summary>
        /// Describes the list property: its PropPath locates the module array, and its
        /// SubProperties define the grid columns.
        /// </summary>
        private CommXmlParser.CustPropDesc _custProperty;
        /// <summary>
        /// Only RowIndex is read from this cell, and it is used as the device's index in the
        /// devices array.
        /// </summary>
        private DataGridViewCell _curCellInParent;
        private IContainer components;
        private DataGridView _propDataGrid;
        private Button _btnAdd;
        private Button _btnDelete;
        private Button _btnClose;
        
        /// <summary>
        /// InitializeComponent must run first because SetupCustomProperties fills the grid and the
        /// Delete button that it creates, and both fields must be set before that call reads them.
        /// </summary>
        public CustGridPropertyDlg(CommXmlParser.CustPropDesc custProperty,DataGridViewCell curCell)
        {
            this.InitializeComponent();
            _custProperty = custProperty;
            _curCellInParent = curCell;
            SetupCustomProperties();
            this.Text = custProperty.DispName;
        }

        /// <summary>
        /// Rebuilds columns and rows from the current configuration text, so it can be called after
        /// any write to CurCommsconfig to bring the grid back in line with the JSON. Turning off
        /// user row-adding means rows come only from the array, which keeps row index equal to
        /// entry index.
        /// </summary>
        private void SetupCustomProperties()
        {
            _propDataGrid.Rows.Clear();
            _propDataGrid.Columns.Clear();
            _propDataGrid.AllowUserToAddRows = false;
           
            var subProperties = _custProperty.SubProperties;
            foreach (var subProp in subProperties)
            {
                // The column name is the sub-property's Name, which FillValueForProperties and the
                // "Slot" lookups use to address cells.
                _propDataGrid.Columns.Add(subProp.Name, subProp.DispName);
            }

            JObject rootObj = JObject.Parse(CommsConfigWriter.CurCommsconfig);
            JArray devArr = CommsConfigReader.GetJArrayOfDevices(rootObj);

            int rowIndex = _curCellInParent.RowIndex;
            var devToken = devArr[rowIndex];
            if(null != devToken)
            {
                var devContent = devToken["Device"];

                string modulePropPath = _custProperty.PropPath;
                // The path is cut so it starts at "CustomDeviceProperties", making it relative to
                // the Device object. PropPath must contain that word, because IndexOf returns -1
                // without it and Substring then throws.
                int devPropIndex = _custProperty.PropPath.IndexOf("CustomDeviceProperties");
                modulePropPath = modulePropPath.Substring(devPropIndex);
                var moduleProp = CommsConfigReader.GetJTokenByPathNoJArray(devContent, modulePropPath);
                // The text is unquoted so that an empty string value and an empty array "[]" both
                // count as having no entries.
                string moduleStr = null != moduleProp ? moduleProp.ToString() : "";
                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref moduleStr);

                //slot
                if (null != moduleProp && moduleStr != "" && moduleStr != "[]")
                {
                    // A non-empty value at this path is treated as a JArray of objects that each
                    // hold an "SLCModule" object.
                    var moduleArr = moduleProp as JArray;
                    for (int i = 0; i < moduleArr.Count; i++)
                    {
                        // Entries without an "SLCModule" object get an empty row with no Tag, so
                        // row N still stands for entry N in CellValueChanged and Delete.
                        var moduleContent = (JObject)moduleArr[i]["SLCModule"];
                        int rowIdx = _propDataGrid.Rows.Add();
                        if (null != moduleContent)
                        {
                            var strContent = moduleContent.ToString();
                            var newRow = _propDataGrid.Rows[rowIdx];
                            foreach (var subProp in subProperties)
                            {
                                FillValueForProperties(strContent, newRow, subProp);
                            }
                        }
                    }
                }              
            }
            // After a rebuild, Delete is enabled only if some row is still selected.
            _btnDelete.Enabled = _propDataGrid.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Reads one sub-property from the entry's JSON text by the sub-property's own path and
        /// puts the typed result in the cell. The descriptor returned by InitializeCustPropDesc
        /// goes into the cell's Tag, and the validation and value-change handlers read it from
        /// there. custProp.Value is assigned before that call. When an entry has no value,
        /// custProp.Value keeps whatever an earlier row set.
        /// </summary>
        private void FillValueForProperties(string moduleStr, DataGridViewRow defRow,CommXmlParser.CustPropDesc custProp)
        {
            string slotPropValue = CommsConfigReader.GetSlotModulePropValueByPath(custProp.PropPath, moduleStr);
            string propName = custProp.Name;
            if (!string.IsNullOrEmpty(slotPropValue))
            {
                // The Value is set here, before the Tag, so the CellValueChanged event this raises
                // finds no Tag and writes nothing back to the JSON.
                defRow.Cells[propName].Value = GetObjectValueOfString(slotPropValue, custProp);
                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref slotPropValue);
                custProp.Value = slotPropValue;
            }

            CommXmlParser.CustPropDesc tmpProp;
            CommsConfigReader.InitializeCustPropDesc(custProp,out tmpProp);
            defRow.Cells[propName].Tag = tmpProp;
        }                

        /// <summary>
        /// Maps the descriptor's ValueType to string, bool or uint. Any other type, and NONE,
        /// leaves the unquoted string unchanged. An empty string is returned as it is.
        /// </summary>
        private object GetObjectValueOfString(string str, CommXmlParser.CustPropDesc custProp)
        {
            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref str);
            object obj = str;
            if (!string.IsNullOrEmpty(str))
            {
                Type type = null;
                var curType = custProp.ValueType;
                if (!curType.Equals(CommXmlParser.EnumValueType.NONE))
                {
                    if (CommXmlParser.EnumValueType.XS_STRING == curType)
                    {
                        type = typeof(string);
                    }
                    else if (CommXmlParser.EnumValueType.XS_BOOLEAN == curType)
                    {
                        type = typeof(bool);
                    }
                    else if (CommXmlParser.EnumValueType.XS_UNSIGNEDINT == curType)
                    {
                        type = typeof(uint);
                    }

                }

                if (null != type)
                {
                    if (type.Equals(typeof(bool)))
                    {
                        // Checks for substrings, so "True" and "true" give true, while "TRUE" or
                        // "1" give false.
                        bool flag = (str.Contains("true") || str.Contains("True"));
                        obj = flag;
                    }
                    else
                    {
                        // This conversion parses the text: "5" becomes 5u, and text that is not a
                        // number, or a negative number such as "-1", throws.
                        obj = Convert.ChangeType(str, type);
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Compares the trimmed text of every other row's Slot cell with the input's text. Rows
        /// whose Slot is null are skipped, and the row being edited is left out so it can keep its
        /// own value. Example: slots 1 and 3, input 3 on row 0 gives false because row 1 matches.
        /// </summary>
        private bool IsCurInputUnique(object valueInput, int curRowIndex)
        {

            var isUnique = true;
            foreach (DataGridViewRow dr in _propDataGrid.Rows)
            {
                if (dr.Index != curRowIndex && null != dr.Cells["Slot"].Value && dr.Cells["Slot"].Value.ToString().Trim() == valueInput.ToString().Trim())
                {
                    isUnique = false;
                    break;
                }
            }
            return isUnique;
        }

        /// <summary>
        /// Close() is called first, but the rest of this handler still runs in the same call. It
        /// walks the entries from last to first so that removing one does not shift those not yet
        /// visited. Each entry with an empty Slot is removed and gets its own warning.
        /// </summary>
        private void _btnClose_Click(object sender, EventArgs e)
        {
            Close();

            //remove or reset current jarray slot list if it is invald
            JObject rootObj = JObject.Parse(CommsConfigWriter.CurCommsconfig);
            JArray devArr = CommsConfigReader.GetJArrayOfDevices(rootObj);

            int rowIndex = _curCellInParent.RowIndex;
            var devToken = devArr[rowIndex];
            if (null != devToken)
            {
                var devContent = devToken["Device"];

                string modulePropPath = _custProperty.PropPath;
                int devPropIndex = _custProperty.PropPath.IndexOf("CustomDeviceProperties");
                modulePropPath = modulePropPath.Substring(devPropIndex);
                var moduleProp = CommsConfigReader.GetJTokenByPathNoJArray(devContent, modulePropPath);

                string slotModulePath = _custProperty.PropPath;
                int slotListIndex = _custProperty.PropPath.IndexOf(";SLCModuleList")-1;
                slotModulePath = slotModulePath.Substring(devPropIndex, slotListIndex - devPropIndex + 1);
                var slots = (JObject)CommsConfigReader.GetJTokenByPathNoJArray(devContent, slotModulePath);
                
                if (null != moduleProp)
                {
                    JArray moduleArr = null;
                    string jTokenStr = moduleProp.ToString();
                    CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref jTokenStr);

                    var json = CommsConfigWriter.GetJObjectByCustPropDesc(_custProperty);
                    var newObj = new JObject(json);
                    bool isInvaildSlotModule = false;
                    if (jTokenStr != "" && jTokenStr != "[]")
                    {
                        moduleArr = moduleProp as JArray;
                        int moduleArrCnt = moduleArr.Count;
                        for (int i = moduleArrCnt - 1; i >= 0; i--)
                        {
                            var tempObj = moduleArr[i];
                            // An entry whose SLCModule has no "Slot" key is left in place here.
                            var slotWholeObj = tempObj["SLCModule"]["Slot"];
                            if (null != slotWholeObj)
                            {
                                string slotStr = slotWholeObj.ToString();
                                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref slotStr);
                                if (string.IsNullOrEmpty(slotStr) || slotStr == "")
                                {
                                    tempObj.Remove();
                                    isInvaildSlotModule = true;

                                    string slotDispName = string.Empty;
                                    slotDispName = GetSlotDispNameForLocalization(slotDispName);
                                    // The warning uses the Slot column's display name, an empty
                                    // value, and the range 1 to MAX_SLOTS.
                                    var msg = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, slotDispName, string.Empty, 1, MAX_SLOTS);
                                    MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                        }                    
                    }

                    if (isInvaildSlotModule)
                    {
                        // tempObj.Remove() changed rootObj in place, so serializing rootObj gives
                        // the pruned configuration; nothing is written when no entry was removed.
                        string moduleStr = rootObj.ToString();
                        CommsConfigWriter.CurCommsconfig = moduleStr;
                    }                                                  
                }
            }                        
        }

        /// <summary>
        /// Returns the display name of the "Slot" sub-property, or the passed-in value if no
        /// sub-property has that name.
        /// </summary>
        private string GetSlotDispNameForLocalization(string slotDispName)
        {
            var subPropArr = _custProperty.SubProperties;
            foreach (var subProp in subPropArr)
            {
                if (subProp.Name.Equals("Slot"))
                {
                    slotDispName = subProp.DispName;
                    break;
                }
            }
            return slotDispName;
        }

        /// <summary>
        /// Only cells with a descriptor in Tag are written back. That skips rows built for entries
        /// without SLCModule, and it skips the value assignments made while the grid is being
        /// rebuilt.
        /// </summary>
        private void _propDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow defaultRow = _propDataGrid.Rows[e.RowIndex];
            DataGridViewCell defaultCell = defaultRow.Cells[e.ColumnIndex];            

            object customPropertyObj = defaultCell.Tag;
            if (null != customPropertyObj)
            {                
                var custProp = customPropertyObj as CommXmlParser.CustPropDesc;

                if (defaultCell.OwningColumn is DataGridViewTextBoxColumn)
                {
                    // Text-column values are trimmed before they are stored, so " 4 " is saved as
                    // "4".
                    defaultCell.Value = defaultCell.Value.ToString().Trim();
                }
                
                custProp.Value = CommsConfigWriter.GetStringValueByObj(defaultCell.Value);

                //Updating the property value in commsConfig after current property value chaged
                JObject rootObj = JObject.Parse(CommsConfigWriter.CurCommsconfig);
                JArray devArr = CommsConfigReader.GetJArrayOfDevices(rootObj);

                int curRowIndex = _curCellInParent.RowIndex;
                var devToken = devArr[curRowIndex];
                if (null != devToken)
                {
                    var devContent = devToken["Device"];

                    string modulePropPath = _custProperty.PropPath;
                    int devPropIndex = _custProperty.PropPath.IndexOf("CustomDeviceProperties");
                    modulePropPath = modulePropPath.Substring(devPropIndex);
                    var slotsListToken = CommsConfigReader.GetJTokenByPathNoJArray(devContent, modulePropPath);
                    if (null != slotsListToken)
                    {
                        JArray slotsListArr = (JArray)slotsListToken;
                        // Row index is used directly as the array index, which depends on
                        // SetupCustomProperties creating exactly one row per entry in order.
                        var cureSlotTok = slotsListArr[e.RowIndex];
                        if (null != cureSlotTok)
                        {                            
                            var slotContent = cureSlotTok["SLCModule"];                            
                            CommsConfigWriter.SetSlotModulePropValueByPath(custProp.PropPath, slotContent, defaultCell.Value);                           
                        }
                    }
                }
                // The tree is written back after every tagged change.
                CommsConfigWriter.CurCommsconfig = rootObj.ToString();
            }
           
        }

        /// <summary>
        /// With 30 rows (MAX_SLOTS) it warns and adds nothing. Otherwise it builds a new entry from
        /// the list descriptor. A non-empty list gets the entry appended only if every existing
        /// entry has a non-empty Slot key; an entry with no Slot key also blocks the add, but with
        /// no message. An empty list is replaced by a new one holding just the new entry.
        /// </summary>
        private void _btnAdd_Click(object sender, EventArgs e)
        {
            var rowCnt = _propDataGrid.Rows.Count;
            if (rowCnt >= MAX_SLOTS)
            {
                var msg = string.Format(PVcSettingsPkgStrRes.CannotAddMoreRowsMessage, MAX_SLOTS);
                MessageBox.Show(msg, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            JObject rootObj = JObject.Parse(CommsConfigWriter.CurCommsconfig);
            JArray devArr = CommsConfigReader.GetJArrayOfDevices(rootObj);

            int rowIndex = _curCellInParent.RowIndex;
            var devToken = devArr[rowIndex];
            if (null != devToken)
            {
                var devContent = devToken["Device"];

                string modulePropPath = _custProperty.PropPath;
                int devPropIndex = _custProperty.PropPath.IndexOf("CustomDeviceProperties");
                modulePropPath = modulePropPath.Substring(devPropIndex);
                var moduleProp = CommsConfigReader.GetJTokenByPathNoJArray(devContent, modulePropPath);

                string slotModulePath = _custProperty.PropPath;
                // Cuts out the path to the object that holds SLCModuleList. Example:
                // "Dev;CustomDeviceProperties;SLC;SLCModuleList" gives devPropIndex 4, and
                // ";SLCModuleList" starts at 30, so slotListIndex is 29. Length 29-4+1=26 gives
                // "CustomDeviceProperties;SLC".
                int slotListIndex = _custProperty.PropPath.IndexOf(";SLCModuleList") - 1;
                slotModulePath = slotModulePath.Substring(devPropIndex,slotListIndex - devPropIndex + 1);
                var slots = (JObject)CommsConfigReader.GetJTokenByPathNoJArray(devContent, slotModulePath);
                

                if (null != moduleProp)
                {
                    JArray moduleArr = null;
                    string jTokenStr = moduleProp.ToString();
                    CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref jTokenStr);

                    var jobj = CommsConfigWriter.GetJObjectByCustPropDesc(_custProperty);
                    var newObj = new JObject(jobj);
                    bool isValidDevModule = true;
                    if (jTokenStr != "" && jTokenStr != "[]")
                    {
                        moduleArr = (JArray)moduleProp;
                        int moduleArrCnt = moduleArr.Count;
                        for (int i = 0; i < moduleArrCnt; i++)
                        {
                            var tempObj = moduleArr[i];
                            var slotWholeObj = tempObj["SLCModule"]["Slot"];
                            if (null != slotWholeObj)
                            {
                                string slotStr = slotWholeObj.ToString();
                                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref slotStr);
                                if (string.IsNullOrEmpty(slotStr) || slotStr == "")
                                {
                                    isValidDevModule = false;

                                    string slotDispName = string.Empty;
                                    slotDispName = GetSlotDispNameForLocalization(slotDispName);
                                    var msg = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, slotDispName, string.Empty, 1, MAX_SLOTS);
                                    MessageBox.Show(msg, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else
                            {
                                isValidDevModule = false;
                            }
                            
                        }
                        if (isValidDevModule)
                        {
                            moduleArr.Add(newObj);
                        }                                                                                                
                    }
                    else
                    {
                        // The empty value's parent is the JProperty that holds it. Removing that
                        // property and adding a new "SLCModuleList" property to the holder object
                        // swaps the empty value for the one-entry array.
                        moduleArr = new JArray(newObj);                        
                        //remove empty array first
                        if (null != moduleProp.Parent)
                        {
                            moduleProp.Parent.Remove();
                            slots.Add(new JProperty("SLCModuleList", moduleArr));
                        }
                    }

                    // The grid is rebuilt from the saved text so the new row appears with its Tags
                    // set.
                    if (isValidDevModule)
                    {
                        string moduleStr = rootObj.ToString();
                        CommsConfigWriter.CurCommsconfig = moduleStr;
                        SetupCustomProperties();
                    }                                                
                }
            }           
        }

        /// <summary>
        /// Needs at least one selected row and an OK confirmation before deleting the matching
        /// array entries.
        /// </summary>
        private void _btnDelete_Click(object sender, EventArgs e)
        {
            if (_propDataGrid.SelectedRows.Count <= 0)
            {
                MessageBox.Show(PVcSettingsPkgStrRes.SelectRowsBeforeDeleteMessage, PVcSettingsPkgStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (DialogResult.OK == MessageBox.Show(PVcSettingsPkgStrRes.GeneralDeleteSlotsMessage, PVcSettingsPkgStrRes.Delete, MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            {
                JObject rootObj = JObject.Parse(CommsConfigWriter.CurCommsconfig);
                JArray devArr = CommsConfigReader.GetJArrayOfDevices(rootObj);
                int rowIndex = _curCellInParent.RowIndex;
                var devToken = devArr[rowIndex];
                if (null != devToken)
                {
                    var devContent = devToken["Device"];

                    string modulePropPath = _custProperty.PropPath;
                    int devPropIndex = _custProperty.PropPath.IndexOf("CustomDeviceProperties");
                    modulePropPath = modulePropPath.Substring(devPropIndex);
                    var moduleProp = CommsConfigReader.GetJTokenByPathNoJArray(devContent, modulePropPath);

                    if (null != moduleProp)
                    {
                        var moduleArr = (JArray)moduleProp;
                       
                        var slotNumbers = new List<int>();
                        foreach (DataGridViewRow dr in _propDataGrid.SelectedRows)
                        {
                            slotNumbers.Add(dr.Index);
                        }     
                        // Indices are sorted, then removed from highest to lowest so earlier
                        // removals don't shift pending ones. With rows 1 and 3 selected, 3 goes
                        // first; removing 1 first would turn old entry 3 into entry 2 and delete
                        // the wrong entry.
                        slotNumbers.Sort();
                        for (int i = slotNumbers.Count - 1; i >= 0; i--)
                        {
                            moduleArr.RemoveAt(slotNumbers[i]);   
                        }
                        
                        string moduleStr = rootObj.ToString();
                        CommsConfigWriter.CurCommsconfig = moduleStr;
                        // Rebuilding keeps rows lined up with the shortened array.
                        SetupCustomProperties();
                    }
                }
            }
            
        }

        private void _propDataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridViewCell defaultCell = _propDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            CellValidating(e, defaultCell);
        }

        /// <summary>
        /// Checks only cells that have a descriptor in Tag. Min and Max come from the descriptor as
        /// ints; when they are missing, the range is 0 to int.MaxValue. Setting Cancel keeps the
        /// user in the cell, and the editor text goes back to the cell's stored value when that
        /// value is not empty.
        /// </summary>
        private void CellValidating(DataGridViewCellValidatingEventArgs e, DataGridViewCell curCell)
        {
            if(curCell.Tag != null)
            {
                object eValue = e.FormattedValue;
                string eValueStr = eValue.ToString();
                var custProperty = curCell.Tag as CommXmlParser.CustPropDesc;
                int minVal = 0;
                int maxVal = int.MaxValue;

                if (!string.IsNullOrEmpty(custProperty.MinValue))
                {
                    minVal = int.Parse(custProperty.MinValue);
                }

                if (!string.IsNullOrEmpty(custProperty.MaxValue))
                {
                    maxVal = int.Parse(custProperty.MaxValue);
                }

                //check data type
                if (CommXmlParser.EnumValueType.XS_STRING == custProperty.ValueType)
                {
                    // For strings the limits apply to length: with Min 1 and Max 8, an empty
                    // string gives the too-short message and nine characters give the too-long
                    // one.
                    int eValueLen = eValueStr.Length;
                    if (eValueLen < minVal || eValueLen > maxVal)
                    {
                        var msg = string.Format(PVcSettingsPkgStrRes.InvalidStringLengthSmallerThanMinMessage, custProperty.DispName, minVal, maxVal);
                        if (eValueLen > maxVal)
                        {
                            msg = string.Format(PVcSettingsPkgStrRes.InvalidStringLengthLargerThanMaxMessage, custProperty.DispName, minVal, maxVal);
                        }
                        MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        if (null != curCell.Value)
                        {
                            string originalValueStr = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(originalValueStr))
                            {
                                _propDataGrid.EditingControl.Text = originalValueStr;
                            }
                        }
                        e.Cancel = true;
                        return;
                    }
                }
                else if (custProperty.ValueType == CommXmlParser.EnumValueType.XS_UNSIGNEDINT)
                {
                    int eValueInt;
                    // Whole numbers are parsed as int and range-checked: with Min 1 and Max 30,
                    // "31" and "abc" are both rejected with the same message.
                    bool isOK = int.TryParse(eValueStr, out eValueInt);
                    bool isCurInputInvalid = true;
                    if (isOK && (eValueInt >= minVal && eValueInt <= maxVal))
                    {
                        isCurInputInvalid = false;
                    }

                    if (isCurInputInvalid)
                    {
                        var msg = string.Format(PVcSettingsPkgStrRes.InvlidWholeNumberMessage, custProperty.DispName, eValue, minVal, maxVal);
                        MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (null != curCell.Value)
                        {
                            string originalValueStr = curCell.Value.ToString();
                            if (!string.IsNullOrEmpty(originalValueStr))
                            {
                                _propDataGrid.EditingControl.Text = originalValueStr;
                            }
                        }
                        e.Cancel = true;
                    }

                    // The uniqueness check uses the parsed number, so a typed "07" is compared as
                    // "7" against the other rows' slot text.
                    if (curCell.ColumnIndex == 0 || custProperty.Name == "Slot")
                    {
                        bool isInputValueIsUnique = IsCurInputUnique(eValueInt, curCell.RowIndex);
                        if (!isInputValueIsUnique)
                        {
                            var msg = string.Format(PVcSettingsPkgStrRes.ValueMustUniqueMessage, custProperty.DispName, eValueInt);
                            MessageBox.Show(msg, PVcSettingsPkgStrRes.ValidationWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            if (null != curCell.Value)
                            {
                                string originalValueStr = curCell.Value.ToString();
                                if (!string.IsNullOrEmpty(originalValueStr) && null != _propDataGrid.EditingControl)
                                {
                                    _propDataGrid.EditingControl.Text = originalValueStr;
                                }

                            }
                            e.Cancel = true;
                        }
                    }                  
                }                
            }
        }

        private void _propDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on the row header of a data row (column index -1) updates Delete's enabled
            // state from the current selection.
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                _btnDelete.Enabled = _propDataGrid.SelectedRows.Count > 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes and positions come from the form's resource file through ApplyResources. It
        /// connects the three grid events and the three button handlers. With no control box, the
        /// Close button is the visible way out, and its handler is where empty-slot entries are
        /// removed.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustGridPropertyDlg));
            this._propDataGrid = new DataGridView();
            this._btnAdd = new Button();
            this._btnDelete = new Button();
            this._btnClose = new Button();
            ((ISupportInitialize)(this._propDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _propDataGrid
            // 
            resources.ApplyResources(this._propDataGrid, "_propDataGrid");
            this._propDataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._propDataGrid.Name = "_propDataGrid";
            this._propDataGrid.RowTemplate.Height = 24;
            this._propDataGrid.CellValueChanged += new DataGridViewCellEventHandler(this._propDataGrid_CellValueChanged);
            this._propDataGrid.CellValidating += new DataGridViewCellValidatingEventHandler(this._propDataGrid_CellValidating);
            this._propDataGrid.CellClick += new DataGridViewCellEventHandler(this._propDataGrid_CellClick);
            // 
            // _btnAdd
            // 
            resources.ApplyResources(this._btnAdd, "_btnAdd");
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.UseVisualStyleBackColor = true;
            this._btnAdd.Click += new EventHandler(this._btnAdd_Click);
            // 
            // _btnDelete
            // 
            resources.ApplyResources(this._btnDelete, "_btnDelete");
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.UseVisualStyleBackColor = true;
            this._btnDelete.Click += new EventHandler(this._btnDelete_Click);
            // 
            // _btnClose
            // 
            resources.ApplyResources(this._btnClose, "_btnClose");
            this._btnClose.Name = "_btnClose";
            this._btnClose.UseVisualStyleBackColor = true;
            this._btnClose.Click += new EventHandler(this._btnClose_Click);
            // 
            // CustGridPropertyDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this._btnClose);
            this.Controls.Add(this._btnDelete);
            this.Controls.Add(this._btnAdd);
            this.Controls.Add(this._propDataGrid);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustGridPropertyDlg";
            this.ShowIcon = false;
            ((ISupportInitialize)(this._propDataGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
