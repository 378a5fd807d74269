/*
 * Extends IUPModule with a single value: the number of input channels.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{

    public interface IUPTrimPot : IUPModule
    {
        int NumInputChan
        {
            get;
        }
    }
}
