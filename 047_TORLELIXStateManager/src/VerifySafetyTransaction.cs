/*
 * Checks that the device's reverted copy of the safety configuration matches the active offline
 * one. It first polls the device system status until the revert state is READY, and preconditions
 * fail until that poll succeeds. It then uploads the reverted safety objects and computes one CRC
 * over the offline set and one over the reverted set. It writes a DONE or READY acknowledgement
 * back to the device and shows an error box on mismatch. Only a match advances the state machine.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.Utility;
using TORLELIX.Vsx.Globalization;

namespace TORLELIX.StateManager
{
  public sealed class VerifySafetyTransaction : TransactionBase
  {
    #region Private fields

    /// <summary>
    /// Both values are milliseconds, as Thread.Sleep expects, so the wait is at most 10 polls about
    /// 1 s apart.
    /// </summary>
    private const Int32 TimeOut = 10000;
    private const Int32 LoopInterval = 1000;

    private static BELMEMEXLogger logger_;

    /// <summary>
    /// False until TakeCorrectiveAction sees READY, and nothing here sets it back to false.
    /// </summary>
    private Boolean isRevertReady_;

    #endregion

    #region Private Properties

    private static BELMEMEXLogger Logger
    {
      get
      {
        if (logger_ == null)
        {
          logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      }
    }

    #endregion
    #region Constructor

    public VerifySafetyTransaction(BELMEMEXStateManager mgr) : base(mgr)
    {
    }

    public VerifySafetyTransaction(TransactionBase old) : base(old)
    {
    }

    #endregion
    #region Public methods

    public override Boolean CheckPreconditions()
    {
      Logger.DebugFormat("Check Preconditions");

      // we need the Wait for revert loop here because we need to start comparison
      // as soon as the BELMEMEX state machine gets here.      
      return Manager.Session.IsOnline && isRevertReady_;
    }

    public override void TakeCorrectiveAction()
    {
      // revert status could be NotReady
      // hence we need to wait for it change, Timeout is 10s, 
      if (!Manager.Session.IsOnline)
      {
        return;
      }
      int i = 0;

      // The counter goes 0, 1000, …, 9000. After a failed poll at 9000 it sleeps, reaches 10000
      // and the loop ends, for 10 polls in all.
      for (; i < TimeOut; i += LoopInterval)
      {
        isRevertReady_ = IsRevertReady();

        if (isRevertReady_)
        {
          break;
        }
        Thread.Sleep(LoopInterval);
      }

      // A successful poll breaks out with the counter below TimeOut, so this logs only when every
      // poll failed.
      if (i >= TimeOut)
      {
        Logger.DebugFormat("Revert is still not ready after elapse {0} seconds.", i);
      }
    }

    public override void Execute()
    {
      Logger.DebugFormat("Execute: compare offline safety with online safety.");
      // Checks readiness again, so the device is never compared before revert is READY.
      if (isRevertReady_ && CompareSafetyConfigurations())
      {
        Succeeded = Manager.ChangeState();
      }
    }

			public override Boolean CheckPostconditions()
			{
        Logger.DebugFormat("Check Postconditions");

        return Succeeded;
			}
			
		public override void HandleFailureStates() { 
      Logger.DebugFormat("HandleFailureStates");

      HandleOfflineFailure(Manager.Session.IsOnline);
      if (Manager.Session.IsOnline)
      {
        StopTransaction();
      }
     }

		#endregion
  	#region Private methods

    private Boolean CompareSafetyConfigurations()
    {
      // Reverted objects are appended in the same order as the offline list, so both CRCs see
      // their files in matching order.
      List<IConfigObject> offlineRevertObjs = new List<IConfigObject>();
      Boolean result = true;
      List<IConfigObject> safetyObjs = Manager.DataMgr.ActiveDeviceConfiguration.SafetyConfig;

      foreach (IConfigObject cofigObj in safetyObjs)
      {
        ICIPSafetyConfigFile obj = cofigObj as ICIPSafetyConfigFile;

        // Objects that are not ICIPSafetyConfigFile are also uploaded here, but
        // GenerateSafetyConfigCrc ignores them, as it does any null upload result.
        if (obj == null || obj.FileKind != SafetyFileKind.DIG_COMM_CFG)
        {
          IConfigObject offlineRevertObj = Manager.Session.UploadRevertedCIPObject(cofigObj.Key);

          Logger.DebugFormat("Upload inverted safety file{0}.", cofigObj.Key);

          offlineRevertObjs.Add(offlineRevertObj);
        }
      }

      UInt16 comboCrcA = GenerateSafetyConfigCrc(safetyObjs);
      
      // Stored whether or not the comparison matches.
      Manager.CurrentSafetyConfigCrc = comboCrcA;
      
      UInt16 comboCrcB = GenerateSafetyConfigCrc(offlineRevertObjs);

      result = (comboCrcA == comboCrcB);

      // Send acknowledgement
      SendComparisonAcknowledgement(result);
      
      // If compare fails.
      if (!result)
      {
        ShowComparisonFailed(comboCrcA, comboCrcB);
      }
      return result;
    }

    // Kept apart so that the comparison itself runs where the WPF message box cannot be loaded (Mono).
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ShowComparisonFailed(UInt16 comboCrcA, UInt16 comboCrcB)
    {
        string message = string.Format(CommsRes.SafetyComparisionFailed,
                                       UserActionName, comboCrcA, comboCrcB);
        CommonMessageBox.Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    /// <summary>
    /// Concatenates Processor, FileKind as a byte, and ConfigUserData for every
    /// ICIPSafetyConfigFile that is not DIG_COMM_CFG, in list order, then computes a CRC over those
    /// bytes. Reordering the files changes the result, and an empty list gives the CRC of an empty
    /// array.
    /// </summary>
    public UInt16 GenerateSafetyConfigCrc(List<IConfigObject> safetyObjs)
    {
      List<Byte> comboArray = new List<Byte>();

      foreach (IConfigObject cofigObj in safetyObjs)
      {
        ICIPSafetyConfigFile obj = cofigObj as ICIPSafetyConfigFile;

        if (obj != null && obj.FileKind != SafetyFileKind.DIG_COMM_CFG)
        {
          comboArray.Add(obj.Processor);
          comboArray.Add((Byte)obj.FileKind);
          comboArray.AddRange(obj.ConfigUserData);
        }
      }
      // Generate CRC for all available safety objects.
      return CRCCalculator.CalculateCRC(comboArray.ToArray());
    }

    private Boolean IsRevertReady()
    {
      // Reads the system status file fresh on each poll; a null upload counts as not ready.
      IConfigObject systemStatusObj = Manager.Session.UploadCIPObject(CIPDefConsts.CIP_SystemStatusFile);

      if (systemStatusObj != null)
      {
        ICIPDataType safetyConfigState = systemStatusObj.GetCIPDataType(SystemStatusFullNames.SafetyConfigState);
        SystemStatusValueConsts.RevertStates revertState = (SystemStatusValueConsts.RevertStates)safetyConfigState.RealValue;

        return (revertState == SystemStatusValueConsts.RevertStates.READY);
      }
      return false;
    }

    /// <summary>
    /// Writes DONE on a match and READY on a mismatch into the status object's acknowledgement
    /// field as the decimal text of the byte value, then downloads the whole status object back to
    /// the device.
    /// </summary>
    private void SendComparisonAcknowledgement(Boolean result)
    {
      IConfigObject systemStatusObj = Manager.Session.UploadCIPObject(CIPDefConsts.CIP_SystemStatusFile);

      if (systemStatusObj != null)
      {
        ICIPDataType ackState = systemStatusObj.GetCIPDataType(SystemStatusFullNames.AcknowledgementState);
        SystemStatusValueConsts.AckStates ack = SystemStatusValueConsts.AckStates.READY;

        if (result)
        {
          ack = SystemStatusValueConsts.AckStates.DONE;
        }
        ackState.Value = ((Byte)ack).ToString();

        Manager.Session.DownloadCIPObject(systemStatusObj);
      }
 }

    #endregion
  }
}
