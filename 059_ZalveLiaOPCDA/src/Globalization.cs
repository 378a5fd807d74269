using System;

namespace ZalveLia.OPC.Globalization
{
  /// <summary>
  /// Names of the management items of the address space; compared case-insensitively with the element names.
  /// </summary>
  public static class ManagementVar
  {
    /// <summary>
    /// The values must stay equal to the element names they are matched against. Changing a string
    /// changes which item it selects. Because the matching ignores case, two values that differ
    /// only in case would select the same item.
    /// </summary>
    public const string ChangePassword = "ChangePassword";
    public const string CleanStorage = "CleanStorage";
    public const string CommAverageTime = "CommAverageTime";
    public const string CommMaxTime = "CommMaxTime";
    public const string CommMinTime = "CommMinTime";
    public const string CommNumber = "CommNumber";
    public const string CommandStatus = "CommandStatus";
    public const string CompileCrc = "CompileCrc";
    public const string CompileDate = "CompileDate";
    public const string CompileVersion = "CompileVersion";
    public const string ConfigManagement = "ConfigManagement";
    public const string ConnectToSecondaryIP = "ConnectToSecondaryIP";
    public const string CreateResource = "CreateResource";
    public const string CurrentBreakFBname = "CurrentBreakFBname";
    public const string CustomCommand = "CustomCommand";
    public const string CycleTime = "CycleTime";
    public const string DRV = "DRV";
    public const string Diagnostics = "Diagnostics";
    public const string DownloadRoutingTable = "DownloadRoutingTable";
    public const string DownloadSymbolTable = "DownloadSymbolTable";
    public const string DownloadUserFiles = "DownloadUserFiles";
    public const string DownloadingProjectFile = "DownloadingProjectFile";
    public const string DownloadingProjectPercentage = "DownloadingProjectPercentage";
    public const string DownloadingResFile = "DownloadingResFile";
    public const string DownloadingResPercentage = "DownloadingResPercentage";
    public const string EnableRedundancy = "EnableRedundancy";
    public const string EnterPassword = "EnterPassword";
    public const string ForceTransition = "ForceTransition";
    public const string GetActiveResList = "GetActiveResList";
    public const string GetBreakpointList = "GetBreakpointList";
    public const string GetCallStack = "GetCallStack";
    public const string GetCustomCommandReturnCode = "GetCustomCommandReturnCode";
    public const string GetCustomCommandReturnCodeString = "GetCustomCommandReturnCodeString";
    public const string GetCustomCommandServerState = "GetCustomCommandServerState";
    public const string GetResourceCapabilities = "GetResourceCapabilities";
    public const string GetStoredResList = "GetStoredResList";
    public const string GetSystemEvents = "GetSystemEvents";
    public const string HotRestartFreeze = "HotRestartFreeze";
    public const string HotRestartRestore = "HotRestartRestore";
    public const string Info2 = "Info2";
    public const string KillResource = "KillResource";
    public const string LoadSymbols = "LoadSymbols";
    public const string OffLineDownload = "OffLineDownload";
    public const string OffLineDownloadAndSave = "OffLineDownloadAndSave";
    public const string OffLineUploadFiles = "OffLineUploadFiles";
    public const string OnLineChangeAccept = "OnLineChangeAccept";
    public const string OnLineChangeAcceptAndSave = "OnLineChangeAcceptAndSave";
    public const string OnLineChangeConfigure = "OnLineChangeConfigure";
    public const string OnLineChangeConfigureAndSave = "OnLineChangeConfigureAndSave";
    public const string OnLineChangeDownloadForAgreement = "OnLineChangeDownloadForAgreement";
    public const string PouInfo = "PouInfo";
    public const string PouManagement = "PouManagement";
    public const string RemoveAllBreakpoint = "RemoveAllBreakpoint";
    public const string RemoveBreakpoint = "RemoveBreakpoint";
    public const string RequestNumber = "RequestNumber";
    public const string RequestNumberPending = "RequestNumberPending";
    public const string ResourceCrcMismatch = "ResourceCrcMismatch";
    public const string ResourceManagement = "ResourceManagement";
    public const string Restore = "Restore";
    public const string RunningCrc = "RunningCrc";
    public const string RunningDate = "RunningDate";
    public const string RunningStatus = "RunningStatus";
    public const string RunningVersion = "RunningVersion";
    public const string Safety = "Safety";
    public const string SaveResourceCode = "SaveResourceCode";
    public const string ScheduledOthersRequestsPending = "ScheduledOthersRequestsPending";
    public const string Security = "Security";
    public const string SetBreakPoint = "SetBreakPoint";
    public const string StoredCrc = "StoredCrc";
    public const string StoredDate = "StoredDate";
    public const string StoredVersion = "StoredVersion";
    public const string TargetAlive = "TargetAlive";
  }

  /// <summary>
  /// The server's settings, read from its registry key by IsaOpcServer.InitializeLogger.
  /// </summary>
  public class ParamContainer
  {
    /// <summary>0 = simulator (.xws), 2 = C target (.xcc), else .xtc.</summary>
    public int TargetType;
    public bool MultipleProject;
    /// <summary>
    /// Starts true, so management items are on unless the settings turn them off.
    /// </summary>
    public bool ManagementVariable = true;
    public bool LockingSingleMember;
    /// <summary>
    /// Default port of the target connection, kept until the settings give another.
    /// </summary>
    public int TargetTcpPort = 1131;
    public bool HideMessageBox;
    /// <summary>
    /// Starts at 1, the neutral factor.
    /// </summary>
    public int IxlTimeoutMultiFactor = 1;
    /// <summary>
    /// 1033 is the Windows locale identifier for English (United States).
    /// </summary>
    public int CultureCode = 1033;
    /// <summary>
    /// Folders and file names of the log4net configuration and of the log are kept in separate
    /// fields. The file names have defaults; the folders start null.
    /// </summary>
    public string LogConfigPath;
    public string LogConfigFile = "log4net.xml";
    public string LogPath;
    public string LogFile = "ZalveLiaOPCDA.log";
    /// <summary>Project folders, separated by ';'.</summary>
    public string ProjectPath;
    public int RefreshRate = 100;
  }
}
