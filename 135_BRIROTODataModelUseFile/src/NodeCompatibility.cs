using System;
using System.Reflection;
namespace BRIROTO.DataModel.UseFile
{
    #region Node Compatibility
    [FlagsAttribute] 
    public enum NodeCompatibility
    {
        Incompatible = 0,
        Node = 1,
        /// <summary>
        /// Module is 2, so Node | Module gives 3 for both.
        /// </summary>
        Module = (Node << 1)
    }
    #endregion

}
