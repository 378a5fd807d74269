using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Checks that the connected device answers as a device in its system status before going on.
    /// </summary>
    public sealed class CheckIdentityTransaction : TransactionBase
    {
        public CheckIdentityTransaction(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        public override bool CheckPreconditions()
        {
            // This step needs only a connection; the later steps need the session online.
            return Manager.Session.IsConnected;
        }

        public override void TakeCorrectiveAction()
        {
        }

        public override void Execute()
        {
            // Any non-null upload of the system status object counts as an answer; its content is
            // not examined here. The state advances only then.
            if (Manager.Session.UploadCIPObject(CIPDefConsts.CIP_SystemStatusFile) != null)
            {
                Succeeded = Manager.ChangeState();
            }
        }

        public override bool CheckPostconditions()
        {
            // True only when Execute advanced the state.
            return Succeeded;
        }

        public override void HandleFailureStates()
        {
            // The transaction is stopped only while the session is still online; the offline case
            // is left to HandleOfflineFailure.
            HandleOfflineFailure(Manager.Session.IsOnline);
            if (Manager.Session.IsOnline)
            {
                StopTransaction();
            }
        }
    }

    /// <summary>
    /// Writes the serial port configuration of the project to the device.
    /// </summary>
    public sealed class SetPortConfigTransaction : TransactionBase
    {
        public SetPortConfigTransaction(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        public override bool CheckPreconditions()
        {
            return Manager.Session.IsOnline;
        }

        public override void TakeCorrectiveAction()
        {
        }

        public override void Execute()
        {
            IConfigObject portConfig = Manager.CurrentDeviceConfig.GetCIPObj(CIPDefConsts.CIP_SerialPortObj);
            // A project without a serial port object counts as success, with nothing downloaded.
            if (portConfig == null || Manager.Session.DownloadCIPObject(portConfig))
            {
                Succeeded = Manager.ChangeState();
            }
        }

        public override bool CheckPostconditions()
        {
            return Succeeded;
        }

        public override void HandleFailureStates()
        {
            HandleOfflineFailure(Manager.Session.IsOnline);
            if (Manager.Session.IsOnline)
            {
                StopTransaction();
            }
        }
    }

    /// <summary>
    /// Compares the CRC of the project's safety files with the one computed when they were
    /// verified against the device.
    /// </summary>
    public sealed class CheckCRCTransaction : TransactionBase
    {
        public CheckCRCTransaction(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        public override bool CheckPreconditions()
        {
            return Manager.Session.IsOnline;
        }

        public override void TakeCorrectiveAction()
        {
        }

        public override void Execute()
        {
            // The CRC is recomputed from the project's current safety config with the same
            // generator that verification uses. Any change since verification leaves the state
            // where it is.
            ushort localCrc = new VerifySafetyTransaction(Manager).GenerateSafetyConfigCrc(Manager.CurrentDeviceConfig.SafetyConfig);
            if (localCrc == Manager.CurrentSafetyConfigCrc)
            {
                Succeeded = Manager.ChangeState();
            }
        }

        public override bool CheckPostconditions()
        {
            return Succeeded;
        }

        public override void HandleFailureStates()
        {
            HandleOfflineFailure(Manager.Session.IsOnline);
            if (Manager.Session.IsOnline)
            {
                StopTransaction();
            }
        }
    }
}
