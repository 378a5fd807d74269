namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleConfigChangedEventArgs
    /// </summary>
    public class ModuleConfigChangedEventArgs : ModuleSelectedEventArgs
    {
        /// <summary>
        /// ModuleConfigChangedEventArgs
        /// </summary>        
        public ModuleConfigChangedEventArgs(IIOModule module)
            : base(module)
        {
        }
    }
}
