using System;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerParts.Tests
{
    public class UiAndMetadataTests
    {
        [Fact]
        public void IntegerBoxKeepsValuesWithinItsType()
        {
            using (var box = new IntegerBox())
            {
                box.ValueType = typeof(byte);
                box.Value = 200;
                Assert.Equal(200m, box.Value);
                Assert.Throws<ArgumentOutOfRangeException>(() => box.Value = 300);
                Assert.Equal(200m, box.Value);
            }
        }

        [Fact]
        public void HscPlugInSupportValueGivesTheMode()
        {
            var feedback = new HSCSupportedModeParser("3");
            Assert.True(feedback.IsFeedbackModeSupported());
            Assert.Equal(eControllerSupportHSCMode.FBAndIdentification, feedback.GetCurrentControllerSupportHSCMode());

            var identification = new HSCSupportedModeParser("1");
            Assert.True(identification.IsIdentificationOnlySupported());
            Assert.False(identification.IsFeedbackModeSupported());

            var none = new HSCSupportedModeParser("");
            Assert.False(none.IsMotionSupported());
            Assert.Equal(eControllerSupportHSCMode.NotSupport, none.GetCurrentControllerSupportHSCMode());
        }

        [Fact]
        public void EveryPlugInPageEntryHasItsOwnModule()
        {
            Assert.Equal(UPModulePageType.DigitalIOUPB, UPTDBPageCreatorMetadata.UPTDBSubTreeNodeDefineDict[UPModulePhysicalIds.MOD_1762_OB16]);
            Assert.Equal(UPModulePageType.GeneralTDBUPB, UPTDBPageCreatorMetadata.UPTDBSubTreeNodeDefineDict[UPModulePhysicalIds.MOD_1764_OW16]);
        }
    }
}
