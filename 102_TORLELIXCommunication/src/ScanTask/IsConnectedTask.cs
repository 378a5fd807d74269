/*
 * Scan task that moves an online session offline once it reports lost connection; anything else
 * passed in is ignored.
 */
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.Communication.ScanTask
{
    class IsConnectedTask : IScanItemTask
    {
        public void Execute(object obj)
        {
            var onlineSession = obj as IOnlineSession;
            // Null, a non-session object, or a still-connected session does nothing.
            if (onlineSession != null && !onlineSession.IsConnected)
            {
                onlineSession.GoOffline();
            }
        }
        public string Name
        {
            get { return this.GetType().Name; }
        }
    }
}
