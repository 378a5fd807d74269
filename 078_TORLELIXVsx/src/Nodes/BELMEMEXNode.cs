namespace TORLELIX.Vsx.Nodes
{
    using System.Globalization;
    using TORLELIX.ModelInterface;
    using TORLELIX.ServicesProvider;
    using TORLELIX.SLE.Interfaces;
    using TORLELIX.SLE.Model;
    using TORLELIX.Utility;
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>
    /// A safety relay in the project tree. Opening it makes its logic the editor's active workspace
    /// and shows the safety editor.
    /// </summary>
    public class BELMEMEXNode : AcfTreeNode
    {
        /// <summary>
        /// The catalog id of the relay the node was created for.
        /// </summary>
        public string CatalogId { get; private set; }

        public override void PostInit()
        {
            base.PostInit();
            CatalogId = ((AcfSelection)Selection).Tag as string;
            Name = CatalogId;
            SetUniqueID(UniqueIDGenerator.GenerateId().ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Loads the relay's logic from the device configuration into a workspace (once), makes it
        /// the active one and shows the editor, which creates its view model from it.
        /// </summary>
        public ISafetyLogicEditorModelBase Open()
        {
            ISLEDataManager sleData = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            if (sleData == null)
            {
                return null;
            }
            ISafetyEditorWorkspace workspace = sleData.GetSafetyEditorWorkspace(UniqueId);
            if (workspace == null)
            {
                ISafetyLogicEditorModelBase model = CreateModel();
                model.LoadSafetyConfigFiles();
                workspace = new SafetyEditorWorkspace(model);
                sleData.AddSafetyEditorWorkspace(UniqueId, workspace);
            }
            sleData.OnDeviceSelectionChanged(UniqueId);
            BELMEMEXPackage.ShowSafetyEditor(Caption);
            return sleData.ActiveModel;
        }

        /// <summary>
        /// Firmware 7 and later have the V7 logic (muting, pass-through blocks).
        /// </summary>
        private static ISafetyLogicEditorModelBase CreateModel()
        {
            IDeviceDataManager deviceData = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager;
            MajorMinorRevision revision = deviceData == null ? null : deviceData.ActiveDeviceMetaData.BelmemexFWRevision;
            if (revision != null && revision.MajorRev >= 7)
            {
                return new SafetyLogicEditorModelV7();
            }
            return new SafetyLogicEditorModel();
        }
    }
}
