/*
 * Keeps one workspace per device and one cached function definition parser per resource key.
 * OnDeviceSelectionChanged stores only a device id; ActiveWorkspace, ActiveModel and
 * ActiveEditorViewModel look that id up again on every read, so they read null when no device is
 * selected or its workspace is not registered. A device's workspace has to be added before
 * CreateEditorViewModelForActiveDevice can give it a view model. CleanUp releases and forgets all
 * workspaces and the selection, but the cached definitions stay.
 */
using System;
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// The workspace of one device: its safety logic model and the editor view model shown for it.
    /// </summary>
    public class SafetyEditorWorkspace : ISafetyEditorWorkspace
    {
        public SafetyEditorWorkspace(ISafetyLogicEditorModelBase model)
        {
            // CleanUp calls Model.CleanUp unconditionally, so a workspace needs a non-null model.
            Model = model;
        }

        public ISafetyLogicEditorModelBase Model { get; private set; }

        public ISafetyEditorVM EditorViewModel { get; set; }

        public void CleanUp()
        {
            // The view model is cleaned and then dropped, so a second CleanUp skips it, while the
            // model is cleaned on every call.
            if (EditorViewModel != null)
            {
                EditorViewModel.Clean();
                EditorViewModel = null;
            }
            Model.CleanUp();
        }
    }

    /// <summary>
    /// The editor's data: one definition parser per definition resource, and one workspace per
    /// device, of which the selected one is active.
    /// </summary>
    public class SLEDataManager : ISLEDataManager
    {
        /// <summary>
        /// Filled with the firmware major revision: major 7 gives the key "CR30_FunctionDef_V7".
        /// </summary>
        private const string DefinitionKeyFormat = "CR30_FunctionDef_V{0}";
        private const string EditorVmClassName = "TORLELIX.SLE.ViewModel.SafetyEditorVM";
        private const string EditorVmV7ClassName = "TORLELIX.SLE.ViewModel.SafetyEditorVmV7";

        private readonly Dictionary<string, SafetyFunctionDefinitionParser> definitions_ =
            new Dictionary<string, SafetyFunctionDefinitionParser>();
        private readonly Dictionary<string, ISafetyEditorWorkspace> workspaces_ =
            new Dictionary<string, ISafetyEditorWorkspace>();
        /// <summary>
        /// Null until a device is selected and again after CleanUp.
        /// </summary>
        private string activeDeviceId_;

        public event EventHandler<EventArgs> SafetyConfigUploaded;

        public SleMetaData SleMetaData { get; } = new SleMetaData(ConstDefines.EmbeddedOutputTerminalStartIndex);

        private SafetyEditorWorkspace ActiveWorkspace
        {
            // The cast yields null for a workspace of another ISafetyEditorWorkspace type, so the
            // active model and view model then read as null too.
            get { return activeDeviceId_ == null ? null : GetSafetyEditorWorkspace(activeDeviceId_) as SafetyEditorWorkspace; }
        }

        public ISafetyLogicEditorModelBase ActiveModel
        {
            get { return ActiveWorkspace == null ? null : ActiveWorkspace.Model; }
        }

        public ISafetyEditorVM ActiveEditorViewModel
        {
            get { return ActiveWorkspace == null ? null : ActiveWorkspace.EditorViewModel; }
        }

        public List<ISafetyGroup> GetSafetyFunctionGroups(MajorMinorRevision fmRev)
        {
            // The cast holds because the string overload only ever stores and returns
            // SafetyFunctionDefinitionParser instances.
            return ((SafetyFunctionDefinitionParser)GetSafetyFunctionDefs(fmRev)).Groups;
        }

        /// <summary>
        /// The definitions of a firmware major revision (resource CR30_FunctionDef_V&lt;major&gt;).
        /// </summary>
        public ISafetyFunctionDefinition GetSafetyFunctionDefs(MajorMinorRevision fmRev)
        {
            return GetSafetyFunctionDefs(string.Format(DefinitionKeyFormat, fmRev.MajorRev));
        }

        /// <summary>
        /// The definitions of a resource key; each key is parsed once, as a parser cannot parse
        /// twice.
        /// </summary>
        public ISafetyFunctionDefinition GetSafetyFunctionDefs(string fileName)
        {
            SafetyFunctionDefinitionParser parser;
            if (!definitions_.TryGetValue(fileName, out parser))
            {
                // If the constructor throws, Add is never reached, so nothing is cached for the
                // key and the next call tries again.
                parser = new SafetyFunctionDefinitionParser(fileName);
                definitions_.Add(fileName, parser);
            }
            return parser;
        }

        public ISafetyEditorWorkspace GetSafetyEditorWorkspace(string deviceId)
        {
            ISafetyEditorWorkspace workspace;
            // An unknown device gives null; a null deviceId makes the dictionary throw
            // ArgumentNullException.
            return workspaces_.TryGetValue(deviceId, out workspace) ? workspace : null;
        }

        public void AddSafetyEditorWorkspace(string deviceId, ISafetyEditorWorkspace workspace)
        {
            // The indexer replaces a workspace already stored for the device without cleaning the
            // old one up.
            workspaces_[deviceId] = workspace;
        }

        public void OnDeviceSelectionChanged(string selectedDeviceId)
        {
            // Any id is accepted; when it has no workspace, the active properties simply read
            // null.
            activeDeviceId_ = selectedDeviceId;
        }

        public void CleanUp()
        {
            foreach (ISafetyEditorWorkspace workspace in workspaces_.Values)
            {
                workspace.CleanUp();
            }
            // Cleared only after the loop, because changing a Dictionary while enumerating it
            // throws.
            workspaces_.Clear();
            activeDeviceId_ = null;
        }

        /// <summary>
        /// The editor view model puts its blocks into the active model, which then writes its files.
        /// </summary>
        public void Save()
        {
            if (ActiveEditorViewModel != null)
            {
                ActiveEditorViewModel.SaveSafetyConfigs();
            }
            if (ActiveModel != null)
            {
                ActiveModel.SaveSafetyConfigFiles();
            }
        }

        /// <summary>
        /// Creates the editor view model of the active device's model kind for the view.
        /// </summary>
        public ISafetyEditorVM CreateEditorViewModelForActiveDevice(ISafetyEditorView editorView)
        {
            SafetyEditorWorkspace workspace = ActiveWorkspace;
            if (workspace == null)
            {
                return null;
            }
            // Models implementing ISafetyLogicEditorModelV7 get the V7 view model class; the class
            // is built by name with editorView as its only constructor argument and replaces any
            // earlier view model without cleaning it.
            string className = workspace.Model is ISafetyLogicEditorModelV7 ? EditorVmV7ClassName : EditorVmClassName;
            workspace.EditorViewModel = ReflectionHelper.CreateInstance<ISafetyEditorVM>(className, new object[] { editorView });
            return workspace.EditorViewModel;
        }

        public void RemoveEditorViewModel(ISafetyEditorVM editorVm)
        {
            // Matches by reference and detaches the view model from every workspace holding it,
            // not just the active one, without calling Clean.
            foreach (ISafetyEditorWorkspace item in workspaces_.Values)
            {
                SafetyEditorWorkspace workspace = item as SafetyEditorWorkspace;
                if (workspace != null && workspace.EditorViewModel == editorVm)
                {
                    workspace.EditorViewModel = null;
                }
            }
        }
    }
}
