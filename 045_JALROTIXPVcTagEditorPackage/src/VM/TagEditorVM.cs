/*
 * Keeps the tag editor's external, memory and system tags and its global connections in Windows
 * Forms binding lists that mirror the runtime tag manager service. InitRuntimeService fetches that
 * service and loads the tags, and InitGlobalConns then loads connections through it. Each add,
 * delete or import on external or memory tags goes to the runtime first and changes the bound list
 * only if the runtime accepts. Every accepted change is pushed onto a per-kind undo stack as an
 * UndoableActions group. Undo and redo replay these groups against the runtime and the lists.
 * Conversion helpers translate between runtime tag objects and view-model tags, mapping access
 * strings to codes and filling missing limits with defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.CommonLibrary.Runtime;
using System.ComponentModel;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using Microsoft.VisualStudio.Shell;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.PVcSettingsPackage;


namespace JALROTIX.PVcTagEditorPackage.VM
{
    /// <summary>
    /// Signature of the TagPropertyChanged event on VMExtTag and VMMemTag; the handlers below read
    /// PropertyName and OldValue from the arguments to record an undoable property change.
    /// </summary>
    public delegate void TagPropertyChangedEventHandler(object sender, TagPropertyChangedEventArgs e);

    /// <summary>
    /// Holds one binding source and list per tag kind, plus separate undo and redo stacks for
    /// external and memory tags; system tags and global connections have no undo history here.
    /// </summary>
    public class TagEditorVM : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Each binding source wraps the list declared after it, as set in the constructor, and
        /// adds call MoveLast on the source so the newest row becomes current.
        /// </summary>
        private BindingSource _extTagBinding = new BindingSource();
        private BindingListView<VMExtTag> _extTags = new BindingListView<VMExtTag>();

        private BindingSource _memTagBinding = new BindingSource();
        private BindingListView<VMMemTag> _memTags = new BindingListView<VMMemTag>();

        private BindingSource _sysTagBinding = new BindingSource(); 
        /// <summary>
        /// System tags use a plain BindingList and are added only in InitRuntimeService; no method
        /// here edits or removes them.
        /// </summary>
        private BindingList<VMSysTag> _sysTags = new BindingList<VMSysTag>();       

        private BindingSource _globalConnBinding = new BindingSource();
        private BindingListView<VMGlobalConn> _globalConns = new BindingListView<VMGlobalConn>();

        /// <summary>
        /// InitGlobalConns replaces this whole list, with an empty string at index 0 ahead of the
        /// runtime tag names.
        /// </summary>
        private BindingList<string> _connTagNames = new BindingList<string>();
        /// <summary>
        /// Local copy of the runtime's global connection update rate, read in InitGlobalConns and
        /// written by the GlobalConnectionUpdateRate setter.
        /// </summary>
        private int _globalConnUpdateRate;

        /// <summary>
        /// External-tag history; each entry is one group of actions that is undone or redone as a
        /// unit, and every new edit clears the redo stack.
        /// </summary>
        private Stack<UndoableActions> _etUndoStack = new Stack<UndoableActions>();
        private Stack<UndoableActions> _etRedoStack = new Stack<UndoableActions>();

        /// <summary>
        /// Memory-tag history, kept apart from the external-tag stacks so undo in one grid never
        /// touches the other.
        /// </summary>
        private Stack<UndoableActions> _mtUndoStack = new Stack<UndoableActions>();
        private Stack<UndoableActions> _mtRedoStack = new Stack<UndoableActions>();
        // Set while undo or redo applies property values: restoring an external tag's type turns
        // scaling off through its setter, and that change is not a new edit that clears redo.
        private bool _replayingChanges;

        /// <summary>
        /// Stays null until InitRuntimeService finds the service; the create, delete and
        /// global-connection methods use it without checking.
        /// </summary>
        private IPVcTagManager _tagService;

        /// <summary>
        /// Filled in the constructor with the Read, Write and ReadWrite strings that the
        /// conversions compare against when mapping to the runtime access codes 1, 2 and 3.
        /// </summary>
        private List<string> _accessType = new List<string>();

        /// <summary>
        /// Filled in place by RefreshControllersList, so a reference taken from Controllers keeps
        /// seeing later refreshes.
        /// </summary>
        private List<string> m_Controllers = new List<string>();
        #endregion
        public List<string> Controllers
        {
            get
            {
                return m_Controllers;
            }
        }
        /// <summary>
        /// Reloads the controller names from the settings service; the list is cleared first, so it
        /// ends up empty when the service cannot be found.
        /// </summary>
        public void RefreshControllersList()
        {
            m_Controllers.Clear();
            ISettingsService settingsService = Package.GetGlobalService(typeof(SSettingsService)) as ISettingsService;
            if (null != settingsService)
            {
                List<string> deviceCache;
                // The items are copied one by one rather than the returned list kept, so the
                // m_Controllers object stays the same.
                settingsService.GetCurrentControllerList(out deviceCache);
                foreach (var item in deviceCache)
                {
                    m_Controllers.Add(item);
                }
            }
        }
        /// <summary>
        /// True only when the project organisation service exists and reports the DEVICEEDITOR
        /// shell environment; a missing service gives false.
        /// </summary>
        public bool IsCCWRunning
        {
            get
            {
                IPVcPrjOrgService projOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (null != projOrgService && projOrgService.GetPVcShellEnvironment() == PVcShellEnvironment.DEVICEEDITOR)
                {
                    return true;
                }
                return false;
            }
        }

        #region Constructors
		/// <summary>
		/// Sets each binding source's DataSource to its list before wiring handlers, so the list is
		/// in place when the first events arrive; controllers are loaded last.
		/// </summary>
		public TagEditorVM()
        {
            _accessType.Add(PVcTagEditorPkgStrRes.Read);
            _accessType.Add(PVcTagEditorPkgStrRes.Write);
            _accessType.Add(PVcTagEditorPkgStrRes.ReadWrite);
            
            _extTagBinding.DataSource = _extTags;
            _sysTagBinding.DataSource = _sysTags;
            _memTagBinding.DataSource = _memTags;
            _globalConnBinding.DataSource = _globalConns;

            setupEventHandler();
            RefreshControllersList();
        }

        #endregion

        private static Dictionary<string, string> _globalConnCaptionLookup;
        /// <summary>
        /// Maps the runtime's fixed English captions for global connections to resource keys;
        /// ConvertToVMGlobalConn shows a localized caption for a mapped caption and an empty
        /// caption for any other.
        /// </summary>
        static TagEditorVM()
        {
            _globalConnCaptionLookup = new Dictionary<string, string>();
            _globalConnCaptionLookup.Add("System Clock - Year", "GC_SystemClockYear");
            _globalConnCaptionLookup.Add("System Clock - Month", "GC_SystemClockMonth");
            _globalConnCaptionLookup.Add("System Clock - Day", "GC_SystemClockDay");
            _globalConnCaptionLookup.Add("System Clock - Hour", "GC_SystemClockHour");
            _globalConnCaptionLookup.Add("System Clock - Minute", "GC_SystemClockMinute");
            _globalConnCaptionLookup.Add("System Clock - Second", "GC_SystemClockSecond");

            _globalConnCaptionLookup.Add("Short Date", "GC_ShortDate");
            _globalConnCaptionLookup.Add("Long Date", "GC_LongDate");

            _globalConnCaptionLookup.Add("Current Screen Number", "GC_CurrentScreenNumber");
            _globalConnCaptionLookup.Add("Language", "GC_Language");
            _globalConnCaptionLookup.Add("Screen Saver Control", "GC_ScreenSaverControl");
            _globalConnCaptionLookup.Add("LCD Brightness", "GC_LCDBrightness");
            _globalConnCaptionLookup.Add("Current User", "GC_CurrentUser");
            _globalConnCaptionLookup.Add("Idle Timeout", "GC_IdleTimeout");

            _globalConnCaptionLookup.Add("RAM Size", "GC_RAMSize");
            _globalConnCaptionLookup.Add("Free Storage Memory", "GC_FreeStorageMemory");
            _globalConnCaptionLookup.Add("Free Application Memory", "GC_FreeApplicationMemory");

            _globalConnCaptionLookup.Add("Acknowledge All Alarms", "GC_AcknowledgeAllAlarms");
            _globalConnCaptionLookup.Add("Clear All Alarms", "GC_ClearAllAlarms");
            _globalConnCaptionLookup.Add("Clear All Alarms Status", "GC_ClearAllAlarmsStatus");
            
        }

        /// <summary>
        /// Looks up the runtime tag manager and copies its external, memory and system tags into
        /// the bound lists, attaching change handlers to external and memory tags so later edits
        /// reach their undo stacks.
        /// </summary>
        public void InitRuntimeService()
        {
            // init runtime service
            IPVcTagManager tagService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;
            // Without the service nothing is loaded and _tagService stays null, so later calls
            // that use it must not run.
            if (null == tagService)
            {
                return;
            }
            _tagService = tagService;

            // init external tags
            List<ExternalTag> externalTags = new List<ExternalTag>();
            _tagService.GetExternalTags(out externalTags);
            foreach (ExternalTag rtTag in externalTags)
            {
                VMExtTag vmTag = ConvertToVMExtTag(rtTag);
                // Attaching the handler makes every later edit of this tag push a property-change
                // group onto the external undo stack.
                vmTag.TagPropertyChanged += new TagPropertyChangedEventHandler(tag_PropertyChanged);
                _extTags.Add(vmTag);
                // MoveLast after each add leaves the last loaded tag as the current row.
                _extTagBinding.MoveLast();
            }

            // init memory tags
            List<MemoryTag> memoryTags = new List<MemoryTag>();
            _tagService.GetMemoryTags(out memoryTags);
            foreach (MemoryTag rtTag in memoryTags)
            {
                VMMemTag vmTag = ConvertToVMMemTag(rtTag);
                vmTag.TagPropertyChanged += new TagPropertyChangedEventHandler(memTag_PropertyChanged);
                _memTags.Add(vmTag);
                _memTagBinding.MoveLast();
            }

            // init system tags
            List<SystemTag> systemTags = new List<SystemTag>();
            _tagService.GetSystemTags(out systemTags);
            foreach (SystemTag sysTag in systemTags)
            {
                string name = sysTag.Name;
                string description = sysTag.Description;
                string accessType = PVcTagEditorPkgStrRes.Read;
                // Runtime access code 3 becomes ReadWrite and 2 becomes Write; every other code,
                // including 1, stays Read.
                if (sysTag.AccessType == 3)
                {
                    accessType = PVcTagEditorPkgStrRes.ReadWrite;
                }
                else if (sysTag.AccessType == 2)
                {
                    accessType = PVcTagEditorPkgStrRes.Write;
                }
               
                VMSysTag vmTag = new VMSysTag(name, accessType, GetSystemTagDescription(name));
                _sysTags.Add(vmTag);
            }           
        }

        /// <summary>
        /// Reloads global connections, the tag names they can use and the update rate; it uses
        /// _tagService directly, so InitRuntimeService must have found the service first.
        /// </summary>
        public void InitGlobalConns()
        {
            // init global conn
                List<GlobalConnection> connList = new List<GlobalConnection>();
                _tagService.GetGlobalConnections(out connList);
                // Clearing first lets this method be called again without duplicating connections.
                _globalConns.Clear();
                foreach (GlobalConnection conn in connList)
                {
                    VMGlobalConn vmConn = ConvertToVMGlobalConn(conn);
                    _globalConns.Add(vmConn);
                }

                // init global conn tags
                List<string> connTagNames = new List<string>();
                _tagService.GetAllTagNames(out connTagNames);
                // The leading empty string gives the connection tag choices a blank entry; a
                // runtime with no tags gives a one-item list holding just that entry.
                connTagNames.Insert(0, "");
                // A new list object is assigned, so code still holding the previous
                // GlobalConnectionTags list does not see these names.
                GlobalConnectionTags = new BindingList<string>(connTagNames);

                // init global conn update rate
                int connUpdateRate;
                _tagService.GetGlobalConnUpdateRate(out connUpdateRate);
                _globalConnUpdateRate = connUpdateRate;
        }

        #region Private Method
        /// <summary>
        /// Builds the resource key by dropping the name's first character and appending
        /// _Description, so a name such as xAbc looks up Abc_Description; an empty name makes
        /// Substring(1) throw.
        /// </summary>
        private string GetSystemTagDescription(String systemTag)
        {
            string sysTagDesc = string.Empty;
            string res_key = systemTag.Substring(1);
            res_key += "_Description";
            sysTagDesc = ResourceHelper.GetString(typeof(PVcTagEditorPkgStrRes), res_key);
            return sysTagDesc;
        }        
        #endregion


        #region Events Handling
        /// <summary>
        /// Only the external-tag binding source is wired here; the memory, system and
        /// global-connection sources get no handlers.
        /// </summary>
        private void setupEventHandler()
        {
            _extTagBinding.BindingComplete += new BindingCompleteEventHandler(bs_BindingComplete);
            _extTagBinding.DataSourceChanged += new EventHandler(bs_DataSourceChanged);
            _extTagBinding.ListChanged += new ListChangedEventHandler(bs_ListChanged);
        }
        #endregion

        private void bs_PositionChanged(object sender, EventArgs e)
        {
        }
  
        private void bs_ListChanged(object sender, ListChangedEventArgs e)
        {
            ListChangedType type = e.ListChangedType;                        
        }        

        private void bs_DataSourceChanged(object sender, EventArgs e)
        {
        }

        private void bs_DataMemberChanged(object sender, EventArgs e)
        {
        }

        private void bs_DataError(object sender, BindingManagerDataErrorEventArgs e)
        {
        }
 
        private void bs_CurrentItemChanged(object sender, EventArgs e)
        {
        }

        private void bs_CurrentChanged(object sender, EventArgs e)
        {
        }

        private void bs_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
        }

        private void bs_AddingNew(object sender, AddingNewEventArgs e)
        {
        }

        /// <summary>
        /// Binding source for the external-tag grid.
        /// </summary>
        public BindingSource Source
        {
            get { return _extTagBinding; }
        }

        public BindingSource MemoryTagBindingSource
        {
            get { return _memTagBinding; }
        }

        public BindingSource SystemTagBindingSource
        {
            get { return _sysTagBinding; }
        }

        public BindingListView<VMExtTag> ExternalTags
        {
            get { return _extTags; }
        }

        public BindingListView<VMMemTag> MemoryTags
        {
            get { return _memTags; }
        }

        public BindingSource GlobalConnBindingSource
        {
            get { return _globalConnBinding; }
        }

        /// <summary>
        /// The setter only swaps the list reference; InitGlobalConns is the caller here.
        /// </summary>
        public BindingList<string> GlobalConnectionTags
        {
            get { return _connTagNames; }
            set { _connTagNames = value; }
        }

        public int GlobalConnectionUpdateRate
        {
            get { return _globalConnUpdateRate; }
            // The field takes the new value before the runtime is asked, so when the runtime
            // rejects it the field keeps the rejected value and the exception carries the
            // InvalidValue message.
            set 
            {
                _globalConnUpdateRate = value;
                if (!_tagService.SetGlobalConnUpdateRate(value))
                {
                    throw new Exception(PVcTagEditorPkgStrRes.InvalidValue);
                }
            }
        }
       
        /// <summary>
        /// Creates a default tag in the runtime, appends it, selects it and records a single-item
        /// add group; when the runtime refuses, nothing is added and the stacks are left untouched.
        /// </summary>
        public void AddVMExtTag()
        {
            VMExtTag vmTag = CreateExternalTag();
            if (null == vmTag)
            {
                return;
            }
            _extTags.Add(vmTag);
            _extTagBinding.MoveLast();
            vmTag.TagPropertyChanged += new TagPropertyChangedEventHandler(tag_PropertyChanged);

            // A group of one add, so one undo removes exactly this tag.
            UndoableAction action = new UndoableAction(vmTag, "add new external tag");
            UndoableActions actions = new UndoableActions(ActionType.ItemAdd);
            actions.Add(action);
            _etUndoStack.Push(actions);
            // A new edit drops every redo entry, since they were based on a state that no longer
            // holds.
            _etRedoStack.Clear();
        }

        /// <summary>
        /// Creates each given tag in the runtime and appends those it accepts, stopping once the
        /// list holds kTagLimit tags; all accepted tags form one add group, which is pushed even
        /// when none were accepted.
        /// </summary>
        public void AddVMExtTags(List<VMExtTag> extTags)
        {
            UndoableActions actions = new UndoableActions(ActionType.ItemAdd);

            foreach (VMExtTag vmTag in extTags)
            {
                if (_extTags.Count >= VMExtTag.kTagLimit)
                {
                    break;
                }

                // CreateExternalTag writes the runtime id and possibly a changed name into vmTag,
                // so the object added to the list already matches the runtime.
                if (CreateExternalTag(vmTag))
                {
                    _extTags.Add(vmTag);
                    _extTagBinding.MoveLast();
                    vmTag.TagPropertyChanged += new TagPropertyChangedEventHandler(tag_PropertyChanged);

                    UndoableAction action = new UndoableAction(vmTag, "add new external tag");
                    actions.Add(action);
                }
            }
            _etUndoStack.Push(actions);
            _etRedoStack.Clear();
        }

        /// <summary>
        /// Turns rows of text fields into tags with GetRawExtTag and hands them to AddVMExtTags,
        /// which creates them in the runtime and records them as one undoable add.
        /// </summary>
        public void AddVMRawExtTags(List<List<string>> rawExtTags)
        {
            List<VMExtTag> importedTags = new List<VMExtTag>();
            foreach (List<string> rawExtTag in rawExtTags)
            {                
                // This loop does not add to _extTags, so the check only stops the import when the
                // list is already at the limit; AddVMExtTags checks the count again as tags are
                // created.
                if (_extTags.Count >= VMExtTag.kTagLimit)
                {
                    break;
                }

                VMExtTag vmTag = GetRawExtTag(rawExtTag);            
                importedTags.Add(vmTag);
            }
            AddVMExtTags(importedTags);
        }

        /// <summary>
        /// Parses one text row into a tag with id 0, keeping a default for each missing or invalid
        /// field; the real id comes later from CreateExternalTag.
        /// </summary>
        private VMExtTag GetRawExtTag(List<string> rawTag)
        {
            // Columns are, in order: name, type, address, controller, description, min, max,
            // access, update rate, scaling, raw min, raw max, scaled min, scaled max; any columns
            // past these 14 are ignored.
            int maxTags = 14;

            int tagFields = (rawTag.Count > maxTags) ? maxTags : rawTag.Count;
            string _name = "";
            DataType _type = DataType.int16;
            string _controller = "";
            string _address = "";
            string _description = "";
            string _accessType = PVcTagEditorPkgStrRes.ReadWrite;
            int _updateRate = 500;
            bool _scaling = false;

            // Defaults match an int16 tag with ReadWrite access, a 500 update rate and no scaling;
            // a row with only a name keeps all of them.
            double _min = DataTypes.GetMin(_type);

            double _max = DataTypes.GetMax(_type);

            float _rawMin = 1.0F;
            float _rawMax = 2.0F;
            float _scaledMin = 1.0F;
            float _scaledMax = 2.0F;

            // The type column comes before the min, max and scaling columns, so those are checked
            // against the type already parsed.
            for (int i = 0; i < tagFields; i++)
            {
                string field = rawTag[i];

                if (i == 0)
                {
                    _name = field;
                    continue;
                }
                if (i == 1)
                {
                    // An unknown type description falls back to int16, and the limits are reset to
                    // that type's full range before columns 5 and 6 can narrow them.
                    _type = DataTypes.FromDesc(field);
                    if (_type == DataType.unknown)
                    {
                        _type = DataType.int16;
                    }

                    _min = DataTypes.GetMin(_type);
                    _max = DataTypes.GetMax(_type);

                    continue;
                }
                if (i == 2)
                {
                    _address = field;
                    continue;
                }
                if (i == 3)
                {
                    _controller = field;
                    continue;
                }
                if (i == 4)
                {
                    _description = field;
                    continue;
                }
                if (i == 5)
                {
                    // Boolean and String tags have no numeric range, so their min and max columns
                    // are skipped.
                    if (_type == DataType.Boolean || _type == DataType.String)
                    {
                        continue;
                    }

                    _min = GetValidMin(_type, field);
                    continue;
                }
                if(i == 6)
                {
                    if (_type == DataType.Boolean || _type == DataType.String)
                    {
                        continue;
                    }

                    _max = GetValidMax(_type, field);
                    continue;
                }
                if (i == 7)
                {
                    // Only the exact Read, Write or ReadWrite strings are accepted; any other text
                    // leaves ReadWrite.
                    if (field == PVcTagEditorPkgStrRes.Read || field == PVcTagEditorPkgStrRes.Write || field == PVcTagEditorPkgStrRes.ReadWrite)
                    {
                        _accessType = field;
                    }
                    continue;
                }
                if(i == 8)
                {
                    int rate;
                    // Rates above 360000 are capped, for example 500000 becomes 360000; text that
                    // does not parse keeps 500, and smaller numbers, including zero and negatives,
                    // are taken as they are.
                    if (int.TryParse(field, out rate))
                    {
                        if (rate > 360000)
                        {
                            _updateRate = 360000;
                        }
                        else
                        {
                            _updateRate = rate;
                        }
                    }
                    continue;
                }
                if (i == 9)
                {
                    // Boolean and String tags are never scaled, whatever the column says; for
                    // other types text that is not a bool keeps scaling off.
                    if (_type == DataType.Boolean || _type == DataType.String)
                    {
                        _scaling = false;
                    }
                    else
                    {
                        bool scale;
                        if (bool.TryParse(field, out scale))
                        {
                            _scaling = scale;
                        }                        
                    }
                    continue;
                }
                if (i == 10)
                {
                    float min;
                    if (float.TryParse(field, out min))
                    {
                        // Raw and scaled limits are taken only when scaling was turned on in
                        // column 9; otherwise the 1.0 and 2.0 defaults stay.
                        if (_scaling)
                        {
                            _rawMin = min;
                        }
                    }
                    continue;
                }
                if (i == 11)
                {
                    float max;
                    if (float.TryParse(field, out max))
                    {
                        if (_scaling)
                        {
                            _rawMax = max;
                        }
                    }
                    continue;
                }
                if (i == 12)
                {
                    float min;
                    if (float.TryParse(field, out min))
                    {
                        if (_scaling)
                        {
                            _scaledMin = min;
                        }
                    }
                    continue;
                }
                if (i == 13)
                {
                    float max;
                    if (float.TryParse(field, out max))
                    {
                        if (_scaling)
                        {
                            _scaledMax = max;
                        }
                    }
                    continue;
                }
            }

            // The constructor takes the controller before the address, while the columns give the
            // address first.
            VMExtTag importedTag = new VMExtTag(0, _name, _type, _controller, _address, _description, _accessType, _updateRate, _scaling, _min, _max, _rawMin, _rawMax, _scaledMin, _scaledMax);
            return importedTag;
        }

        /// <summary>
        /// Returns the parsed minimum when it lies within the type's range and otherwise the type's
        /// own minimum; text that does not parse also gives the type minimum.
        /// </summary>
        private double GetValidMin(DataType dataType, string input)
        {
            double rtMin;
            if (double.TryParse(input, out rtMin))
            {
                double min = DataTypes.GetMin(dataType);
                double max = DataTypes.GetMax(dataType);
                if (rtMin < min || rtMin > max)
                {
                    rtMin = DataTypes.GetMin(dataType);
                }
            }
            else
            {
                rtMin = DataTypes.GetMin(dataType);
            }            
            return rtMin;
        }
        /// <summary>
        /// Mirror of GetValidMin: an out-of-range or unparsable maximum gives the type's own
        /// maximum.
        /// </summary>
        private double GetValidMax(DataType dataType, string input)
        {
            double rtMax;
            if (double.TryParse(input, out rtMax))
            {
                double min = DataTypes.GetMin(dataType);
                double max = DataTypes.GetMax(dataType);
                if (rtMax < min || rtMax > max)
                {
                    rtMax = DataTypes.GetMax(dataType);
                }
            }
            else
            {
                rtMax = DataTypes.GetMax(dataType);
            }            
            return rtMax;
        }

        /// <summary>
        /// Sends the ids of all given tags to the runtime in one call and removes from the list
        /// only those it reports as deleted.
        /// </summary>
        public void DeleteVMExtTag(List<VMExtTag> tags)
        {
            List<int> ids = new List<int>();
            foreach (VMExtTag tag in tags)
            {
                ids.Add(tag.GetTagId());
            }

            // The result list is read by index against tags, so the runtime's answers must come
            // back in the order of the ids.
            List<bool> isDeleted = DeleteExternalTags(ids);

            UndoableActions undoActions = new UndoableActions(ActionType.ItemRemove);
            for (int i = 0; i < isDeleted.Count; i++)
            {
                if (isDeleted[i])
                {
                    _extTags.Remove(tags[i]);

                    UndoableAction action = new UndoableAction(tags[i], "delete tag");                    
                    undoActions.Add(action);
                }
            }
            
            // The remove group is pushed even when no tag was deleted, in which case a later undo
            // pops an empty group.
            _etUndoStack.Push(undoActions);
            _etRedoStack.Clear();
        }

        /// <summary>
        /// Records one external-tag property change as its own group with the old value, so each
        /// undo reverts one change.
        /// </summary>
        private void tag_PropertyChanged(object sender, TagPropertyChangedEventArgs e)
        {
            VMExtTag target = (VMExtTag)sender;
            UndoableAction action = new UndoableAction(target, "property change", e.PropertyName, e.OldValue);
            UndoableActions actions = new UndoableActions(ActionType.ItemChange);
            actions.Add(action);
            _etUndoStack.Push(actions);
            // During undo or redo replay the redo stack must survive; only a change made by the
            // user clears it.
            if (!_replayingChanges)
            {
                _etRedoStack.Clear();
            }
        }

        /// <summary>
        /// Memory-tag counterpart of tag_PropertyChanged; it does not check _replayingChanges and
        /// always clears the memory redo stack.
        /// </summary>
        private void memTag_PropertyChanged(object sender, TagPropertyChangedEventArgs e)
        {
            VMMemTag target = (VMMemTag)sender;
            UndoableAction action = new UndoableAction(target, "property change", e.PropertyName, e.OldValue);
            UndoableActions actions = new UndoableActions(ActionType.ItemChange);
            actions.Add(action);
            _mtUndoStack.Push(actions);
            _mtRedoStack.Clear();
        }

        /// <summary>
        /// Creates a default memory tag in the runtime and records it as a single-item add group; a
        /// refused create adds nothing.
        /// </summary>
        public void AddVMMemTag()
        {
            VMMemTag vmTag = CreateMemoryTag();
            if (null == vmTag)
            {
                return;
            }
            _memTags.Add(vmTag);
            _memTagBinding.MoveLast();
            vmTag.TagPropertyChanged += new TagPropertyChangedEventHandler(memTag_PropertyChanged);

            UndoableAction action = new UndoableAction(vmTag, "add new memory tag");
            UndoableActions actions = new UndoableActions(ActionType.ItemAdd);
            actions.Add(action);
            _mtUndoStack.Push(actions);
            _mtRedoStack.Clear();
        }

        /// <summary>
        /// Like AddVMExtTags but for memory tags, capped by VMExtTag.kTagLimit; all accepted tags
        /// form one add group.
        /// </summary>
        public void AddVMMemTags(List<VMMemTag> memTags)
        {
            UndoableActions actions = new UndoableActions(ActionType.ItemAdd);
            foreach (VMMemTag vmTag in memTags)
            {
                if (_memTags.Count >= VMExtTag.kTagLimit)
                {
                    break;
                }

                if (CreateMemoryTag(vmTag))
                {
                    _memTags.Add(vmTag);
                    _memTagBinding.MoveLast();
                    vmTag.TagPropertyChanged += new TagPropertyChangedEventHandler(memTag_PropertyChanged);

                    UndoableAction action = new UndoableAction(vmTag, "add new memory tag");                    
                    actions.Add(action);
                }
            }
            _mtUndoStack.Push(actions);
            _mtRedoStack.Clear();
        }

        /// <summary>
        /// Parses each row with GetRawMemTag and adds the results through AddVMMemTags; as with
        /// external tags, the count is only rechecked there as tags are created.
        /// </summary>
        public void AddVMRawMemTags(List<List<string>> rawMemTags)
        {
            List<VMMemTag> importedTags = new List<VMMemTag>();
            foreach (List<string> rawMemTag in rawMemTags)
            {
                if (_memTags.Count >= VMExtTag.kTagLimit)
                {
                    break;
                }

                VMMemTag vmTag = GetRawMemTag(rawMemTag);
                importedTags.Add(vmTag);
            }
            AddVMMemTags(importedTags);
        }

        /// <summary>
        /// Columns are name, type, retentive, initial value and description; any columns past these
        /// five are ignored, and a missing column keeps its default.
        /// </summary>
        private VMMemTag GetRawMemTag(List<string> rawTag)
        {
            int maxTags = 5;

            int tagFields = (rawTag.Count > maxTags) ? maxTags : rawTag.Count;
            string _name = "";
            DataType _type = DataType.int16;
            bool _retentive = false;
            object _initialValue = null;

            string _description = "";

            for (int i = 0; i < tagFields; i++)
            {
                string field = rawTag[i];

                if (i == 0)
                {
                    _name = field;
                    continue;
                }
                if (i == 1)
                {
                    // The type is parsed before the initial value in column 3, which is converted
                    // according to it.
                    _type = DataTypes.FromDesc(field);
                    if (_type == DataType.unknown)
                    {
                        _type = DataType.int16;
                    }

                    continue;
                }
                if (i == 2)
                {
                    bool retentive;
                    if (bool.TryParse(field, out retentive))
                    {
                        _retentive = retentive;
                    }
                    
                    continue;
                }
                if (i == 3)
                {
                    // A row with fewer than four columns keeps a null initial value.
                    _initialValue = GetValidObjValue(_type, field);

                    continue;
                }
                if (i == 4)
                {
                    _description = field;
                    continue;
                }
            }

            // Id 0 is replaced by CreateMemoryTag once the runtime accepts the tag.
            VMMemTag importedTag = new VMMemTag(0, _name, _type, _retentive, _initialValue, _description);
            return importedTag;
        }

        /// <summary>
        /// Converts initial-value text to a value of the tag's type: Boolean gives a bool, with
        /// false for text that does not parse; String keeps the text; real gives a double; every
        /// other type gives a long.
        /// </summary>
        private object GetValidObjValue(DataType dataType, string input)
        {
            object value = null;
            if (dataType == DataType.Boolean)
            {
                value = false;
                bool rtValue;
                if (bool.TryParse(input, out rtValue))
                {
                    value = rtValue;
                }
            }
            else if (dataType == DataType.String)
            {
                value = input;
            }
            else if (dataType == DataType.real)
            {
                // A real value outside the type's range, or text that does not parse, becomes 0.
                double rtValue = 0;
                if (double.TryParse(input, out rtValue))
                {
                    double min = DataTypes.GetMin(dataType);
                    double max = DataTypes.GetMax(dataType);
                    if (rtValue < min || rtValue > max)
                    {
                        rtValue = 0;
                    }
                }
                value = rtValue;
            }
            else
            {
                // Integer types are parsed as long and checked against the type's range; any value
                // outside it, or text that does not parse, becomes 0, and the result is boxed as a
                // long whatever the tag's integer width.
                long rtValue = 0;
                if (long.TryParse(input, out rtValue))
                {
                    double min = DataTypes.GetMin(dataType);
                    double max = DataTypes.GetMax(dataType);
                    if (rtValue < min || rtValue > max)
                    {
                        rtValue = 0;
                    }
                }                
                value = rtValue;
            }

            return value;
        }

        /// <summary>
        /// Same pattern as DeleteVMExtTag: ids go to the runtime in one call, results are matched
        /// to tags by index, and the group is pushed even when empty.
        /// </summary>
        public void DeleteVMMemTag(List<VMMemTag> tags)
        {
            List<int> ids = new List<int>();
            foreach (VMMemTag tag in tags)
            {
                ids.Add(tag.GetTagId());
            }

            List<bool> isDeleted = DeleteMemoryTags(ids);

            UndoableActions undoActions = new UndoableActions(ActionType.ItemRemove);
            for(int i = 0; i < isDeleted.Count; i++)
            {
                if (isDeleted[i])
                {
                    _memTags.Remove(tags[i]);
                    
                    UndoableAction action = new UndoableAction(tags[i], "delete tag");                   
                    undoActions.Add(action);
                }
            }                       

            _mtUndoStack.Push(undoActions);
            _mtRedoStack.Clear();
        }

        /// <summary>
        /// A new list copied from DataTypes.DescList on every read, so callers may change it
        /// without affecting the source.
        /// </summary>
        public List<string> ValidDataTypes
        {
            get
            {
                List<string> types = new List<string>(DataTypes.DescList);
                return types;
            }
        }       

        public List<string> ValidAccessTypes
        {
            get
            {
                return _accessType;
            }
        }
        #region Operation: Undo & Redo
        /// <summary>
        /// tagType must be exactly "ExternalTag" or "MemoryTag"; any other string gives false, and
        /// Undo and Redo do nothing for it.
        /// </summary>
        public bool CanUndo(string tagType)
        {
            bool undoability = false;
            if (tagType == "ExternalTag")
            {
                if (_etUndoStack.Count > 0)
                {
                    undoability = true;
                }
            }
            else if (tagType == "MemoryTag")
            {
                if (_mtUndoStack.Count > 0)
                {
                    undoability = true;
                }
            }

            return undoability;
        }

        public bool CanRedo(string tagType)
        {
            bool redoability = false;
            if (tagType == "ExternalTag")
            {
                if (_etRedoStack.Count > 0)
                {
                    redoability = true;
                }
            }
            else if (tagType == "MemoryTag")
            {
                if (_mtRedoStack.Count > 0)
                {
                    redoability = true;
                }
            }
            return redoability;
        }

        /// <summary>
        /// Routes to the shared undo routine with the stacks of the chosen tag kind.
        /// </summary>
        public void Undo(string tagType)
        {
            if (tagType == "ExternalTag")
            {
                UndoTagChanges(_etUndoStack, _etRedoStack);
            }
            else if (tagType == "MemoryTag")
            {
                UndoTagChanges(_mtUndoStack, _mtRedoStack);
            }
        }

        public void Redo(string tagType)
        {
            if (tagType == "ExternalTag")
            {
                RedoTagChanges(_etUndoStack, _etRedoStack);
            }
            else if (tagType == "MemoryTag")
            {
                RedoTagChanges(_mtUndoStack, _mtRedoStack);
            }
        }

        /// <summary>
        /// Each new edit clears the redo stack, so redo only replays changes undone since the
        /// last edit.
        /// </summary>
        public void UndoTagChanges(Stack<UndoableActions> undoStack, Stack<UndoableActions> redoStack)
        {
            // An empty stack is a no-op.
            if (undoStack.Count > 0)
            {
                UndoableActions actions = undoStack.Pop();
                switch (actions.Type)
                {
                    // Add and remove groups go to the redo stack unchanged, because the same tags
                    // are re-created or deleted again on redo.
                    case ActionType.ItemAdd:
                        UndoAdds(actions);
                        redoStack.Push(actions);
                        break;
                    case ActionType.ItemRemove:
                        UndoRemoves(actions);
                        redoStack.Push(actions);
                        break;
                    // Property changes go to the redo stack as a new group holding the values just
                    // replaced, so redo can restore them.
                    case ActionType.ItemChange:
                        UndoableActions redoActions = UndoPropertyChanges(actions);
                        redoStack.Push(redoActions);
                        break;
                }
            }
        }

        /// <summary>
        /// Redo mirrors undo: an add group re-creates its tags, a remove group deletes them again,
        /// and a change group is applied through UndoPropertyChanges.
        /// </summary>
        public void RedoTagChanges(Stack<UndoableActions> undoStack, Stack<UndoableActions> redoStack)
        {
            if (redoStack.Count > 0)
            {
                UndoableActions actions = redoStack.Pop();
                switch (actions.Type)
                {
                    case ActionType.ItemAdd:
                        RedoAdds(actions);
                        undoStack.Push(actions);
                        break;
                    case ActionType.ItemRemove:
                        RedoRemoves(actions);
                        undoStack.Push(actions);
                        break;
                    // The same routine serves both directions: it sets the stored values and
                    // returns a group of the values they replaced, which becomes the next undo
                    // entry.
                    case ActionType.ItemChange:
                        UndoableActions undoActions = UndoPropertyChanges(actions);
                        undoStack.Push(undoActions);
                        break;
                }
            }
        }

        /// <summary>
        /// Applies each stored value to its tag and collects the values each tag had before,
        /// building the group that reverses this step.
        /// </summary>
        private UndoableActions UndoPropertyChanges(UndoableActions actions)
        {
            UndoableActions opposingActions = new UndoableActions(ActionType.ItemChange);
            // While set, setter side effects that raise tag_PropertyChanged still push undo
            // entries but do not clear the redo stack.
            _replayingChanges = true;
            foreach (UndoableAction action in actions)
            {
                object newOldValue = UndoPropertyChange(action.Content, action.PropertyName, action.PropertyValue);
                UndoableAction opposingAction = new UndoableAction(action.Content, "property change", action.PropertyName, newOldValue);
                opposingActions.Add(opposingAction);
            }
            _replayingChanges = false;
            return opposingActions;
        }

        /// <summary>
        /// Writes the old value to the runtime first and to the view-model tag only if the runtime
        /// accepts it; on refusal the tag is unchanged and null is returned, and that null becomes
        /// the value stored in the reverse action.
        /// </summary>
        private object UndoPropertyChange(VMTagBase target, string propertyName, object oldValue)
        {
            object outputValue = null;
            // The service is looked up again here rather than taken from _tagService.
            IPVcTagManager tagService = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcTagManager;

            bool isSuccess = false;
            if (typeof(VMExtTag) == target.GetType())
            {
                // target.GetTagId() reads the tag's current id, so after a delete and re-create
                // the change goes to the id the runtime assigned most recently.
                isSuccess = tagService.SetExternalTagProperty(target.GetTagId(), propertyName, oldValue);
            }
            else if (typeof(VMMemTag) == target.GetType())
            {
                isSuccess = tagService.SetMemoryTagProperty(target.GetTagId(), propertyName, oldValue);
            }

            if (isSuccess)
            {
                outputValue = target.SetValue(propertyName, oldValue);
            }

            return outputValue;
        }

        private void UndoAdds(UndoableActions actions)
        {
            foreach (UndoableAction action in actions)
            {
                UndoAdd(action.Content);
            }
        }

        /// <summary>
        /// Deletes one tag in the runtime and removes it from its list if the runtime confirms; a
        /// null target does nothing.
        /// </summary>
        private void UndoAdd(VMTagBase target)
        {
            if (null == target)
            {
                return;
            }

            List<int> ids = new List<int>();
            ids.Add(target.GetTagId());

            if (typeof(VMExtTag) == target.GetType())
            {
                List<bool> isDeleted = DeleteExternalTags(ids);
                // One id was sent, so the single result is at index 0.
                if (isDeleted[0])
                {
                    _extTags.Remove((VMExtTag)target);
                }
            }
            if (typeof(VMMemTag) == target.GetType())
            {
                List<bool> isDeleted = DeleteMemoryTags(ids);
                if (isDeleted[0])
                {
                    _memTags.Remove((VMMemTag)target);
                }
            }
        }

        private void UndoRemoves(UndoableActions actions)
        {
            foreach (UndoableAction action in actions)
            {
                UndoRemove(action.Content);
            }            
        }

        /// <summary>
        /// Re-creates a deleted tag in the runtime and puts the same object back in its list;
        /// CreateExternalTag or CreateMemoryTag writes the new runtime id into it, so older actions
        /// that hold this object still point at the right tag.
        /// </summary>
        private void UndoRemove(VMTagBase target)
        {
            if (null == target)
            {
                return;
            }

            if (typeof(VMExtTag) == target.GetType())
            {
                if (CreateExternalTag((VMExtTag)target))
                {
                    // The change handler attached when the tag was first added is still on the
                    // object, so none is attached here.
                    _extTags.Add((VMExtTag)target);
                    _extTagBinding.MoveLast();
                }
            }
            else if (typeof(VMMemTag) == target.GetType())
            {
                if (CreateMemoryTag((VMMemTag)target))
                {
                    _memTags.Add((VMMemTag)target);
                    _memTagBinding.MoveLast();
                }
            }
            return;
        }


        private void RedoAdds(UndoableActions actions)
        {
            foreach (UndoableAction action in actions)
            {
                RedoAdd(action.Content);
            }
        }

        /// <summary>
        /// Redoing an add re-creates the tag, which is the same work as undoing a remove.
        /// </summary>
        private void RedoAdd(VMTagBase target)
        {
            UndoRemove(target);
        }

        private void RedoRemoves(UndoableActions actions)
        {
            foreach (UndoableAction action in actions)
            {
                RedoRemove(action.Content);
            }
        }

        /// <summary>
        /// Redoing a remove deletes the tag again, which is the same work as undoing an add.
        /// </summary>
        private void RedoRemove(VMTagBase target)
        {
            UndoAdd(target);
        }               

        #endregion

        #region Private Method for creating & deleting tags in Runtime

        /// <summary>
        /// Asks the runtime to add a tag named "new tag" and, on success, reads the stored tag back
        /// by its new id so the view model reflects whatever the runtime filled in.
        /// </summary>
        private VMExtTag CreateExternalTag()
        {
            ExternalTag extTag = new ExternalTag();
            extTag.Name = "new tag";

            int newlyCreatedTagId = 0;
            // AddVMExtTag checks the result for null, so a failed create here adds no tag there.
            bool result = _tagService.AddExternalTag(extTag, out newlyCreatedTagId);
            VMExtTag vmTag = null;
            if (result)
            {
                _tagService.GetExternalTag(newlyCreatedTagId, out extTag);
                vmTag = ConvertToVMExtTag(extTag);                
            }
            return vmTag;
        }

        /// <summary>
        /// Sends a copy of vmTag to the runtime and, on success, writes the new id and the
        /// runtime's name back into vmTag; it returns false when the runtime gives id 0.
        /// </summary>
        private bool CreateExternalTag(VMExtTag vmTag)
        {
            ExternalTag extTag = new ExternalTag();

           // Tag
            string _name = vmTag.Name;
            int _updateRate = vmTag.UpdateRate;            
            bool _scaling = vmTag.Scaling;
            // Access strings map to runtime codes: Write is 2, ReadWrite is 3, and anything else
            // is 1.
            int _accessType = 1;
            if (vmTag.AccessType == PVcTagEditorPkgStrRes.Write)
            {
                _accessType = 2;
            }
            else if (vmTag.AccessType == PVcTagEditorPkgStrRes.ReadWrite)
            {
                _accessType = 3;
            }
            string _address = vmTag.Address;
            string _controller = vmTag.Controller;
            string _description = vmTag.Description;
            float _rawMin = vmTag.RawMin;
            float _rawMax = vmTag.RawMax;
            float _scaledMin = vmTag.ScaledMin;
            float _scaledMax = vmTag.ScaledMax;
            DataType _type = DataTypes.FromDesc(vmTag.Type);

            int _dataType = DataTypes.GetRuntimeDataType(_type);
            double _minValue = vmTag.MinValue;
            double _maxValue = vmTag.MaxValue;


            extTag.Name = _name;

            extTag.UpdateRate = _updateRate;
            extTag.AccessType = _accessType;
            extTag.DataType = _dataType;
            // Boolean and String tags are sent with null limits and scaling off, whatever the view
            // model holds; other types send all limits and the scaling flag.
            if (_type == DataType.Boolean || _type == DataType.String)
            {
                extTag.MinValue = null;
                extTag.MaxValue = null;
                extTag.Scaling = false;
                extTag.RawMin = null;
                extTag.RawMax = null;
                extTag.ScaledMin = null;
                extTag.ScaledMax = null;
            }
            else
            {
                extTag.MinValue = _minValue;
                extTag.MaxValue = _maxValue;
                extTag.Scaling = _scaling;
                extTag.RawMin = _rawMin;
                extTag.RawMax = _rawMax;
                extTag.ScaledMin = _scaledMin;
                extTag.ScaledMax = _scaledMax;
            }
            extTag.Address = _address;
            extTag.Controller = _controller;
            extTag.Description = _description;


            // call run time service
            List<ExternalTag> inputTags = new List<ExternalTag>();
            inputTags.Add(extTag);

            List<int> resultTags = new List<int>();
            _tagService.AddExternalTags(inputTags, out resultTags);
            // One tag was sent, so its new id is the first result, and an id of 0 means the
            // runtime did not add it.
            int newlyCreatedTagId = resultTags[0];
            bool result = (0 != newlyCreatedTagId);
            if (result)
            {
                vmTag.SetTagId(newlyCreatedTagId);
                ExternalTag rtTag;
                _tagService.GetExternalTag(newlyCreatedTagId, out rtTag);
                if (vmTag.Name != rtTag.Name)
                {
                    vmTag.Name = rtTag.Name; // read back runtime for adjust tag Name just in case it was changed in runtime
                } 
                               
            }
            
            return result;            
        }

        /// <summary>
        /// Same pattern as the parameterless CreateExternalTag, starting from an empty name; a
        /// refused create gives null, which AddVMMemTag treats as nothing to add.
        /// </summary>
        private VMMemTag CreateMemoryTag()
        {
            MemoryTag memTag = new MemoryTag();           
            memTag.Name = "";

            int newlyCreatedTagId = 0;
            bool result = _tagService.AddMemoryTag(memTag, out newlyCreatedTagId);
            VMMemTag vmTag = null;
            if (result)
            {
                _tagService.GetMemoryTag(newlyCreatedTagId, out memTag);
                vmTag = ConvertToVMMemTag(memTag);
            }
            return vmTag;
        }

        /// <summary>
        /// Sends name, type, retentive flag, initial value and description; on success it stores
        /// the new id in vmTag and takes back the runtime's name if it differs.
        /// </summary>
        private bool CreateMemoryTag(VMMemTag vmTag)
        {
            MemoryTag memTag = new MemoryTag();            

           // Tag
            string _name = vmTag.Name;
            DataType _type = DataTypes.FromDesc(vmTag.Type);

            int _dataType = DataTypes.GetRuntimeDataType(_type);

            bool _retentive = vmTag.Retentive;
            object _initialValue = vmTag.InitialValue;


            memTag.Name = _name;

            memTag.Retentive = _retentive;
            memTag.DataType = _dataType;
            memTag.InitialValue = _initialValue;
            memTag.Description = vmTag.Description;            


            // call run time service
            List<MemoryTag> inputTags = new List<MemoryTag>();
            inputTags.Add(memTag);

            List<int> resultTags = new List<int>();
            _tagService.AddMemoryTags(inputTags, out resultTags);
            // As for external tags, a first result of 0 means the runtime refused the tag.
            int newlyCreatedTagId = resultTags[0];
            bool result = (0 != newlyCreatedTagId);
            if (result)
            {
                vmTag.SetTagId(newlyCreatedTagId);
                MemoryTag rtTag = null;
                _tagService.GetMemoryTag(newlyCreatedTagId, out rtTag);
                if (vmTag.Name != rtTag.Name)
                {
                    vmTag.Name = rtTag.Name; // read back runtime for adjust tag Name just in case it was changed in runtime
                } 
                
            }

            return result;
        }

        /// <summary>
        /// Builds a view-model tag from a runtime tag, mapping access codes 2 and 3 to Write and
        /// ReadWrite and anything else to Read.
        /// </summary>
        public VMExtTag ConvertToVMExtTag(ExternalTag extTag)
        {
               // Tag
            string _name = extTag.Name;
            int _updateRate = extTag.UpdateRate;            
            bool _scaling = extTag.Scaling;

            string _accessType = PVcTagEditorPkgStrRes.Read;
            if (extTag.AccessType == 2)
            {
                _accessType = PVcTagEditorPkgStrRes.Write;
            }
            else if (extTag.AccessType == 3)
            {
                _accessType = PVcTagEditorPkgStrRes.ReadWrite;
            }

            // Missing raw and scaled limits, as sent for Boolean and String tags, show as 0.
            float _rawMin = extTag.RawMin == null ? 0 : (float)extTag.RawMin;
            float _rawMax = extTag.RawMax == null ? 0 : (float)extTag.RawMax;
            float _scaledMin = extTag.ScaledMin == null ? 0 : (float)extTag.ScaledMin;
            float _scaledMax = extTag.ScaledMax == null ? 0 : (float)extTag.ScaledMax;
            int _dataType = extTag.DataType;
            DataType _type = DataTypes.GetDataType(_dataType);

            // Missing min and max values are replaced with full-range defaults for the runtime
            // type rather than 0.
            double _minValue = UpdateNullToDefaultValueForMin(extTag.MinValue, _dataType);
            double _maxValue = UpdateNullToDefaultValueForMax(extTag.MaxValue, _dataType);
            string _address = extTag.Address;
            string _controller = extTag.Controller;
            string _description = extTag.Description;

            int _tagId = extTag.Id;


            VMExtTag vmExtTag = new VMExtTag(_tagId, _name, _type, _controller, _address, _description, _accessType, _updateRate, _scaling,
            _minValue, _maxValue, _rawMin, _rawMax, _scaledMin, _scaledMax); 

            return vmExtTag;
        }

        /// <summary>
        /// Returns the given maximum when present; when null it picks the widest maximum for the
        /// type, for example 32767 for Int16 and 9999999.0 for Real, and 0 for any type not listed.
        /// </summary>
        private double UpdateNullToDefaultValueForMax(double? maxValueRT, int dataType)
        {
            double maxValueUI = (maxValueRT == null ? 0 : (double)maxValueRT);

            VarTypeEnum daType = (VarTypeEnum)dataType;

            if (maxValueRT == null)
            {

                switch (daType)
                {
                    case VarTypeEnum.Byte:
                        maxValueUI = 127;
                        break;
                    case VarTypeEnum.Int16:
                        maxValueUI = 32767;
                        break;
                    case VarTypeEnum.Int32:
                        maxValueUI = 2147483647;
                        break;
                    case VarTypeEnum.Unsigned8:
                        maxValueUI = 255;
                        break;
                    case VarTypeEnum.Unsigned16:
                        maxValueUI = 65535;
                        break;
                    case VarTypeEnum.Unsigned32:
                        maxValueUI = 4294967295;
                        break;
                    case VarTypeEnum.Real:
                        maxValueUI = 9999999.0;
                        break;
                    default:
                        maxValueUI = 0;
                        break;
                }
            }

            return maxValueUI;

        }

        /// <summary>
        /// Mirror of the maximum helper: a null minimum becomes, for example, -32768 for Int16, 0
        /// for the unsigned types and -9999999.0 for Real.
        /// </summary>
        private double UpdateNullToDefaultValueForMin(double? minValueRT, int dataType)
        {
            double minValueUI = (minValueRT == null ? 0 : (double)minValueRT);

            VarTypeEnum daType = (VarTypeEnum)dataType;

            if (minValueRT == null)
            {

                switch (daType)
                {
                    case VarTypeEnum.Byte:
                        minValueUI = -128;
                        break;
                    case VarTypeEnum.Int16:
                        minValueUI = -32768;
                        break;
                    case VarTypeEnum.Int32:
                        minValueUI = -2147483648;
                        break;
                    case VarTypeEnum.Unsigned8:
                        minValueUI = 0;
                        break;
                    case VarTypeEnum.Unsigned16:
                        minValueUI = 0;
                        break;
                    case VarTypeEnum.Unsigned32:
                        minValueUI = 0;
                        break;
                    case VarTypeEnum.Real:
                        minValueUI = -9999999.0;
                        break;
                    default:
                        minValueUI = 0;
                        break;
                }

            }

            return minValueUI;

        }

        

        /// <summary>
        /// Thin wrapper returning the runtime's per-id deletion results in the order of the ids.
        /// </summary>
        private List<bool> DeleteExternalTags(List<int> tagIds)
        {
            List<bool> output = new List<bool>();
            _tagService.DeleteExternalTags(tagIds, out output);           

            return output;
        }

        private List<bool> DeleteMemoryTags(List<int> tagIds)
        {
            List<bool> output = new List<bool>();
            _tagService.DeleteMemoryTags(tagIds, out output);

            return output;
        }

        /// <summary>
        /// Copies a runtime memory tag into a view-model tag, including its runtime id and its
        /// untyped initial value.
        /// </summary>
        public VMMemTag ConvertToVMMemTag(MemoryTag memTag)
        {
            int _tagId = memTag.Id;
            string _name = memTag.Name;
            int _dataType = memTag.DataType;
            DataType _type = DataTypes.GetDataType(_dataType);
            bool _retentive = memTag.Retentive;
            object _initialValue = memTag.InitialValue;
            string _description = memTag.Description;


            VMMemTag vmMemTag = new VMMemTag(_tagId, _name, _type, _retentive, _initialValue, _description);
            return vmMemTag;
        }

        /// <summary>
        /// Captions found in the static lookup become localized text; any other caption is shown
        /// empty, and access codes map to strings as for tags.
        /// </summary>
        private VMGlobalConn ConvertToVMGlobalConn(GlobalConnection conn)
        {
            int _connId = conn.Id;
            string _connReadTag = conn.ReadTagName;
            string _connWriteTag = conn.WriteTagName;
            string _connCaption = string.Empty;
            if (_globalConnCaptionLookup.ContainsKey(conn.Caption))
            {
                _connCaption = ResourceHelper.GetString(typeof(PVcTagEditorPkgStrRes), _globalConnCaptionLookup[conn.Caption]);
            }
            string _connAccessType = PVcTagEditorPkgStrRes.Read;
            if(conn.AccessType == 2)
            {
                _connAccessType = PVcTagEditorPkgStrRes.Write;
            }
            else if (conn.AccessType == 3)
            {
                _connAccessType = PVcTagEditorPkgStrRes.ReadWrite;
            }

            VMGlobalConn vmGlobalConn = new VMGlobalConn(_connId, _connReadTag, _connWriteTag, _connCaption, _connAccessType);
            return vmGlobalConn;
        }

        /// <summary>
        /// Builds a runtime tag from a view-model tag, including its current id, with the same
        /// access mapping and Boolean or String handling as CreateExternalTag.
        /// </summary>
        public ExternalTag ConvertToExternalTag(VMExtTag vmExtTag)
        {           
            ExternalTag extTag = new ExternalTag();
            int _tagId = vmExtTag.GetTagId();
          // Tag
            string _name = vmExtTag.Name;
            int _updateRate = vmExtTag.UpdateRate;            
            bool _scaling = vmExtTag.Scaling;
            int _accessType = 1;
            if (vmExtTag.AccessType == PVcTagEditorPkgStrRes.Write)
            {
                _accessType = 2;
            }
            else if (vmExtTag.AccessType == PVcTagEditorPkgStrRes.ReadWrite)
            {
                _accessType = 3;
            }
            string _address = vmExtTag.Address;
            string _controller = vmExtTag.Controller;
            string _description = vmExtTag.Description;
            float _rawMin = vmExtTag.RawMin;
            float _rawMax = vmExtTag.RawMax;
            float _scaledMin = vmExtTag.ScaledMin;
            float _scaledMax = vmExtTag.ScaledMax;
            DataType _type = DataTypes.FromDesc(vmExtTag.Type);

            int _dataType = DataTypes.GetRuntimeDataType(_type);
            double _minValue = vmExtTag.MinValue;
            double _maxValue = vmExtTag.MaxValue;


            extTag.Name = _name;
            // Unlike CreateExternalTag, this copy keeps the id, so the result refers to an
            // existing runtime tag.
            extTag.Id = _tagId;
            extTag.UpdateRate = _updateRate;
            extTag.AccessType = _accessType;
            extTag.DataType = _dataType;
            if (_type == DataType.Boolean || _type == DataType.String)
            {
                extTag.MinValue = null;
                extTag.MaxValue = null;
                extTag.Scaling = false;
                extTag.RawMin = null;
                extTag.RawMax = null;
                extTag.ScaledMin = null;
                extTag.ScaledMax = null;
            }            
            else
            {
                extTag.MinValue = _minValue;
                extTag.MaxValue = _maxValue;
                extTag.Scaling = _scaling;
                extTag.RawMin = _rawMin;
                extTag.RawMax = _rawMax;
                extTag.ScaledMin = _scaledMin;
                extTag.ScaledMax = _scaledMax;
            }
            extTag.Address = _address;
            extTag.Controller = _controller;
            extTag.Description = _description;


            return extTag;

        }

        /// <summary>
        /// Builds a runtime memory tag from a view-model tag, keeping its current id and passing
        /// the initial value through unconverted.
        /// </summary>
        public MemoryTag ConvertToMemoryTag(VMMemTag vmMemTag)
        {
            MemoryTag memTag = new MemoryTag();
            int _tagId = vmMemTag.GetTagId();
           // Tag
            string _name = vmMemTag.Name;            
            DataType _type = DataTypes.FromDesc(vmMemTag.Type);
            int _dataType = DataTypes.GetRuntimeDataType(_type);
            bool _retentive = vmMemTag.Retentive;
            object _initialValue = vmMemTag.InitialValue;

            
            memTag.Name = _name;
            memTag.Id = _tagId;
            memTag.Retentive = _retentive;
            memTag.DataType = _dataType;
            memTag.InitialValue = _initialValue;
            memTag.Description = vmMemTag.Description;      
            return memTag;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when something has subscribed, so a call with no subscribers
        /// does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
        
    }
}
