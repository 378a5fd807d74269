/*
 * A module type that adds only an input channel count to what UPModule already provides.
 */
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class UPTrimPot : UPModule, IUPTrimPot
    {
        #region IUPTrimPot Members

        public int NumInputChan { get; set;}

        #endregion

    }
}
