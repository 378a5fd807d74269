/*
 * Checks that the command handler for setting the startup screen on screen nodes reports itself
 * enabled. It also checks that the handler supplies the StartupScreen caption when queried for a
 * node whose selection tag holds screen properties.
 */
using System.ComponentModel.Design;
using SELDALOR.PVC.Globalization;
using SELDALOR.PVC.vsx;
using SELDALOR.PVC.vsx.Nodes;
using Xunit;
using ZalveLia.Acf.Core.Authoring;

namespace PanelDesigner.Tests
{
    /// <summary>The workbench package's screen node (120): its context menu commands, as the tree asks them.</summary>
    public class PvcScreenNodeTests
    {
        [Fact]
        public void SetStartupScreenCommandIsCaptionedAsSuchOnAScreen()
        {
            new PvcScreenNodeType().InitCommands();
            var node = new PvcScreenNode();
            ((AcfSelection)node.Selection).Tag = new PvcScreenNodeProperties { ScreenNum = 3 };
            string text = null;

            var command = AcfTreeNodeTypeService.GetCommandHandler(VSCT.GuidPvcScreenNode, new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_SetStartupScreenCommand));

            // The caption arrives through the ref text, which starts null, so the expected caption
            // can only have come from the handler.
            Assert.Equal(AcfCommandStatus.ENABLED, command.QueryStatus(node, ref text));
            Assert.Equal(ShellAndIFRes.StartupScreen, text);
        }
    }
}
