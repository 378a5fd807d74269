namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleRevisionChangedEventArgs
    /// </summary>
    public class ModuleRevisionChangedEventArgs : ModuleSelectedEventArgs
    {
        /// <summary>
        /// ModuleRevisionChangedEventArgs
        /// </summary>        
        public ModuleRevisionChangedEventArgs(IIOModule module)
            : base(module)
        {
        }
    }
}
