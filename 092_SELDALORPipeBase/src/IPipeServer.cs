/*
 * Contract a transaction needs from the pipe server: connection state, the communication driver
 * that carries messages, lifecycle control, and a hook that Execute calls before each send.
 */
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using System.Security.Principal;
using SELDALOR.Logger;



namespace SELDALOR.PipeBase
{
    public interface IPipeServer
    {
        CommConnection CommDriver { get; }
        bool IsConnected { get; }
        ConnectionStatus ConnectionStatus { get; }
        void Disconnect();
        void Stop();
        EventWaitHandle ServerReadyEvent { get; }
        bool SetPathAndConnect(string cipPath);
        void UpdateLastSent();
    }
}
