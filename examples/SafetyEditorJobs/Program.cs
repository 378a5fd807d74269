using System;
using System.Collections.Generic;
using BelmemexRelaySimulator;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using TORLELIX.SLE.SafetyLogicValidator;
using TORLELIX.StateManager;

namespace SafetyEditorJobs
{
    /// <summary>
    /// Plays the host of the safety relay editor against a simulated CR30: builds a logic
    /// (E-stop -> AND -> immediate output), validates it, saves and reloads it, then connects to
    /// the relay, uploads its files and downloads them.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Registers the device data manager and the SLE data manager as services before anything
        /// below validates, saves or goes online.
        /// </summary>
        private static int Main()
        {
            DeviceConfiguration project = new DeviceConfiguration();
            BelmemexServicesProvider.Instance.AddService(typeof(IDeviceDataManager), new DeviceDataManager(project, new DeviceMetaData()));
            SafetyLogicEditorModelV7 model = new SafetyLogicEditorModelV7();
            SLEDataManager sleData = new SLEDataManager();
            sleData.AddSafetyEditorWorkspace("CR30", new SafetyEditorWorkspace(model));
            // Selects the workspace just added, by the same "CR30" key.
            sleData.OnDeviceSelectionChanged("CR30");
            BelmemexServicesProvider.Instance.AddService(typeof(ISLEDataManager), sleData);

            model.IOConfig.SetTerminalParam(new IOParams((byte)EmbededTerminalType.TestOutputA, 0), 12);
            // The 12 passed here is the same value set on test output A just above.
            model.AppConfigPart1.SetSMFParams(new SMFParams { Type = 2, Param0 = FWMatrixHelper.ConvertTestSourcesToSMFParam0(12, 0, 0), Param3 = 2, Param4 = 1 }, 0);
            model.ExtraData.SetSmfExtraParams(new SMFExtraParams(2, (byte)PulseTestingType.Reset), 0);
            model.AppConfigPart1.SetLLAParams(new LLAParams { Type = 1, Param0 = 0x01 }, 0);
            model.AppConfigPart2.SetSOFParams(new SOFParams { Type = 1 }, 0);
            FunctionBlockTerminalInformation outputs = new FunctionBlockTerminalInformation(0, 1);
            outputs.SetIOInformation(new IOInformation(IOSource.Embedded, 18), 0);
            model.ExtraData.SetSOFOutputInformation(outputs);
            model.FBAliasConfig.SetSMFAlias(0, "EStop_1");
            model.FBAliasConfig.SetSOFAlias(0, "Output_1");

            Report("validate connected logic", new LogicValidatorV7().Validate(model));
            // Removing the AND block makes the second validation run on a logic that is no longer
            // connected.
            model.AppConfigPart1.SetLLAParams(null, 0);
            Report("validate without the AND block", new LogicValidatorV7().Validate(model));
            // Puts back the same AND block, so the logic saved below is the one validated first.
            model.AppConfigPart1.SetLLAParams(new LLAParams { Type = 1, Param0 = 0x01 }, 0);

            model.SaveSafetyConfigFiles();
            // Clearing before the load means the values printed next come from the saved files,
            // not from memory. With the round trip intact it prints type 2, alias EStop_1 and
            // terminal 18.
            model.ClearSafetyConfigFiles();
            model.LoadSafetyConfigFiles();
            Console.WriteLine("reloaded: SMF 0 type {0}, alias {1}, SOF 0 output terminal {2}",
                model.AppConfigPart1.GetSMFParams(0).Type, model.FBAliasConfig.GetSMFAlias(0),
                model.ExtraData.GetSOFOutputInformation(0).GetIOInformation(0).TerminalNumber);

            SimulatedRelay relay = new SimulatedRelay();
            // The relay starts out holding the project's logic.
            CipFile relayLogic = ((CipFile)project.GetCIPObj(CIPDefConsts.CIP_APPConfigPart1FileA)).Copy();
            relay.Store(relayLogic);
            // The path must match a key of this network, or connecting finds no relay.
            OnlineSession session = new OnlineSession(new Dictionary<string, SimulatedRelay> { { "USB\\CR30", relay } }, project, "USB\\CR30");
            BELMEMEXStateManager manager = new BELMEMEXStateManager(session);
            Console.WriteLine("connect: {0}, in progress: {1}", manager.Connect(), manager.InProgress);
            Console.WriteLine("upload: {0}, in progress: {1}", manager.Upload(), manager.InProgress);
            // the relay's logic cleared: the download puts the project's back
            relay.Store(new CipFile(CIPDefConsts.CIP_APPConfigPart1FileA, SafetyFileKind.APP_CFG_PART1, 1, new string[0]));
            // Reads the relay's stored file after the download replaced the empty one stored
            // above.
            Console.WriteLine("download: {0}, relay SMF 0 type {1}", manager.Download(), relay.Read(CIPDefConsts.CIP_APPConfigPart1FileA).ConfigUserData[0]);
            // Changing the path before going offline makes the next connect look up a path the
            // network does not hold.
            session.Path = "USB\\missing";
            session.GoOffline();
            Console.WriteLine("connect to a missing relay: {0}", manager.Connect());
            return 0;
        }

        /// <summary>
        /// An empty list prints only the count line.
        /// </summary>
        private static void Report(string title, List<ValidationError> errors)
        {
            Console.WriteLine("{0}: {1} error(s)", title, errors.Count);
            foreach (ValidationError error in errors)
            {
                Console.WriteLine("  row {0}, column {1}: {2}", error.Row, error.Column, error.Message);
            }
        }
    }
}
