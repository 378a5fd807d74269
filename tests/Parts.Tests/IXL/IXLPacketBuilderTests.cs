using System.Linq;
using SELDALOR.IXL;
using TorvaZa.ConnectedComponentsWorkbench.IXL;
using Xunit;

namespace Parts.Tests.IXL
{
    public class IXLPacketBuilderTests
    {
        [Fact]
        public void CheckPasswordPacket_FramesThePasswordForTheResource()
        {
            // The first eleven bytes are the header, with the request code last; the eight
            // password bytes follow, then a closing 0xAA.
            byte[] packet = IXLPacketBuilder.CheckPasswordPacket(0x10203, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

            Assert.Equal(new byte[] { 0x02, 0x03, IXLStandard.INL_ISXS_MSG_PROC_QUE, 0, 0, 0, 18, 0, 0, 0xAA, IXLStandard.ISA_RQ_CONFPASSWD_CHECK },
                packet.Take(11).ToArray());
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0xAA }, packet.Skip(11).ToArray());
        }
    }
}
