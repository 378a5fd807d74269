namespace BRIROTO.GUI.Properties.DpiProperties.CommEditControls
{
    /// <summary>
    /// Interface for Communication Property Panels, basically it need to support the plugin mechanism for
    /// the panel, and it also needs to report pending changes, so that we can check them.
    /// </summary>
    public interface ICommConfig : Utilities.IPendingChanges
    {
        /// <summary>
        /// Which port of the module this panel edits, set by the host as panels change.
        /// </summary>
        IBaseUserControl.ModulePort CurrentModulePort { get; set; }
    }
}
