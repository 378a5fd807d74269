/*
 * Revision change payload: the inherited Revision keeps the module's current revision, while
 * NewRevision carries the value passed to the constructor.
 */
namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleRevChangedEventArgs
    /// </summary>
    public class ModuleRevChangedEventArgs : IOFrameworkEventArgs
    {
        /// <summary>
        /// revision
        /// </summary>
        public ushort NewRevision { get; private set; }

        /// <summary>
        /// ModuleRevChangedEventArgs
        /// </summary>        
        public ModuleRevChangedEventArgs(IIOModule module, ushort newRevsion):base(module)
        {
            NewRevision = newRevsion;
        }

    }
}
