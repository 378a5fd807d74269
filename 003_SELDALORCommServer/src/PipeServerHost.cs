/*
 * Runs the pipe Server's processing loop on a dedicated thread and records whether it is running.
 * Start creates a Server, hands it the trace sink and passes it to the thread. The thread's
 * PipeProcess runs the loop and disposes the Server when the loop ends or throws. Stop calls Stop
 * on a new pipe Client and clears the flag without waiting for the thread.
 */
using System;
using SELDALOR.PipeServer;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using System.Threading;

namespace SELDALOR.CommServer
{
    /// <summary>
    /// Start the pipe server in a separate thread.
    /// </summary>
    public class PipeServerHost
    {
        private Client PipeControlClient;
        private ITraceProvider TraceProvider;

        public PipeServerHost()
        {          
            IsStarted = false;
        }

        public PipeServerHost(ITraceProvider trace)
        {
            TraceProvider = trace;
            IsStarted = false;
        }        

        public int Start()
        {
            // Start returns 1 when already started and 0 on a new start. The flag is set before
            // the thread exists, so a repeated call gets 1 even while the thread is still
            // starting.
            if (IsStarted == true)
            {
                return 1;
            }

            IsStarted = true;

            TraceProvider.WriteMessage(MessageType.INFO, "PipeServerHost Start called");

            Server server = new Server();
            server.TraceProvider = TraceProvider;
            // This is a foreground thread by default, so the process stays alive until PipeProcess
            // returns.
            Thread SlaveServerThread = new Thread(PipeProcess);
            SlaveServerThread.Name = "SELDALOR.CommServer.PipeServerHost Slave Thread";
            SlaveServerThread.Start(server);

            TraceProvider.WriteMessage(MessageType.INFO, "PipeServerHost thread started");

            return 0;
        }
      
        public int Stop()
        {
            // When Start hasn't run, or Stop already ran, this returns 1 without creating a
            // Client.
            if (IsStarted == true)
            {
                TraceProvider.WriteMessage(MessageType.INFO, "PipeServerHost thread quit");

                // kill all communication server
                PipeControlClient = new Client();
                PipeControlClient.Stop();

                IsStarted = false;
                return 0;
            }

            return 1;            
        }

        public bool IsStarted
        {
            get;
            set;
        }

        private void PipeProcess(object server)
        {
            try
            {
                Server theServer = (Server)server;
                theServer.ProcessPipeLoop();
            }
            catch (Exception e)
            {
                TraceProvider.WriteWarning(e.Message);

                // NamedPipeServer will throw exception if stop server, so do not throw exception here.
            }
            finally
            {
                // This runs after the loop returns or after the catch has logged its exception, so
                // the Server is disposed on the worker thread in both cases.
                Server theServer = (Server)server;
                theServer.Dispose();
            }
        }
    }
}
