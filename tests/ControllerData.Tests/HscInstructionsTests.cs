using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;

namespace ControllerData.Tests
{
    // The HSC instruction file (143) as it is downloaded to the controller and uploaded back: big-endian words.
    public class HscInstructionsTests
    {
        [Fact]
        public void Hsc_instruction_file_is_written_big_endian_and_read_back()
        {
            var file = new HSCInstructionsCIP();
            file.AddHscInstruction(0, eMotionHscMode.HSCCounting);
            HSCInstructionModeCounter counter = file.HscInstructionInfos[0].HscInstructionModeCounters[1];
            counter.Mode = 2;
            counter.NumberOfPulse = 0x01020304;

            byte[] packet = file.ToPacket(null);
            // The record count, the slot, the mode: big-endian words.
            Assert.Equal(new byte[] { 0, 1, 0, 1, 0, 2 }, new[] { packet[0], packet[1], packet[2], packet[3], packet[4], packet[5] });

            var uploaded = new HSCInstructionsCIP();
            uploaded.FromPacket(null, packet);
            HSCInstructionModeCounter read = uploaded.HscInstructionInfos[0].HscInstructionModeCounters[1];
            Assert.Equal(2u, read.Mode);
            Assert.Equal(0x01020304u, read.NumberOfPulse);
        }
    }
}
