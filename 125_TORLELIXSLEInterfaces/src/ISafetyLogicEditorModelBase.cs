/*
 * Base contract of the safety logic models: it loads, saves and clears its list of config files,
 * keeps a dirty flag, and raises events when config data or the dirty flag changes.
 */
using System;
using System.Collections.Generic;
using TORLELIX.Utility;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// The base interface for all other safety logic models.
    /// </summary>
    public interface ISafetyLogicEditorModelBase
    {
        void CleanUp();

        void LoadSafetyConfigFiles();

        void SaveSafetyConfigFiles();

        void ClearSafetyConfigFiles();

        event EventHandler<EventArgs> SafetyConfigDataChanged;

        event EventHandler<BoolEventArgs> SLEDirtyChanged;

        bool IsSLEDirty { get; set; }

        List<ISafetyLogicEditorFileConfig> SafetyConfigFiles { get; }
    }
}
