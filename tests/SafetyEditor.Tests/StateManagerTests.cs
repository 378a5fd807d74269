/*
 * Tests the relay state manager over an OnlineSession that finds simulated relays in a dictionary
 * keyed by path. Each test registers a project, builds the session with no relay or one relay at
 * USB\CR30, and checks what Connect or Upload returns and the state left afterwards. The last test
 * drives TransactionManager directly with a stub transaction, to check that an exception in one
 * run does not block the next.
 */
using System;
using System.Collections.Generic;
using BelmemexRelaySimulator;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using SELDALOR.TransactionManager;
using TORLELIX.StateManager;
using Xunit;

namespace SafetyEditor.Tests
{
    /// <summary>
    /// Tests in this collection run one after another, never alongside the other tests in the same
    /// collection.
    /// </summary>
    [Collection("Belmemex services")]
    public class StateManagerTests
    {
        /// <summary>
        /// The dictionary key under which each test places its simulated relay, and the path the
        /// session is told to reach.
        /// </summary>
        private const string RelayPath = "USB\\CR30";

        [Fact]
        public void ConnectRunsToIdleAndLeavesTheSessionConnected()
        {
            DeviceConfiguration project = SafetyLogicSetup.RegisterProject();
            var network = new Dictionary<string, SimulatedRelay> { { RelayPath, new SimulatedRelay() } };
            OnlineSession session = new OnlineSession(network, project, RelayPath);
            BELMEMEXStateManager manager = new BELMEMEXStateManager(session);

            // After a successful Connect, no action is in progress, there is no user action, the
            // state machine is back at IDLE, and the session stays connected.
            Assert.True(manager.Connect());
            Assert.False(manager.InProgress);
            Assert.Equal(UserAction.None, manager.CurrentUserAction);
            Assert.Equal(StateMachineVerbs.IDLE, manager.StateMachineOperation);
            Assert.True(session.IsConnected);
        }

        [Fact]
        public void ConnectWhileAnActionIsInProgressReportsFalseAfterASuccess()
        {
            DeviceConfiguration project = SafetyLogicSetup.RegisterProject();
            var network = new Dictionary<string, SimulatedRelay> { { RelayPath, new SimulatedRelay() } };
            BELMEMEXStateManager manager = new BELMEMEXStateManager(new OnlineSession(network, project, RelayPath));
            Assert.True(manager.Connect());

            // An action's first step leaves Idle, as its transaction does.
            manager.ChangeOperation(StateMachineVerbs.NONE);
            // Applying the NONE operation moves the manager out of Idle, which the next assert
            // confirms through InProgress.
            manager.ChangeState();
            Assert.True(manager.InProgress);

            // Connect returns false while that action is still in progress, even though the same
            // manager connected before.
            Assert.False(manager.Connect());
        }

        [Fact]
        public void UploadCopiesTheRelaysFilesIntoTheProject()
        {
            DeviceConfiguration project = SafetyLogicSetup.RegisterProject();
            SimulatedRelay relay = new SimulatedRelay();
            // A first-part application configuration file is stored on the relay before the
            // session exists; Upload must copy its field bytes into the project's object with the
            // same id.
            CipFile relayFile = new CipFile(CIPDefConsts.CIP_APPConfigPart1FileA, SafetyFileKind.APP_CFG_PART1, 1, new string[0]);
            relayFile.GetField(0).SetBuffer(new byte[] { 2, 1, 0, 0, 2, 1 });
            relay.Store(relayFile);
            OnlineSession session = new OnlineSession(new Dictionary<string, SimulatedRelay> { { RelayPath, relay } }, project, RelayPath);
            BELMEMEXStateManager manager = new BELMEMEXStateManager(session);

            Assert.True(manager.Upload());

            Assert.False(manager.InProgress);
            // The project's ConfigUserData must equal exactly the bytes put into the relay file's
            // field 0.
            Assert.Equal(new byte[] { 2, 1, 0, 0, 2, 1 },
                         ((CipFile)project.GetCIPObj(CIPDefConsts.CIP_APPConfigPart1FileA)).ConfigUserData);
        }

        [Fact]
        public void NoRelayAtThePathEndsTheActionUnsuccessfulAndIdle()
        {
            DeviceConfiguration project = SafetyLogicSetup.RegisterProject();
            // An empty dictionary, so there is no relay at RelayPath.
            OnlineSession session = new OnlineSession(new Dictionary<string, SimulatedRelay>(), project, RelayPath);
            BELMEMEXStateManager manager = new BELMEMEXStateManager(session);

            // Upload fails, yet the manager still ends with no action in progress and no user
            // action, and the session is not connected.
            Assert.False(manager.Upload());
            Assert.False(manager.InProgress);
            Assert.Equal(UserAction.None, manager.CurrentUserAction);
            Assert.False(session.IsConnected);
        }

        /// <summary>
        /// A stub transaction whose checks all pass and whose Next is null. OnExecute lets a test
        /// make Execute throw, and Runs counts the calls.
        /// </summary>
        private class Step : ITransaction
        {
            public Action OnExecute = () => { };
            public int Runs;
            public bool CheckPreconditions() { return true; }
            public void TakeCorrectiveAction() { }
            public void Execute() { Runs++; OnExecute(); }
            public bool CheckPostconditions() { return true; }
            public void HandleFailureStates() { }
            public ITransaction Next() { return null; }
        }

        [Fact]
        public void ATransactionThatThrowsLetsTheNextRunExecute()
        {
            var manager = new TORLELIX.StateManager.TransactionManager();
            // The exception thrown in Execute reaches the caller of Run.
            Assert.Throws<InvalidOperationException>(() => manager.Run(new Step { OnExecute = () => { throw new InvalidOperationException(); } }));

            Step next = new Step();
            // A second Run on the same manager must still execute its transaction once, so the
            // failed run left nothing blocking the manager.
            manager.Run(next);
            Assert.Equal(1, next.Runs);
        }
    }
}
