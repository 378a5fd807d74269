namespace TORLELIX.Vsx
{
    using TORLELIX.ServicesProvider;
    using TORLELIX.SLE.Interfaces;
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>
    /// The workbench project of a safety relay (the 440C_CR30 project): the catalog creates it and
    /// adds the relay's node under it.
    /// </summary>
    public class BELMEMEXLibrary : AcfCamProject
    {
        public const string ProjectName = "440C_CR30";

        public BELMEMEXLibrary()
            : base(ProjectName, null)
        {
        }

        /// <summary>
        /// Saving the project document puts the edited logic into the device's configuration files.
        /// </summary>
        public void Save()
        {
            ISLEDataManager sleData = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            if (sleData != null)
            {
                sleData.Save();
            }
            IsDirty = false;
        }
    }
}
