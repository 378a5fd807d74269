/*
 * Checks the DPI datalink code on its failure paths: a read of datalink numbers from a drive that
 * answers with fewer numbers than asked for, and comm datalinks set up before their I/O parameters
 * are known. Both tests create internal types by name through reflection. The first test feeds the
 * parameter translator a fake connection that answers at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Datalinks;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using Xunit;

namespace DriveModels.Tests
{
    // J121.7: the datalink numbers read from the drive's parameter object, and the comm datalinks set up from them.
    public class DpiDatalinksTests
    {
        // A drive that answers every request with two datalink numbers (four bytes).
        class TwoDatalinksDrive : CommConnection
        {
            /// <summary>
            /// Reports the connection as established at construction, so the translator sees a live
            /// link from the start.
            /// </summary>
            public TwoDatalinksDrive() { OnCommStatusChange(StatusConnection.Established, DateTime.UtcNow); }
            public override IList<Guid> SupportedConnectionTypes { get { return new Guid[0]; } }
            public override string ConnectionPath { get { return "drive"; } }
            public override string Name { get { return "drive"; } }
            public override bool IsConnected { get { return true; } protected set { } }
            public override uint MaximumOutstandingMessages { get { return 1; } }
            public override ResultInfo Open(string path) { return ResultInfo.GetSuccessResult(); }
            public override void Close() { }
            public override void TestConnection() { }
            public override void Cancel(IEnumerable<OnlineMessage> messages) { }
            public override void CancelAllMessages() { }
            /// <summary>
            /// Every message gets the same successful reply at once, on the caller's thread, with
            /// its user token and original message passed back.
            /// </summary>
            public override void SendMessage(OnlineMessage message, object userToken, OnlineResponse callback)
            {
                callback(new OnlineResponseMessage { UserToken = userToken, OriginalMessage = message, ResultInfo = ResultInfo.GetSuccessResult(),
                    ResponseData = new byte[] { 6, 0, 0, 1, 0, 2, 0 } });
            }
        }

        [Fact]
        public void FewerDatalinksThanAskedForAreAnError()
        {
            // The translator type is looked up by name in the parameters assembly and built
            // through its non-public constructor.
            var translator = (IDpiParameterTranslator)Activator.CreateInstance(
                typeof(DpiParameterData).Assembly.GetType("BRIROTO.StdDrive.DPI.Parameters.DpiParameterDpiTranslator"), true);
            ((Translator)translator).Initialize(new TwoDatalinksDrive(), null, null);
            ResponseMessage<List<ushort>> reply = null;
            var done = new ManualResetEvent(false);
            // The callback stores the reply and sets the event that the test waits on for up to
            // ten seconds.
            translator.ReadDatalinksFromNet(0, false, 4, null, MessagePriority.Normal, r => { reply = r; done.Set(); });
            Assert.True(done.WaitOne(10000));
            Assert.False(reply.ResultInfo.IsSuccess);
        }

        // The comm datalinks as the catalog creates them, before their I/O parameters were found.
        [Fact]
        public void SetupWithoutTheIoParametersFails()
        {
            var type = typeof(IDpiCommDatalinks).Assembly.GetType("BRIROTO.StdDrive.DPI.Datalinks.DpiCommDatalinks");
            var datalinks = (IDpiCommDatalinks)Activator.CreateInstance(type, true);
            // With no I/O parameters found, setup reports failure and creates no datalinks.
            Assert.False(datalinks.SetupDatalinks().IsSuccess);
            Assert.Empty(datalinks.Datalinks);
        }
    }
}
