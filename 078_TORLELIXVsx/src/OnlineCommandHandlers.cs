namespace TORLELIX.Vsx
{
    using System;
    using TORLELIX.ModelInterface.Comms;
    using TORLELIX.ServicesProvider;
    using TORLELIX.SLE.Interfaces;
    using TORLELIX.StateManager;

    /// <summary>
    /// The handlers of the package's online commands: each runs one user action of the state
    /// manager over the registered online session.
    /// </summary>
    public class OnlineCommandHandlers
    {
        private BELMEMEXStateManager stateManager_;

        /// <summary>
        /// Whether the last action succeeded.
        /// </summary>
        public bool LastActionSucceeded { get; private set; }

        private static ISLEDataManager SleData
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager; }
        }

        private BELMEMEXStateManager StateManager
        {
            get
            {
                IOnlineSession session = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IOnlineSession)) as IOnlineSession;
                if (stateManager_ == null || stateManager_.Session != session)
                {
                    stateManager_ = new BELMEMEXStateManager(session);
                }
                return stateManager_;
            }
        }

        public void OnConnect(object sender, EventArgs e)
        {
            LastActionSucceeded = StateManager.Connect();
        }

        /// <summary>
        /// The uploaded files replace the logic of the open relay and the editor redraws it.
        /// </summary>
        public void OnUpload(object sender, EventArgs e)
        {
            LastActionSucceeded = StateManager.Upload();
            ISLEDataManager sleData = SleData;
            if (LastActionSucceeded && sleData != null && sleData.ActiveModel != null)
            {
                sleData.ActiveModel.LoadSafetyConfigFiles();
                ISafetyEditorVM editorVm = sleData.ActiveEditorViewModel;
                if (editorVm != null)
                {
                    editorVm.ReloadSafetyConfigurations(editorVm.EditorView);
                }
            }
        }

        /// <summary>
        /// The editor's logic is saved into the configuration files, which are then downloaded.
        /// </summary>
        public void OnDownload(object sender, EventArgs e)
        {
            ISLEDataManager sleData = SleData;
            if (sleData != null)
            {
                sleData.Save();
            }
            LastActionSucceeded = StateManager.Download();
        }
    }
}
