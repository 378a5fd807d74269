using System;
using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Entry point for the editor's data: function definitions, workspaces and editor view models
    /// for each device.
    /// </summary>
    public interface ISLEDataManager
    {
        /// <summary>
        /// Definitions depend on the firmware revision passed in.
        /// </summary>
        List<ISafetyGroup> GetSafetyFunctionGroups(Utility.MajorMinorRevision fmRev);

        ISafetyFunctionDefinition GetSafetyFunctionDefs(Utility.MajorMinorRevision fmRev);

        ISafetyFunctionDefinition GetSafetyFunctionDefs(string fileName);

        ISafetyLogicEditorModelBase ActiveModel { get; }

        SleMetaData SleMetaData { get; }

        /// <summary>
        /// Editor view model associated with the editor with the selected device.
        /// </summary>
        ISafetyEditorVM ActiveEditorViewModel { get; }

        /// <summary>
        /// Workspaces are keyed by device id string.
        /// </summary>
        ISafetyEditorWorkspace GetSafetyEditorWorkspace(string deviceId);

        void AddSafetyEditorWorkspace(string deviceId, ISafetyEditorWorkspace workspace);

        /// <summary>
        /// Changes which device ActiveModel and ActiveEditorViewModel refer to.
        /// </summary>
        void OnDeviceSelectionChanged(string selectedDeviceId);

        void CleanUp();

        void Save();

        event EventHandler<EventArgs> SafetyConfigUploaded;


        /// <summary>
        /// Creates an editorViewModel for active device based on the passed-in editor UserControl.
        /// </summary>
        /// <param name="editorView"></param>
        /// <returns></returns>
        ISafetyEditorVM CreateEditorViewModelForActiveDevice(ISafetyEditorView editorView);

        /// <summary>
        /// Pairs with CreateEditorViewModelForActiveDevice.
        /// </summary>
        void RemoveEditorViewModel(ISafetyEditorVM editorVm);
    }
}
