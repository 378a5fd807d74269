using System;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using Xunit;

namespace SafetyEditor.Tests
{
    [Collection("Belmemex services")]
    public class SafetyLogicModelTests
    {
        [Fact]
        public void SavedLogicLoadsBackFromTheDeviceFiles()
        {
            SafetyLogicSetup.RegisterProject();
            SafetyLogicEditorModelV7 model = SafetyLogicSetup.CreateActiveModel();
            SafetyLogicSetup.BuildLogic(model);

            model.SaveSafetyConfigFiles();
            // Clearing before loading proves the values checked below come from the saved files
            // and not from what BuildLogic left in memory.
            model.ClearSafetyConfigFiles();
            Assert.Null(model.AppConfigPart1.GetSMFParams(0));
            model.LoadSafetyConfigFiles();

            SMFParams smf = model.AppConfigPart1.GetSMFParams(0);
            Assert.Equal(new byte[] { 2, 0x01, 0, 0, 2, 1 }, new[] { smf.Type, smf.Param0, smf.Param1, smf.Param2, smf.Param3, smf.Param4 });
            // Unpacking LLA 0's Param0 must give back the single SMF index 0 that BuildLogic
            // packed into it.
            Assert.Equal(new byte[] { 0 }, FWMatrixHelper.ConvertLLAParamsToSMFList(model.AppConfigPart1.GetLLAParams(0).Param0, 0, 0));
            Assert.Equal(1, model.AppConfigPart2.GetSOFParams(0).Type);
            Assert.Equal((byte)EmbededTerminalType.TestOutputA, model.IOConfig.GetTerminalParam(12).Type);
            Assert.Equal(2, model.ExtraData.GetSmfExtraParams(0).UniqueId);
            PinConnectionInformation pin = model.ExtraData.GetLLAConnectionData(0).GetPinConnectInformation(0);
            Assert.Equal(ConnectedFunctionType.LFFunctionBlockOutput, pin.PinDataType);
            Assert.Equal(18, model.ExtraData.GetSOFOutputInformation(0).GetIOInformation(0).TerminalNumber);
            Assert.Equal("EStop_1", model.FBAliasConfig.GetSMFAlias(0));
            Assert.Equal("Output_1", model.FBAliasConfig.GetSOFAlias(0));
            // A fresh load leaves the model not dirty.
            Assert.False(model.IsSLEDirty);
        }

        [Fact]
        public void ConfigDataOfWrongSizeIsIgnoredAndBrokenExtraDataThrows()
        {
            SafetyLogicSetup.RegisterProject();
            SafetyLogicEditorModelV7 model = SafetyLogicSetup.CreateActiveModel();
            SafetyLogicSetup.BuildLogic(model);

            // A 3-byte buffer is dropped without an error, and SMF 0 keeps the type set by
            // BuildLogic.
            model.AppConfigPart1.ConfigData = new byte[3];
            Assert.Equal(2, model.AppConfigPart1.GetSMFParams(0).Type);

            byte[] extra = model.ExtraData.ConfigData;
            // Overwrites the first 0xFF byte found from offset 4 onward (the variable calls it the
            // separator); setting the data back must then throw.
            int separator = Array.IndexOf(extra, (byte)0xFF, 4);
            extra[separator] = 0x00;
            Assert.Throws<Exception>(() => model.ExtraData.ConfigData = extra);
        }

        [Fact]
        public void DefinitionsGiveTheFourLanesAndFindSofByAlternativeType()
        {
            SafetyFunctionDefinitionParser parser = new SafetyFunctionDefinitionParser("CR30_FunctionDef_V8");

            Assert.Equal(new[] { SafetyFunctionLane.SMF, SafetyFunctionLane.LLA, SafetyFunctionLane.LLB, SafetyFunctionLane.SOF },
                         parser.Groups.Select(g => g.GroupTag).ToArray());
            IFunctionBlock estop = parser.GetSMFDefinition(2);
            Assert.Equal(2, estop.InputCount);
            Assert.False(string.IsNullOrEmpty(estop.DisplayedName));
            Assert.NotNull(estop.FunctionIcon);
            // SOF types 5 and 7 resolve to the very same definition instance.
            Assert.Same(parser.GetSOFDefinition(5), parser.GetSOFDefinition(7));
            // An unknown LLA type gives null rather than throwing.
            Assert.Null(parser.GetLLADefinition(99));
        }
    }
}
