using System;
using System.Collections;
using System.Linq;
using System.Threading;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;
using Xunit;

namespace OpcDa.Tests
{
  /// <summary>
  /// All tests share one server and target, so each test waits for its own value instead of relying
  /// on what another test left behind.
  /// </summary>
  public class ServerTests : IClassFixture<ServerFixture>
  {
    /// <summary>
    /// Result code every rejected item in the last test must carry.
    /// </summary>
    const int InvalidItem = unchecked((int)0xC0040008);
    readonly ServerFixture f;

    public ServerTests(ServerFixture fixture) { f = fixture; }

    static string[] Ids(ArrayList elements)
    {
      return elements.Cast<DaAddressSpaceElement>().Select(e => e.ItemId).ToArray();
    }

    [Fact]
    public void Start_BuildsTheAddressSpaceFromTheSampleProject()
    {
      Assert.True(f.Logged("Starting Fenlevio Gateway OPC Server"));
      Assert.Contains("cfg1", Ids(f.Opc.Browse("")));
      Assert.Contains("cfg1.ConfigManagement", Ids(f.Opc.Browse("cfg1")));
      string[] resource = Ids(f.Opc.Browse("cfg1.res1"));
      Assert.Contains("cfg1.res1.v_dint", resource);
      Assert.Contains("cfg1.res1.v_string", resource);
      Assert.Contains("cfg1.res1.ResourceManagement", resource);
      DaAddressSpaceElement dint = f.Opc.Browse("cfg1.res1").Cast<DaAddressSpaceElement>().First(e => e.Name == "v_dint");
      Assert.Equal(typeof(int), dint.Datatype);
    }

    [Fact]
    public void Read_GivesTheTargetsValue()
    {
      // The target holds v_dint at 0x14, most significant byte first: 0,0,0,42 is 0x0000002A,
      // which is 42.
      f.Target.Poke(0x14, new byte[] { 0, 0, 0, 42 });
      DaItemResult r = f.ReadUntil("cfg1.res1.v_dint", x => x.Value != null && x.Value.Quality == EnumQuality.GOOD && 42.Equals(x.Value.Data));
      Assert.Equal(EnumResultCode.S_OK, r.Result);
      Assert.Equal(EnumQuality.GOOD, r.Value.Quality);
      Assert.Equal(42, r.Value.Data);
    }

    [Fact]
    public void Write_ChangesTheTargetAndReadsBack()
    {
      Assert.Equal(EnumResultCode.S_OK, f.Opc.Write("cfg1.res1.v_dint", "7").Result);
      Assert.Equal(new byte[] { 0, 0, 0, 7 }, f.Target.Peek(0x14, 4));
      // Each bit item reads one bit of v_dint: 7 is binary 0111, so bit 2 is set and bit 3 is
      // clear.
      Assert.Equal(7, f.ReadUntil("cfg1.res1.v_dint", x => 7.Equals(x.Value.Data)).Value.Data);
      Assert.Equal(true, f.ReadUntil("cfg1.res1.v_dint.2", x => x.Value.Quality == EnumQuality.GOOD).Value.Data);
      Assert.Equal(false, f.ReadUntil("cfg1.res1.v_dint.3", x => x.Value.Quality == EnumQuality.GOOD).Value.Data);
    }

    [Fact]
    public void WriteRunningStatus_StopsAndStartsTheResource()
    {
      f.ReadUntil("cfg1.res1.v_dint", x => x.Value.Quality == EnumQuality.GOOD);
      string status = "cfg1.res1.ResourceManagement.Safety.RunningStatus";
      // The resource must be started again at the end, or later reads of the shared target would
      // fail.
      Assert.Equal(EnumResultCode.S_OK, f.Opc.Write(status, 6).Result);
      Assert.False(f.Target.IsRunning);
      // After the stop, the status item reads back as the byte 4, not as the value that was
      // written.
      Assert.Equal((byte)4, f.Opc.Read(new[] { status })[0].Value.Data);
      Assert.Equal(EnumResultCode.S_OK, f.Opc.Write(status, 8).Result);
      Assert.True(f.Target.IsRunning);
    }

    [Fact]
    public void Subscription_ReportsChangesMadeInTheTarget()
    {
      object seen = null;
      var changed = new ManualResetEvent(false);
      // The callback may also fire for earlier values, so only a GOOD 12 counts.
      object sub = f.Opc.Subscribe("cfg1.res1.v_int", 100, (id, v) =>
      {
        if (v.Quality == EnumQuality.GOOD && ((short)12).Equals(v.Data)) { seen = v.Data; changed.Set(); }
      });
      // The two bytes at 0x80 form the 16-bit v_int, most significant byte first: 0,12 gives 12.
      f.Target.Poke(0x80, new byte[] { 0, 12 });
      Assert.True(changed.WaitOne(10000));
      f.Opc.Unsubscribe(sub);
      Assert.Equal((short)12, seen);
    }

    [Fact]
    public void ReadProperty_IsAnsweredFromTheItem()
    {
      // The extra argument reads a property of the item instead of its value.
      DaItemResult r = f.Opc.Read(new[] { "cfg1.res1.v_dint" }, 101)[0];
      Assert.Equal(EnumResultCode.S_OK, r.Result);
      Assert.Equal("description", r.Value.Data);
    }

    [Fact]
    public void CustomCommand_WithTooManyArguments_IsRefusedAndTheConfigStillAnswers()
    {
      DaItemResult r = f.Opc.Write("cfg1.ConfigManagement.customcommand", "C=1,A=1,B=2,C=3,D=4,E=5");
      Assert.Equal(unchecked((int)0x80040005), (int)r.Result);
      // The refused command must leave the configuration answering.
      Assert.Equal(true, f.Opc.Read(new[] { "cfg1.ConfigManagement.targetalive" })[0].Value.Data);
    }

    [Fact]
    public void Read_RejectsUnknownItemsBranchesAndBitsOutOfRange()
    {
      // v_int is 16-bit, so bit 16 is out of range, and a real has no bit items.
      DaItemResult[] r = f.Opc.Read(new[] { "nosuch.item", "cfg1.res1", "cfg1.res1.v_int.16", "cfg1.res1.v_real.1" });
      Assert.All(r, x => Assert.Equal(InvalidItem, (int)x.Result));
    }
  }
}
