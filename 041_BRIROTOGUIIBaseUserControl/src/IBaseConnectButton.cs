/*
 * Declares a single OnBeforeDisconnect event of type ResultInfoHandler.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.IBaseUserControl
{
    public interface IBaseConnectButton
    {
        event ResultInfoHandler OnBeforeDisconnect;
    }
}
