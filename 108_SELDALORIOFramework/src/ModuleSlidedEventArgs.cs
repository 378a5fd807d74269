using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleSlidedEventArgs
    /// </summary>
    public class ModuleSlidedEventArgs : IOFrameworkEventArgs
    {
        /// <summary>
        /// Source position
        /// </summary>
        public Byte Src { get; private set; }

        /// <summary>
        /// Des position
        /// </summary>
        public Byte Des { get; private set; }
        

        /// <summary>
        /// ModuleSlidedEventArgs
        /// </summary>        
        public ModuleSlidedEventArgs(IIOModule module, Byte src, Byte des):base(module)
        {
            // Src and Des are stored as given and not checked against each other or the module.
            Src = src;
            Des = des;
        }

    }
}
