using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using ZalveLia.ZalveLia5.Control;
using ZalveLia.ZalveLia5.Control.Iec61131;
using ZalveLia.VisualStudio.Util;
using SELDALOR.RunModeDownload.VariableMarker;
using EnvDTE;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using SELDALOR.Logger;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.SolutionTree.Aam;
using ZalveLia.CCW.RMD.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using ZalveLia.ZalveLia5.Internal.Control;
using ZalveLia.CCW.ClientBase.Rmdd;
using ZalveLia.CCW.RMD.Vsx.Aam;
using TorvaZa.ConnectedComponentsWorkbench.CcwUtilities.Aam;
using ZalveLia.Acf.Control.Aam;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.Aam;

using TorvaZa.ConnectedComponentsWorkbench.Micro800;
using ZalveLia.ZalveLia5;
using SELDALOR.CCWCommsException;
using EnvDTE80;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using System.Runtime.InteropServices;

namespace SELDALOR.RunModeDownload
{
  using System.Diagnostics.CodeAnalysis;
  using RM = SELDALOR.Micro800.Globalization.PresentationAndUIRes;

  static class RmdUtilities
  {
    /// <summary>
    /// Firmware major revision below this value makes IsRmdFeatureExistingInDevice return false, so
    /// the toolbar is hidden for such controllers.
    /// </summary>
    private const ushort           MinFwMajorRev               = 8;
    /// <summary>
    /// Passed to FindObject in place of a real device index; every lookup in this class uses it.
    /// </summary>
    private const ushort           NotAnAfsDevice              = 65535;
    private static CCWLogger       logger                      = null;
    /// <summary>
    /// The logger is created on first use and cached in the static field; later reads return the
    /// same instance.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static CCWLogger Logger
    {
        get
        {
            if (logger == null)
              logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            return logger;
        }
    }

    public static bool IsDeveloperEdition
    {
      get { return ActivationPkg.FeatureMatrix.IsDeveloperEditionInstall; }
    }
    
    #region Micro800DeviceDetailsDataModel methods

    /// <summary>
    /// Returns null when no datalog configuration object exists, so callers must expect a null
    /// consumer.
    /// </summary>
    private static DLG_Manager GetDlgManager()
    {
      DatalogObject dlgObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_DatalogConfig, NotAnAfsDevice) as DatalogObject;
      return dlgObj != null ? dlgObj.DLG_Manager : null;
    }

