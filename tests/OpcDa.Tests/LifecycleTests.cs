using System;
using Xunit;

namespace OpcDa.Tests
{
  /// <summary>
  /// Every test builds its own server because each shuts it down or stops the target, which a
  /// shared fixture could not survive.
  /// </summary>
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
        // The item must first read GOOD, so the bad quality after the dispose can only come from
        // the target being gone.
        server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality == Softing.OPCToolbox.EnumQuality.GOOD);
        server.Target.Dispose();
        var r = server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality != Softing.OPCToolbox.EnumQuality.GOOD);
        Assert.Equal(Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE, r.Value.Quality);
      }
    }

    [Fact]
    public void Write_WhileTheResourceIsNotRunning_FailsAndReadsComeBackWithTheResource()
    {
      using (var server = new ServerFixture())
      {
        // As above, a GOOD read first ties the later bad quality to the state change.
        server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality == Softing.OPCToolbox.EnumQuality.GOOD);
        server.Target.ResourceState = 7;   // never started
        server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality != Softing.OPCToolbox.EnumQuality.GOOD);
        // The write is tried only once the item reads bad, so the resource is known to be down.
        Assert.NotEqual(Softing.OPCToolbox.EnumResultCode.S_OK, server.Opc.Write("cfg1.res1.v_dint", "5").Result);
        server.Target.ResourceState = 5;   // started
        // Reads must recover once the state is set back, without restarting the server.
        var r = server.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality == Softing.OPCToolbox.EnumQuality.GOOD);
        Assert.Equal(Softing.OPCToolbox.EnumQuality.GOOD, r.Value.Quality);
      }
    }
  }
}
