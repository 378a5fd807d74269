/*
 * Runs the communication server executable inside the test process. Run executes its Main with the
 * given arguments and captures the console text. Serve starts a server mode on a background STA
 * thread and waits until the server's ready event exists. It then runs the client calls over the
 * pipe and stops the server with "-kill", except for the diagnostic UI, whose window the client
 * code closes. Tests check the client results and the captured trace. Parallel runs are off for
 * the assembly because the console, the working folder and the named events are all process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SELDALOR.CommServer;
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;
using SELDALOR.PipeServer;
using BRIROTO.BasicObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PipeServer.Tests
{
    // Each test runs SELDALOR.CommServer.exe's Main in this process: Mono keeps named events inside
    // the process that makes them, so "-kill" and the Client reach the server only from here.
    public class CommServerTests
    {
        /// <summary>
        /// The server executable's path, taken from the assembly that holds PipeServerHost, since
        /// ExecuteAssembly needs a file to run.
        /// </summary>
        static readonly string Exe = typeof(PipeServerHost).Assembly.Location;

        static CommServerTests()
        {
            // The server finds the driver plug-in under the working folder (see the csproj).
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Console.Out is swapped for a synchronized writer because the server traces from its own
        /// threads. The finally restores the previous writer even when Main throws.
        /// </summary>
        static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try { AppDomain.CurrentDomain.ExecuteAssembly(Exe, args); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        // Starts the server mode on its own thread, runs the client part, stops it as "-kill" does.
        static string Serve(string mode, Action client)
        {
            // The server thread assigns output, and it is read only after Join, which makes the
            // write visible here.
            string output = null;
            Thread server = new Thread(() => output = (mode == null) ? Run() : Run(mode));
            // STA, so that a mode that opens Windows Forms windows can run on this thread.
            server.SetApartmentState(ApartmentState.STA);
            server.Start();
            // Polling for the named ready event keeps client calls from starting before the server
            // has signalled readiness.
            while (!EventWaitHandle.TryOpenExisting(Server.CCWServerReadyEvent, out EventWaitHandle ready))
                Thread.Sleep(50);
            client();
            // In the -diagui mode the client code closes the window, which stops the server, so no
            // kill is sent.
            if (mode != "-diagui")
                Run("-kill");
            // The 10-second Join limit turns a server that does not stop into a failed test rather
            // than partial output.
            Assert.True(server.Join(10000));
            return output;
        }

        [Fact]
        public void DiagServesClientsAndStopsOnKill()
        {
            string output = Serve("-diag", () =>
            {
                Client client = new Client();
                Assert.Equal("", client.GetCIPPath());
                Assert.False(client.IsConnected());

                PipeTransaction setPath = new SetCIPPathTransaction("127.0.0.9");
                // No device answers at this address: SendMessage returns false, and the error
                // object carries the server's message.
                Assert.False(client.SendMessage(ref setPath));
                Assert.Equal("Unable to connect to 127.0.0.9", setPath.ErrorObject.Message);
            });
            Assert.StartsWith("Startup CCW Communication Server...", output);
            Assert.Contains("INFO PipeServerHost thread started", output);
            Assert.Contains("INFO GetCipPath: ", output);
            // The failed SetCipPath is traced as WARN, with the same message the client received.
            Assert.Contains("WARN SetCipPath: 127.0.0.9 0xffffffff - Unable to connect to 127.0.0.9", output);
            Assert.Contains("INFO PipeServerHost thread quit", output);
            Assert.Contains("CCW Communication Server shutdown!", output);
        }

        [Fact]
        public void DiagConnectsToTheDeviceAndRunsCipTransactions()
        {
            Serve("-diag", () =>
            {
                IXLClient client = new IXLClient();
                Assert.True(client.SetCIPPath(@"AB_ETH-1\127.0.0.1"));
                Assert.Equal(@"AB_ETH-1\127.0.0.1", client.GetCIPPath());
                Assert.True(client.IsConnected());
                Assert.Equal(ConnectionStatus.Established, client.GetConnectionStatus());

                bool timedOut = true;
                // timedOut starts true, so a call that left it untouched would fail the next
                // assert.
                Assert.Equal(0, client.GetGeneralStatus(ref timedOut));
                Assert.False(timedOut);

                // Get_Attribute_Single of the identity's product name: a length byte, then the text
                PipeTransaction name = new CIPMessageTransaction(1, 1, 7, 0x0E);
                Assert.True(client.SendMessage(ref name));
                List<byte> data = ((CIPMessageTransaction)name).Data;
                Assert.True(data.Count > 1);
                // The first byte must equal the number of bytes after it: for a 12-byte reply,
                // data[0] must be 11.
                Assert.Equal(data.Count - 1, data[0]);

                PipeTransaction noSuchClass = new CIPMessageTransaction(0x7F, 1, 1, 0x0E);
                // The failure must come back as a CIP error object, not as some other kind of
                // error object.
                Assert.False(client.SendMessage(ref noSuchClass));
                Assert.IsType<CCWCipErrorObject>(noSuchClass.ErrorObject);

                Assert.False(client.SetCIPPath(@"AB_ETH-1\127.0.0.2"));
                Assert.False(client.IsConnected());
            });
        }

        [Fact]
        public void MultiTransactionStopsAtFirstFailureAcrossThePipe()
        {
            Serve("-diag", () =>
            {
                // No CIP path is set on this new server, so the middle message step fails with
                // ERR_NOTCONNECTED.
                PipeTransaction multi = new PipeMultiTransaction(new List<PipeTransaction>
                {
                    new GetCIPPathTransaction(),
                    new CIPMessageTransaction(1, 1, 7, 0x0E, new byte[] { 1, 2 }),
                    new GetCIPPathTransaction()
                });
                Assert.False(new Client().SendMessage(ref multi));
                // One status per executed step: 0 for the first path read, UnspecifiedCommError
                // for the failed message, and none for the third step, which never ran.
                Assert.Equal(new List<uint> { 0, PipeConstants.UnspecifiedCommError }, multi.AdditionalStatus);
                Assert.Equal(CCWErrorObject.ERR_NOTCONNECTED, multi.ErrorObject.ErrorCode);
                Assert.False(multi.ErrorObject.IsConnected());
            });
        }

        /// <summary>
        /// The transaction crosses the pipe by serialization, and its type loads on the server side
        /// because the server runs in this process.
        /// </summary>
        [Serializable]
        class ThrowingTransaction : PipeTransaction
        {
            public override void Execute(IPipeServer server) { throw new InvalidOperationException(); }
        }

        [Fact]
        public void FailingTransactionGivesExceptionErrorAndServerGoesOn()
        {
            Serve("-diag", () =>
            {
                PipeTransaction failing = new ThrowingTransaction();
                Assert.False(new Client().SendMessage(ref failing));
                Assert.IsType<CCWExceptionErrorObject>(failing.ErrorObject);
                Assert.NotEqual(0, failing.ErrorObject.ErrorCode);
                // A new client's GetCIPPath still answers, so the server kept serving after the
                // exception.
                Assert.Equal("", new Client().GetCIPPath());
            });
        }

        /// <summary>
        /// Serializable, but its Notes field has a type the server refuses. The refusal comes back
        /// as an exception error object.
        /// </summary>
        [Serializable]
        class NoteTransaction : PipeTransaction
        {
            public List<string> Notes = new List<string> { "a note" }; // no pipe transaction holds one
        }

        [Fact]
        public void TransactionHoldingAnUnexpectedTypeIsRefusedAndServerGoesOn()
        {
            string output = Serve("-diag", () =>
            {
                PipeTransaction note = new NoteTransaction();
                Assert.False(new Client().SendMessage(ref note));
                Assert.IsType<CCWExceptionErrorObject>(note.ErrorObject);
                Assert.Equal("", new Client().GetCIPPath());
            });
            // The refusal must not put the type's name into the trace.
            Assert.DoesNotContain("NoteTransaction", output);
        }

        [Fact]
        public void HResultFromAdditionalStatus()
        {
            PipeTransaction txn = new GetCIPPathTransaction();
            // With no additional status, the result is 0.
            Assert.Equal(0u, txn.GetHResult());
            txn.AdditionalStatus = new List<uint> { 0x05, 0x00, 0x04, 0x80 };
            // The asserts expect 0x80040005 for this four-entry list and also for a single status
            // of 1.
            Assert.Equal(0x80040005u, txn.GetHResult());
            txn.AdditionalStatus = new List<uint> { 0x01 };
            Assert.Equal(0x80040005u, txn.GetHResult());
        }

        [Fact]
        public void HResultOfAStatusAboveAByteIsTheUntranslatedCode()
        {
            PipeTransaction txn = new GetCIPPathTransaction();
            txn.AdditionalStatus = new List<uint> { 0, 0, 0, 0x80000001 };
            Assert.Equal(0x80040005u, txn.GetHResult());
        }

        [Fact]
        public void KillWithoutServerFails()
        {
            // With no server running, -kill writes only the failure line; Trim removes the line
            // ending.
            Assert.Equal("Fail to kill communication service!", Run("-kill").Trim());
        }

        [Fact]
        public void HeadlessWritesTraceToLogOnly()
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fenlevio", "CCW", "SELDALOR.CommServer.log");
            // The log's length is noted first, so that only the text appended during this run is
            // read.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;

            // A null mode runs Main with no arguments, and in that mode nothing may reach the
            // console.
            string output = Serve(null, () => Assert.Equal("", new Client().GetCIPPath()));

            Assert.Equal("", output);
            string written;
            // FileShare.ReadWrite lets the log be opened even while another handle still holds it
            // for writing.
            using (FileStream file = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Position = start;
                written = new StreamReader(file).ReadToEnd();
            }
            Assert.Contains("PipeServerHost thread started", written);
            Assert.Contains("GetCipPath: ", written);
            Assert.Contains("PipeServerHost thread quit", written);
        }

        [Fact]
        public void DiagUiListsTraceRowsAndStopsOnClose()
        {
            string rows = "";
            Serve("-diagui", () =>
            {
                string path = new Client().GetCIPPath(); // answered once the window has started the server
                // Single fails unless exactly one open form has this caption.
                Form window = Application.OpenForms.Cast<Form>().Single(form => form.Text == "CCW Communication Server");
                try
                {
                    Assert.Equal("", path);
                    // Rows from the server thread come through BeginInvoke; Mono may hold them back
                    // while another message loop runs in the process (a driver connection's).
                    for (int i = 0; i < 20 && !rows.Contains("INFO GetCipPath: \n"); i++, Thread.Sleep(100))
                        rows = (string)window.Invoke(() => string.Concat(
                            window.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                                  .Select(item => item.SubItems[1].Text + " " + item.SubItems[2].Text + "\n")));
                }
                finally
                {
                    // Close runs on the window's own thread and ends the -diagui server that Serve
                    // joins. Doing it in finally closes the window even when an assert fails, so
                    // Join does not wait on an open window.
                    window.Invoke(window.Close);
                }
            });
            // rows keeps the last listing read, with one level-and-text line per row, so the
            // start-up rows are checked after the server has stopped.
            Assert.Contains("INFO PipeServerHost Start called\n", rows);
            Assert.Contains("INFO PipeServerHost thread started\n", rows);
        }
    }
}
