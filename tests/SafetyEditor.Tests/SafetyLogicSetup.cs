using BelmemexRelaySimulator;
using TORLELIX.ModelInterface;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using Xunit;

namespace SafetyEditor.Tests
{
    /// <summary>
    /// Every test in this collection runs serially, because they all replace services on the
    /// process-wide provider.
    /// </summary>
    [CollectionDefinition("Belmemex services", DisableParallelization = true)]
    public class BelmemexServicesCollection
    {
    }

    /// <summary>
    /// Registers a CR30 project and the editor's data manager as the host package would, and
    /// builds a small logic: E-stop SMF 0 (2 inputs, test source A on terminal 12) into AND LLA 0,
    /// immediate SOF 0 driving terminal 18.
    /// </summary>
    internal static class SafetyLogicSetup
    {
        /// <summary>
        /// Each call registers a new DeviceDataManager over a fresh project and replaces the one
        /// from any earlier test. Callers that need to reach the project keep the returned value.
        /// </summary>
        public static DeviceConfiguration RegisterProject()
        {
            DeviceConfiguration project = new DeviceConfiguration();
            BelmemexServicesProvider.Instance.AddService(typeof(IDeviceDataManager), new DeviceDataManager(project, new DeviceMetaData()));
            return project;
        }

        public static SafetyLogicEditorModelV7 CreateActiveModel()
        {
            SafetyLogicEditorModelV7 model = new SafetyLogicEditorModelV7();
            SLEDataManager dataMgr = new SLEDataManager();
            dataMgr.AddSafetyEditorWorkspace("CR30", new SafetyEditorWorkspace(model));
            // The device name must be the key passed to AddSafetyEditorWorkspace, or no workspace
            // is selected.
            dataMgr.OnDeviceSelectionChanged("CR30");
            BelmemexServicesProvider.Instance.AddService(typeof(ISLEDataManager), dataMgr);
            return model;
        }

        public static void BuildLogic(SafetyLogicEditorModelV7 model)
        {
            model.IOConfig.SetTerminalParam(new IOParams((byte)EmbededTerminalType.InputNC, 0), 0);
            model.IOConfig.SetTerminalParam(new IOParams((byte)EmbededTerminalType.InputNC, 0), 1);
            // Terminal 12 must be a test output A, because SMF 0's Param0 names terminal 12 as its
            // test source. The load test checks this type.
            model.IOConfig.SetTerminalParam(new IOParams((byte)EmbededTerminalType.TestOutputA, 0), 12);

            SMFParams estop = new SMFParams { Type = 2, Param0 = FWMatrixHelper.ConvertTestSourcesToSMFParam0(12, 0, 0) };
            estop.SetInputTerminals(new byte?[] { 1, 2 });
            model.AppConfigPart1.SetSMFParams(estop, 0);
            // UniqueId 2 is checked again after the files are reloaded.
            model.ExtraData.SetSmfExtraParams(new SMFExtraParams(2, (byte)PulseTestingType.Reset), 0);

            byte p0, p1, p2;
            // Packs the list of SMF indexes into three parameter bytes; the list { 0 } wires SMF 0
            // into LLA 0.
            FWMatrixHelper.ConvertSMFListToLLAParams(new System.Collections.Generic.List<byte> { 0 }, out p0, out p1, out p2);
            model.AppConfigPart1.SetLLAParams(new LLAParams { Type = 1, Param0 = p0, Param1 = p1, Param2 = p2 }, 0);
            // Connection data for LLA 0 with a single pin, fed from function block output 0.
            LogicFunctionConnectionData llaInputs = new LogicFunctionConnectionData(0, 1);
            llaInputs.SetPinConnectInformation(new PinConnectionInformation(ConnectedFunctionType.LFFunctionBlockOutput, 0), 0);
            model.ExtraData.SetLLAConnectionData(llaInputs);

            model.AppConfigPart2.SetSOFParams(new SOFParams { Type = 1, Param0 = 0 }, 0);
            FunctionBlockTerminalInformation sofOutputs = new FunctionBlockTerminalInformation(0, 1);
            // SOF 0's only output drives embedded terminal 18.
            sofOutputs.SetIOInformation(new IOInformation(IOSource.Embedded, 18), 0);
            model.ExtraData.SetSOFOutputInformation(sofOutputs);

            model.FBAliasConfig.SetSMFAlias(0, "EStop_1");
            model.FBAliasConfig.SetSOFAlias(0, "Output_1");
        }
    }
}
