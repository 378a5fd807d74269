namespace TORLELIX.ExtensionModules.Modules
{
    /// <summary>
    /// Common part of the plug-in view creators: the slot and the view model shared by the
    /// controls.
    /// </summary>
    public abstract class PluginViewCreatorBase
    {
        protected int slotIndex_;

        protected PluginViewModelBase vm_;

        public virtual object GetControl()
        {
            return null;
        }

        /// <summary>
        /// Called when the module is removed from its slot; drops the view model.
        /// </summary>
        public virtual void Delete()
        {
            vm_ = null;
        }
    }
}
