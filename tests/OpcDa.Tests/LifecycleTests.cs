using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace OpcDa.Tests
{
  public class LifecycleTests
  {
    [Fact]
    public void ShutdownRequest_EndsMainWithTheClosingLogLines()
    {
      using (var server = new ServerFixture())
      {
        Assert.True(server.Shutdown());
        Assert.True(server.Logged("Closing ZalveLia OPC Server"));
        Assert.True(server.Logged("OPC Server Closed"));
      }
    }

    [Fact]
    public void Read_WithTheTargetGone_GivesCommFailure()
    {
      using (var server = new ServerFixture())
      {
        server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality == Softing.OPCToolbox.EnumQuality.GOOD);
        server.Target.Dispose();
        var r = server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality != Softing.OPCToolbox.EnumQuality.GOOD);
        Assert.Equal(Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE, r.Value.Quality);
      }
    }

    [Fact]
    public void RegServer_RegistersTheServer_UnregServerRemovesIt_AndBothEndTheProgram()
    {
      string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZalveLia.OPC.DA.exe");
      const string key = @"SOFTWARE\Classes\ZalveLia.OPC.DA";
      Assert.DoesNotContain("CreateZalveLiaProjectsTree", Run(exe, "/RegServer"));
      using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key + @"\LocalServer32"))
        Assert.Equal(exe, k.GetValue(""));
      Run(exe, "/UnregServer");
      Assert.Null(Registry.LocalMachine.OpenSubKey(key));
    }

    static string Run(string exe, string option)
    {
      var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + option)
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        WorkingDirectory = Path.GetTempPath()
      };
      info.EnvironmentVariables["MONO_IOMAP"] = "all";
      using (Process p = Process.Start(info))
      {
        string output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(30000));
        Assert.Contains("OpcForm Main Registration succeeded", output);
        return output;
      }
    }
  }
}