    private static RCP_Manager GetRcpManager()
    {
      RecipeObject rcpObj = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_RecipeConfig, NotAnAfsDevice) as RecipeObject;
      return rcpObj != null ? rcpObj.RCP_Manager : null;
    }

    private static MB_Server GetModbusMappingObject()
    {
      ICIPConfigObject modbusObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_MODBUSMAP,
                                                                NotAnAfsDevice);
      return modbusObject as MB_Server;
    }
    #endregion

    #region Run Mode Download, and Run Mode Edit (RMC) methods
    /// <summary>
    /// The list always has three entries, but any of them can be null when the matching
    /// configuration is absent; callers skip nulls.
    /// </summary>
    internal static IEnumerable<IVariableConsumer> GetVariableConsumers()
    {
      var consumers = new List<IVariableConsumer>() 
                        {
                          GetDlgManager(),
                          GetRcpManager(),
                          GetModbusMappingObject()
                        };
      return consumers;
    }

    internal static IDeviceInfo GetDeviceInfo()
    {
      return TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DeviceInfo.Instance;
    }

    internal static bool IsOnline()
    {
      return SELDALOR.Micro800Controller.ConnectedController.Instance.IsOnline;
    }
        static IEventManager _rmdEventManager = new SELDALOR.RunModeDownload.EventMgrRMD.RmdEventManager();
        internal static IEventManager GetRmdEventManager()
        {
            return _rmdEventManager;
        }

    /// <summary>
    /// Every failed check returns false rather than throwing, so an uninitialized device, a
    /// Micro810, an unknown firmware revision or firmware below major revision 8 all count as
    /// "feature absent".
    /// </summary>
    internal static bool IsRmdFeatureExistingInDevice(IDeviceInfo deviceInfo)
    {
      // Device information is not ready.
      if (deviceInfo == null)
      {
        return false;
      }

      if (!deviceInfo.Initialized)
      {
        return false;
      }

      IMicro800Controller controller = deviceInfo.Controller;

      if (controller == null)
      {
        return false;
      }

      if (controller.IsMicro810())
      {
        return false;
      }

      if (controller.FWOSRevision == null)
      {
        return false;
      }

      // Minimum Fw Requirement
      if (controller.FWOSRevision.MajorRev < MinFwMajorRev)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The toolbar is shown only when both the device supports the feature and the install is the
    /// developer edition.
    /// </summary>
    internal static void UpdateRmdModeButtonStatus(IDeviceInfo deviceInfo)
    {
      if (IsRmdFeatureExistingInDevice(deviceInfo) && IsDeveloperEdition)
      {
        ShowAllRmdButtons();
      }
      else
      {
        HideAllRmdButtons();
      }
      return;
    }

    /// <summary>
    /// Unlike UpdateRmdModeButtonStatus, this ignores the device and decides by edition alone.
    /// </summary>
    internal static void UpdateRmdModeButtonByEdition()
    {
      if (IsDeveloperEdition)
      {
        //enable RMD buttons
        ShowAllRmdButtons();
      }
      else
      {
        //disable RMD buttons
        HideAllRmdButtons();
      }
      return;
    }

    /// <summary>
    /// Icons are refreshed after the bar becomes visible; the service may be missing at that point,
    /// in which case the refresh is skipped.
    /// </summary>
    private static void ShowAllRmdButtons()
    {
      CommandBar trgCommandBar = GetTargetCommandBar();
      trgCommandBar.Visible = true;

      //When enabling button, IDeviceInfo project data may not available yet.
      IRmdStatusQuerierService rmdService = Package.GetGlobalService(typeof(IRmdStatusQuerierService)) as IRmdStatusQuerierService;
      if (rmdService != null)
      {
          rmdService.RefreshButtonIcons();
      }
    }

    private static void HideAllRmdButtons()
    {
      CommandBar trgCommandBar = GetTargetCommandBar();
      trgCommandBar.Visible = false;
    }

    #endregion Run Mode Download   


    #region ZalveLia5 methods

    internal static ICCWShellUtilities GetCCWShellUtilities()
    {
      return CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
    }

    /// <summary>
    /// Returns false at the first missing piece (shell utilities, library, RMD manager or resource)
    /// and whenever a rebuild is needed; true only when the online-change files exist.
    /// </summary>
    internal static bool IsRmcAvailable()
    {
      ICCWShellUtilities _shellUtilities = RmdUtilities.GetCCWShellUtilities();
      if (_shellUtilities == null)
      {
        return false;
      }
      IIsa5Library library = _shellUtilities.GetCamProject() as IIsa5Library;
      if (library == null)
      {
        return false;
      }
      IRmdManager rmdManager = (library as IServiceProvider).GetService(typeof(IRmdManager)) as IRmdManager;
      if (rmdManager == null)
      {
        return false;
      }

      if (rmdManager.IsRebuildNeeded(library))
      {
        return false;
      }
      Isa5Resource resource = _shellUtilities.GetResource() as Isa5Resource;
      if (resource == null)
      {
        return false;
      }
      return resource.IsOnlineChangeRequiredFilesExist;
    }

    /// <summary>
    /// A missing shell, library or manager yields false here, which reads as "no rebuild needed"
    /// rather than "unknown".
    /// </summary>
    public static bool IsRebuildNeededZalveLia()
    {
      ICCWShellUtilities _shellUtilities = RmdUtilities.GetCCWShellUtilities();
      if (_shellUtilities == null)
      {
        return false;
      }
      IIsa5Library library = _shellUtilities.GetCamProject() as IIsa5Library;
      if (library == null)
      {
        return false;
      }
      IRmdManager rmdManager = (library as IServiceProvider).GetService(typeof(IRmdManager)) as IRmdManager;
      if (rmdManager == null)
      {
        return false;
      }

      return rmdManager.IsRebuildNeeded(library);
    }

    #endregion

    #region Rmd variable marker methods

    /// <summary>
    /// Marks every global variable, plus function-block variables whose remote object is a user
    /// system variable; other kinds are left as they are.
    /// </summary>
    internal static void MarkGlobalVariable()
    {
      ICCWShellUtilities _shellUtilities = GetCCWShellUtilities();
      if (_shellUtilities == null)
        return;

      IEnumerable<IAcfVariable> globalVars = _shellUtilities.GetGlobalVariables();
      if (globalVars == null) return;
      foreach (IAcfVariable acfVar in globalVars)
      {
        Isa5VariableProxy isa5VariableProxy = acfVar as Isa5VariableProxy;
        if (isa5VariableProxy != null && isa5VariableProxy.Kind == AcfVariableKind.DataModelFunctionBlock)
        {
          
          IIsa5ResourceUserSystemVariable userSystemVariable = isa5VariableProxy.Remote as IIsa5ResourceUserSystemVariable;
          if (userSystemVariable != null)
          {
            AcfUtil.MarkVariable(acfVar);
          }
        }

        if (isa5VariableProxy != null && isa5VariableProxy.Kind == AcfVariableKind.Global)
        {
          AcfUtil.MarkVariable(acfVar);
        }
      }
    }

    internal static void UpdateVariableRmdRestrictState()
    {
      // Update variable RMC restriction state while compiling the application
      IEnumerable<IVariableConsumer> consumers = RmdUtilities.GetVariableConsumers();

      if (consumers == null)
      {
        return;
      }

      // at present this method is called after std compiling only, so this check
      // is actually redundant; the reason to still leave there is to make sure no
      // issue even this function is to be used other places in furture.
      if (SolutionItemsUtil.IsDebugging())
      {
        return;
      }

      // User-defined variables are identified with AcfUtil.IsUserDefinedVar, the same predicate
      // used by the other marker methods.
      IVariableMarker marker = new RmdVariableMarker(AcfUtil.IsUserDefinedVar);
      foreach (IVariableConsumer consumer in consumers)
      {
        if (consumer == null) continue;
        foreach (string varName in consumer.GetReferencedVariableName())
        {
          marker.UpdateVariableRmdRestrictState(varName);
        }
      }
    }

    /// <summary>
    /// Counts are reset first so that repeated calls rebuild the reference counts from scratch
    /// instead of adding to old totals.
    /// </summary>
    internal static void InitializeVariableReferenceCount()
    {
      RmdVariableMarker.ResetReferenceCount();
      IEnumerable<IVariableConsumer> consumers = RmdUtilities.GetVariableConsumers();
      if (consumers == null)
      {
        return;
      }

      IVariableMarker marker = new RmdVariableMarker(AcfUtil.IsUserDefinedVar);
      foreach (IVariableConsumer consumer in consumers)
      {
        if (consumer == null)
        {
          continue;
        }

        foreach (string varName in consumer.GetReferencedVariableName())
        {
          marker.MarkVariableWithRefCount(varName);
        }
      }
    }
    #endregion

    #region Misc

    internal static bool DoesAnyVariableMatched(IEnumerable<IAcfVariable> vars, Func<IAcfVariable, bool> predicate)
    {
      if (vars == null)
      {
        return false;
      }

      if (predicate == null)
      {
        return false;
      }

      // The input is enumerated only once; an IList is reused as is, anything else is copied.
      var enumerable = vars as IList<IAcfVariable> ?? vars.ToList();
      if (!enumerable.Any())
      {
        return false;
      }

      return enumerable.Any(predicate);
    }

    /// <summary>
    /// if <paramref name="acfPou" /> is a pou with interrupt attribute 
    /// </summary>
    internal static bool IsInterruptPou(IAcfPou acfPou)
    {
      // Throws instead of returning false, so callers must pass a non-null IIsa5Pou.
      if (acfPou == null)
      {
        throw new ArgumentNullException(" acfPou can't be null");
      }
      IIsa5Pou isa5Pou = acfPou as IIsa5Pou;
      if (isa5Pou == null)
      {
        throw new ArgumentException(" Fail to cast acfPou to IIsa5Pou type");
      }

      return (isa5Pou.IsInterrupt);
    }

    /// <summary>
    /// Make sure marked variables can be cleared when any marked variables goes out of reference
    /// NOTE: This event is raised when a global variable name is changed
    /// </summary>
    internal static void VariablePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      IAcfVariable acfVar = sender as IAcfVariable;

      if(acfVar == null || e == null)
        return;

      // Validate if it is a property changed event on name change
      if (e.PropertyName != "Name")
        return;

      // if var name to be changed is RMD variable name, unmark it.
      if(!acfVar.IsMarkedVariable())
        return;

      // A renamed marked variable no longer matches its recorded name, so it is unmarked and the
      // project is cleaned to force a rebuild.
      acfVar.UnmarkVariable();

      CleanMicro800Project();
    }
    
    internal static void CleanMicro800Project()
    {
      //clean the project
      CCWShellUtilities.CCWShellUtilities.Instance.CleanMicro800Project(false);
    }

    internal static void UnmarkLocalVariableInCurrentProject()
    {
      IEnumerable<IAcfVariable> localVars = null;
      localVars = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.AcfUtil.GetLocalVariableInCurrentProject();
      if (localVars == null)
        return;

      var localVarsEnum = localVars as IList<IAcfVariable> ?? localVars.ToList();

      if (!localVarsEnum.Any())
        return;

      IVariableMarker marker = new RmdVariableMarker(AcfUtil.IsUserDefinedVar);

      foreach (string varName in localVarsEnum.Select(acfVar => acfVar.GetVariableName(false)))
      {
        marker.UpdateVariableRmdRestrictState(varName);
      }
    }

    internal static ICcwRmddOperations GetCcwRmddOperations()
    {
      // GetCCWShellUtilities can return null; this call dereferences it without a check.
      ServiceProvider serviceProvider = RmdUtilities.GetCCWShellUtilities().GetServiceProvider();
      if (serviceProvider == null)
      {
        return null;
      }
      return serviceProvider.GetService(typeof(SCcwRmddOperations)) as ICcwRmddOperations;
    }

    /// <summary>
    /// When previousImageInfo is null only the compiled image is compared; otherwise a match with
    /// either the previous or the compiled image counts.
    /// </summary>
    internal static bool IsCrcMatchWithCotroller(IIsa5ResourceImageInfo previousImageInfo,
                                               IIsa5ResourceImageInfo compiledImageInfo,
                                               IIsa5ResourceImageInfo runningImageInfo)
    {
        if (!IsOnline())
        {
            return false;
        }
        bool isPreviousImageInfoMatch = previousImageInfo == null;
        if (isPreviousImageInfoMatch)
        {
            return AcfUtil.IsImageInfoMatch(compiledImageInfo, runningImageInfo);
        }

        if (AcfUtil.IsImageInfoMatch(previousImageInfo, runningImageInfo))
        {
            return true;
        }

        return AcfUtil.IsImageInfoMatch(compiledImageInfo, runningImageInfo);
    }

    internal static RmcPendingChangesType HaveRmcPendingChanges(IMicro800ConnectedController connectedController,
                                                              IIsa5ResourceImageInfo previousImageInfo,
                                                              IIsa5ResourceImageInfo compiledImageInfo,
                                                              IIsa5ResourceImageInfo runningImageInfo)
    {
        // Offline, unavailable or mismatched images are all reported as no pending changes.
        if (!IsRmcAvailable() || !IsCrcMatchWithCotroller(previousImageInfo, compiledImageInfo, runningImageInfo))
            return RmcPendingChangesType.NoPendingChanges;

        bool? uncommittedChanges = HaveUncommittedChanges(connectedController);
        bool? untestedChanges = HaveUntestedChanges(previousImageInfo, compiledImageInfo, runningImageInfo);

        //Untested changes are prioritized over uncommitted changes            
        if (untestedChanges != null && untestedChanges.Value)
            return RmcPendingChangesType.Untested;

        if (uncommittedChanges != null && uncommittedChanges.Value)
            return RmcPendingChangesType.Uncommitted;

        return RmcPendingChangesType.NoPendingChanges;
    }

    internal static void EnterTestModeForUncommittedChanges()
    {
      RmdStatusQuerier rmdStatusQuerier = new RmdStatusQuerier();
      if (rmdStatusQuerier.IsInTestLogic())
      {
        //We are already in Test mode   
        return;
      }

      if (!rmdStatusQuerier.IsInRmd())
      {
        return;
      }

      //Clear debugging flag and this should be done before rungo will be triggered
      SELDALOR.Micro800Controller.ConnectedController.Instance.StartDebugging(false);

      //Go to test mode
      IRmdExecutableTask enterTest = RmdFacade.GetExecutableTask(TaskTypes.EnterTestLogic);
      enterTest.Execute();
    }

    internal static string BuildPendingChangeMessage(string action, IMicro800ConnectedController connectedController,
                                                        IIsa5ResourceImageInfo previousImageInfo,
                                                        IIsa5ResourceImageInfo compiledImageInfo,
                                                        IIsa5ResourceImageInfo runningImageInfo)
    {
      // An empty string means there is nothing to warn about; untested changes take priority over
      // uncommitted ones.
      IRmdStatusQuerier rmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
      if (!rmdStatusQuerier.IsInRmd() || !connectedController.IsOnline)
      {
        return string.Empty;
      }

      bool? haveUntestedChanges = RmdUtilities.HaveUntestedChanges(previousImageInfo, compiledImageInfo,
                                                                   runningImageInfo);
      bool? haveUncommittedChanges = RmdUtilities.HaveUncommittedChanges(connectedController);

      string message = string.Empty;
      if (haveUntestedChanges != null && haveUntestedChanges.Value)
      {
        message = RM.RmcQuitUntestedChangesMessage;
      }
      else if (haveUncommittedChanges != null && haveUncommittedChanges.Value)
      {
        message = string.Format(RM.RmcQuitUncommittedChangeMessage, action);
      }
      return message;
    }

    internal static bool IsRmcInProgress()
    {
      IRmdStatusQuerier rmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
      return rmdStatusQuerier.IsInRmd();
    }

    internal static bool IsCompilationUpToDate()
    {
      // Unsaved project changes make compilation count as stale even if the controller reports it
      // up to date.
      bool hasCompiledUnsavedChanges = GetCCWShellUtilities().IsProjectDirty();
      if (hasCompiledUnsavedChanges)
      {
        return false;
      }
      //IsCompilationUpToDate returns true if the Std compiling, linking, & loadable generation are done;
      //Precisely, it returns true during Rmc.
      return SELDALOR.Micro800Controller.ConnectedController.Instance.IsCompilationUpToDate;
    }

    internal static bool? HaveUntestedChanges(IIsa5ResourceImageInfo previousImageInfo,
                                              IIsa5ResourceImageInfo compiledImageInfo,
                                              IIsa5ResourceImageInfo runningImageInfo)
    {
      // Computed before the branches because both the RMC check and the inner comparison use it.
      bool isIsa5ProjUptodate = IsCompilationUpToDate();

      //any unsaved changes in ide means untested changes if in RMC mode, no matter online or offline.
      if (IsRmcInProgress() && !isIsa5ProjUptodate)
      {
        return true;
      }

      //From here, ide is not in Rmc nor has unsaved changes.

      if (!IsRmcAvailable())
      {
        return false;
      }

      if (!IsOnline())
      {
        return false;
      }

      return InnerHaveUntestedChanges(isIsa5ProjUptodate, previousImageInfo, compiledImageInfo, runningImageInfo);
    }

    internal static bool? HaveUncommittedChanges(IMicro800ConnectedController connectedController)
    {
      if (!IsOnline())
      {
        return false;
      }

      return InnerHaveUncommittedChanges(connectedController);
    }

    /// <summary>
    /// Null means unknown, either because there is no controller or because the query threw
    /// ApplicationException.
    /// </summary>
    internal static bool? InnerHaveUncommittedChanges(IMicro800ConnectedController connectedController)
    {
      if (connectedController == null)
      {
        return null;
      }

      //The result of UncommittedChanges is ambiguous.   
      //When user action is 'upload or enter run mode',uncommitted changes detection 
      //goes wholly onto device.
      //Method returns true if device is running test changes, in RMC
      //and returns false if device has saved its changes, not in RMC
      bool uncommittedChanges = false;
      try
      {
        uncommittedChanges = connectedController.HaveUncommittedChanges();
      }
      catch (ApplicationException e)
      {
        Logger.Debug(e.Message);
        return null;
      }
      return uncommittedChanges;
    }

    internal static bool? InnerHaveUntestedChanges(bool isIsa5ProjUptodate,
                                                     IIsa5ResourceImageInfo previousImageInfo,
                                                     IIsa5ResourceImageInfo compiledImageInfo,
                                                     IIsa5ResourceImageInfo runningImageInfo)
    {
      //Note that the runningImageInfo may be null for some release platforms, for example SD1068 and previous releases.
      //In this case, it returns null - need to check it somehow.
      if (runningImageInfo == null)
      {
        return null;
      }

      if (compiledImageInfo == null)
      {
        return null;
      }

      //Micro820 does not support lock state yet. In this case, previousImageInfo is null;
      if (previousImageInfo == null)
      {
        //The result of UntestedChanges is unambiguous.   
        //When user action is 'upload or enter run mode',untested changes detection only
        //goes onto device. 
        //Method returns true if isa5project is up to date and device is running test changes, 
        //in RMC; otherwise it returns false.

        bool isUntestedChanges = !isIsa5ProjUptodate &&
                                 AcfUtil.IsImageInfoMatch(runningImageInfo, compiledImageInfo);
        return isUntestedChanges;
      }

      //For Micro820, previousImageInfo is null since it doesn't support lock state yet. 
      if (isIsa5ProjUptodate)
      {
        //Condition: 1) ide is in Rmc;
        //           2) ide has no unsaved changes (by the nature, device doesn't)
        //         => only Crc with which changes are being tested to device. 
        
        //To know whether user have made new changes to the project, one can compare current project with the running info on device,
        //or compare the last locked state with the on running info on device.
        bool areCrcSame = AcfUtil.IsImageInfoMatch(runningImageInfo, previousImageInfo);
        bool isNotMatched = AcfUtil.IsImageInfoMatch(previousImageInfo, compiledImageInfo) == false;
        bool isUntestedChanges = areCrcSame && isNotMatched;
        return isUntestedChanges;
      }

      //Condition: 1) ide is not in Rmc;
      //           2) ide has no unsaved changes (by the nature, device doesn't)
      //         => only Crc with which changes are being tested to device + Crc with which changes are being tested
      //            to project file.

      //Comitted changes are assumed to have been downloaded to controller.
      //Condition: all changes got compiled.
      //          => ALL Crc's with saved change or test change should be identical always (saved change on Run mode will be Untested changes on TMODE);
      //             otherwise uncommitted changes found.

      //In other words, any new coming changes or changes being tested is always ended up with the state
      //of the changes being committed. There is no chances so far to create another local running information
      //on the PC/IDE; ie. a situation that the Runnnig infomation based on local PC/IDE is different from 
      //that on the device (ie. a situation similar to uncommitted changes) does NOT exits.
      //NOTE: a situation of local Running info mis-match with that on device will be 'uncommitted changes'

      //Why "AcfUtil.IsImageInfoMatch(previousImageInfo, runningImageInfo)" is not qualified:
      //previousImageInfo is for Saved Change, while runningImageInfo is for Test Change (on Run Mode).
      { // a block of its own: the branch above declares the same name
      bool areCrcSame = AcfUtil.IsImageInfoMatch(runningImageInfo, compiledImageInfo);

      return areCrcSame;
      }
    }
    #endregion

    #region Private method
    //Internal use only
    //internal use only
    private static CommandBar GetTargetCommandBar()
    {
      // Identifies the run-mode toolbar; show and hide both act on the bar found with this id.
      Guid CommandToolBarGuid = new Guid("F7D232CD-B8F1-4195-B39A-57B6D2005E14");
      IVsProfferCommands profferCommands = VsServiceUtils.GetGlobalService(typeof(IVsProfferCommands)) as IVsProfferCommands;
      // Null results from the service or the lookup are not checked, so show or hide would throw
      // when the toolbar is missing.
      return profferCommands.FindCommandBar(IntPtr.Zero, ref CommandToolBarGuid, 4352u) as CommandBar;
    }
    #endregion
  }
}
