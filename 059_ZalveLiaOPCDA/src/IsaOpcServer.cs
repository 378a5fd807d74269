using System;
using Microsoft.Win32;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Return codes of the server shell.
  /// </summary>
  public enum RetCode
  {
    Ok = 0,
    CommandLineRegistration = 1
  }

  /// <summary>
  /// The OPC server: reads its settings from the registry, drives the toolbox application through its life cycle and
  /// builds the namespace from the configured projects.
  /// </summary>
  public class IsaOpcServer
  {
    private static ParamContainer userParams = new ParamContainer();
    /// <summary>The settings' registry key under HKLM; Main sets it from Registry.ini.</summary>
    public static string SubKey = @"SOFTWARE\ZalveLia\CAMOPCServer";
    private MyCreator creator;

    public static ParamContainer UserParams
    {
      get { return userParams; }
    }

    /// <summary>
    /// Reads the settings from HKLM\SubKey; a missing key or value keeps its default.
    /// </summary>
    public static void InitializeLogger()
    {
      ParamContainer p = new ParamContainer();
      p.LogConfigPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SubKey))
      {
        if (key != null)
        {
          p.LogConfigPath = ReadString(key, "LogConfigPath", p.LogConfigPath);
          p.LogConfigFile = ReadString(key, "LogConfigFile", p.LogConfigFile);
          p.LogPath = ReadString(key, "LogPath", p.LogPath);
          p.LogFile = ReadString(key, "LogFile", p.LogFile);
          p.ProjectPath = ReadString(key, "ProjectPath", p.ProjectPath);
          p.CultureCode = ReadInt(key, "CultureCode", p.CultureCode);
          p.TargetType = ReadInt(key, "TargetType", p.TargetType);
          p.TargetTcpPort = ReadInt(key, "TargetTcpPort", p.TargetTcpPort);
          p.IxlTimeoutMultiFactor = ReadInt(key, "IxlTimeoutMultiFactor", p.IxlTimeoutMultiFactor);
          p.RefreshRate = ReadInt(key, "RefreshRate", p.RefreshRate);
          p.MultipleProject = ReadInt(key, "MultipleProject", p.MultipleProject ? 1 : 0) != 0;
          p.ManagementVariable = ReadInt(key, "ManagementVariable", p.ManagementVariable ? 1 : 0) != 0;
          p.LockingSingleMember = ReadInt(key, "LockingSingleMember", p.LockingSingleMember ? 1 : 0) != 0;
          p.HideMessageBox = ReadInt(key, "HideMessageBox", p.HideMessageBox ? 1 : 0) != 0;
        }
      }
      userParams = p;
    }

    private static string ReadString(RegistryKey key, string name, string def)
    {
      object v = key.GetValue(name);
      return v == null ? def : v.ToString();
    }

    private static int ReadInt(RegistryKey key, string name, int def)
    {
      object v = key.GetValue(name);
      int result;
      return v != null && int.TryParse(v.ToString(), out result) ? result : def;
    }

    public int Initialize()
    {
      Application.Instance.ShutdownRequest += new ShutdownRequestHandler(OpcForm.Shutdown);
      return (int)RetCode.Ok;
    }

    public int Prepare(MyCreator aCreator)
    {
      creator = aCreator;
      return Application.Instance.Initialize(aCreator);
    }

    /// <summary>
    /// Ok to go on, CommandLineRegistration for a COM registration switch, else the toolbox's failure code.
    /// </summary>
    public int ProcessCommandLine(string commandLine)
    {
      int result = Application.Instance.ProcessCommandLine(commandLine);
      if (result == (int)EnumResultCode.S_FALSE)
      {
        return (int)RetCode.CommandLineRegistration;
      }
      return ResultCode.SUCCEEDED(result) ? (int)RetCode.Ok : result;
    }

    public void LogDllUsed()
    {
      foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
      {
        if (a.GetName().Name.StartsWith("Softing") || a.GetName().Name.StartsWith("log4net"))
        {
          OpcForm.OPCLog.Info("Dll used: " + a.FullName);
        }
      }
    }

    public int Start()
    {
      return Application.Instance.Start();
    }

    /// <summary>
    /// Loads every project folder named in the ProjectPath setting (';' separated).
    /// </summary>
    public void BuildNameSpace()
    {
      Isa5Loader loader = new Isa5Loader(creator, userParams.RefreshRate);
      string firstProject = null;
      foreach (string path in (userParams.ProjectPath ?? "").Split(';'))
      {
        if (path.Trim().Length == 0)
        {
          continue;
        }
        loader.CreateZalveLiaProjectsTree(path.Trim(), userParams);
        if (firstProject == null)
        {
          string name = path.Trim().TrimEnd('\\', '/');
          firstProject = name.Substring(name.LastIndexOfAny(new char[] { '\\', '/' }) + 1).ToLowerInvariant();
        }
      }
      if (userParams.MultipleProject && firstProject != null)
      {
        ((IsaDaAddressSpaceRoot)Application.Instance.DaAddressSpaceRoot).DefaultProjectName = firstProject;
      }
    }

    public int Ready()
    {
      return Application.Instance.Ready();
    }

    public int Stop()
    {
      return Application.Instance.Stop();
    }

    public int Terminate()
    {
      Application.Instance.ShutdownRequest -= new ShutdownRequestHandler(OpcForm.Shutdown);
      return Application.Instance.Terminate();
    }
  }

  /// <summary>
  /// Writes what a crash dump would hold to the log: the place and the stack. (A native minidump is Windows only.)
  /// </summary>
  public static class OpcCrashDump
  {
    public static void CreateMiniDump(string where)
    {
      OpcForm.OPCLog.Error("CreateMiniDump: " + where + Environment.NewLine + Environment.StackTrace);
    }
  }
}
