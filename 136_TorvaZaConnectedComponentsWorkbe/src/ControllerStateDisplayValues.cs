/*
 * Maps a controller's combined state to the values a connection view shows: a fault indicator, a
 * displayed mode, a soft-switch state, the user action in progress and a busy flag. Each instance
 * holds one such set of display values and compares by value through Equals and GetHashCode. The
 * static Lookup table is built once, when the class is first used, and pairs each listed
 * ControllerState with an instance. Callers look up a state and read the five properties. States
 * the table does not list have no display values here, so a lookup must allow for a miss.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Collections.Generic;
using ControllerModeValue = TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ControllerMode;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// One set of display values, set once through the constructor. The setters are private and
    /// nothing in the class calls them after construction, so a value stored in Lookup keeps its
    /// content for every reader that shares it.
    /// </summary>
    class ControllerStateDisplayValues
    {
        /// <summary>
        /// Takes all five display values at once and validates none of them, so any enum value,
        /// named or not, is stored as given. Every Lookup entry passes a userAction equal to the
        /// user action in its own key.
        /// </summary>
        public ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState majorFault, ConnectionPresenter.DisplayedMode controllerMode, ConnectionPresenter.SoftSwitch softSwitch, UserAction userAction, bool isBusy)
        {
            // Each argument is copied straight to its property. The order of these assignments
            // does not matter because none of them reads another.
            MajorFault = majorFault;
            // The type is DisplayedMode, not the controller's ControllerMode enum. The property
            // named ControllerMode therefore holds what is shown, not the mode the controller
            // reports. Inside this class the name ControllerMode resolves to this property, which
            // is why the table refers to the controller enum through the ControllerModeValue
            // alias.
            ControllerMode = controllerMode;
            SoftSwitch = softSwitch;
            // UserAction is the same enum type that ControllerState keys take, not a
            // ConnectionPresenter nested type, so the table can pass the key's action straight
            // through unchanged.
            UserAction = userAction;
            IsBusy = isBusy;
        }
        /// <summary>
        /// In Lookup this is NotAvailable only for the two entries built with the five-argument
        /// ControllerState overload. It is Faulted for every OperatingState.Fault key and OK for
        /// every other key.
        /// </summary>
        public ConnectionPresenter.MajorFaultState MajorFault { get; private set; }

        /// <summary>
        /// In Lookup this is Download for every OperatingState.Download key. For Fault keys it
        /// follows the mechanical switch: Run gives Run, Program gives Program and Remote gives
        /// NotKnown. For NA keys it follows the controller mode, with the Remote switch turning Run
        /// into RunRemote and Program into ProgramRemote. For example, switch Run with mode Program
        /// shows Program.
        /// </summary>
        public ConnectionPresenter.DisplayedMode ControllerMode { get; private set; }

        /// <summary>
        /// For Fault keys the switch alone decides: Run gives RunDisabled, Program gives
        /// ProgramDisabled and Remote gives None. Download keys follow the same rule, except that
        /// Remote during FirmwareUpdate or MovingToRun gives ProgramDisabled. NA keys with the
        /// Remote switch give Run or Program to match the mode, except ProgramDisabled for mode
        /// Program during FirmwareUpdate or MovingToProgram. Other NA keys give RunDisabled for
        /// mode Run and ProgramDisabled for mode Program, except switch Run with mode Program
        /// during any action, which gives RunDisabled.
        /// </summary>
        public ConnectionPresenter.SoftSwitch SoftSwitch { get; private set; }

        /// <summary>
        /// Every Lookup entry repeats the user action from its key here, so a view can read the
        /// action from the display values alone, without the key.
        /// </summary>
        public UserAction UserAction { get; private set; }

        /// <summary>
        /// In Lookup this is true for every Connecting or MovingToProgram key and false for every
        /// None, MovingToRun or ShuttingDown key. For FirmwareUpdate, NA keys are busy only when
        /// the mode is Program, while Download and Fault keys are busy unless the switch is Run.
        /// For example, FirmwareUpdate with the Remote switch and mode Program is busy, but with
        /// mode Run it is not.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Value equality over the five properties, consistent with GetHashCode because both use
        /// the same fields. Null or an object of another type gives false. An instance of a derived
        /// class passes the cast and is compared on the same five properties.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Starts false so that every input that fails the type check below returns false
            // without a second branch.
            bool result = false;
            // The as-cast yields null instead of throwing for null or an unrelated type, which
            // sends those inputs to the false initial value.
            ControllerStateDisplayValues controllerStateDisplayValues = obj as ControllerStateDisplayValues;
            // Once past this check every comparison is on enums or a bool, all value types, so
            // none of them can throw.
            if (controllerStateDisplayValues != null)
            {
                // All five values must match. && stops at the first mismatch, so for example
                // differing MajorFault values return false without comparing the rest.
                result = MajorFault == controllerStateDisplayValues.MajorFault && ControllerMode == controllerStateDisplayValues.ControllerMode && SoftSwitch == controllerStateDisplayValues.SoftSwitch && UserAction == controllerStateDisplayValues.UserAction && IsBusy == controllerStateDisplayValues.IsBusy;
            }
            return result;
        }

        /// <summary>
        /// Packs the five fields into one int by shifting each into its own bit range: MajorFault
        /// in bits 0–3, ControllerMode in 4–7, SoftSwitch in 8–15, UserAction in 16–19 and IsBusy
        /// in bit 20. The values stay separate only while MajorFault, ControllerMode and UserAction
        /// are under 16 and SoftSwitch is under 256. Larger underlying values share bits; equal
        /// objects still get equal hashes, as Equals needs, but unequal ones collide more often.
        /// </summary>
        public override int GetHashCode()
        {
            // Worked example with underlying values MajorFault 1, ControllerMode 2, SoftSwitch 3,
            // UserAction 0 and IsBusy true: 1 | (2 << 4 = 32) | (3 << 8 = 768) | 0 | (1 << 20 =
            // 1048576) = 1049377. Using OR instead of addition gives the same result here because
            // the bit ranges do not overlap.
            return (
                (int)MajorFault
                | ((int)ControllerMode << 4)
                | ((int)SoftSwitch << 8)
                | ((int)UserAction << 16)
                | ((IsBusy ? 1 : 0) << 20));
        }

        /// <summary>
        /// Joins the five values in constructor order, separated by vertical bars. Enum values
        /// print by name when defined, otherwise as their number, and the flag prints as True or
        /// False.
        /// </summary>
        public override string ToString()
        {
            // For example, an instance holding OK, Run, RunDisabled, None and false formats as
            // "Display Values: OK | Run | RunDisabled | None | False".
            return string.Format("Display Values: {0} | {1} | {2} | {3} | {4}", MajorFault, ControllerMode, SoftSwitch, UserAction, IsBusy);
        }

        /// <summary>
        /// Built once by the static initializer, with a new key and value instance for each entry.
        /// The Dictionary matches keys through ControllerState's own Equals and GetHashCode, so
        /// those decide which stored state a queried one hits. An entry whose key equals an
        /// existing one makes Add throw during type initialization, after which the class cannot be
        /// used. For unlisted keys the indexer throws KeyNotFoundException and TryGetValue returns
        /// false. Unlisted keys include any Download key with ShuttingDown, and NA keys with switch
        /// Program and mode Run during FirmwareUpdate, MovingToProgram, ShuttingDown or Connecting.
        /// </summary>
        public static Dictionary<ControllerState, ControllerStateDisplayValues> Lookup =
            new Dictionary<ControllerState, ControllerStateDisplayValues>()
        {
            { new ControllerState(false, OperatingState.NA, UserAction.None, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.NotAvailable, ConnectionPresenter.DisplayedMode.NotAvailable, ConnectionPresenter.SoftSwitch.None, UserAction.None, isBusy: false) },
            { new ControllerState(false, OperatingState.NA, UserAction.Connecting, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.NotAvailable, ConnectionPresenter.DisplayedMode.NotAvailable, ConnectionPresenter.SoftSwitch.None, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.None, MechSwitchPosition.Run, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.None, MechSwitchPosition.Remote, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.RunRemote, ConnectionPresenter.SoftSwitch.Run, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.None, MechSwitchPosition.Remote, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.ProgramRemote, ConnectionPresenter.SoftSwitch.Program, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.None, MechSwitchPosition.Program, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.None, MechSwitchPosition.Run, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.None, MechSwitchPosition.Program, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToRun, MechSwitchPosition.Program, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToRun, isBusy: false) },
            // firmware update
            { new ControllerState(OperatingState.NA, UserAction.FirmwareUpdate, MechSwitchPosition.Run, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.FirmwareUpdate, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.FirmwareUpdate, MechSwitchPosition.Remote, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.RunRemote, ConnectionPresenter.SoftSwitch.Run, UserAction.FirmwareUpdate, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.FirmwareUpdate, MechSwitchPosition.Remote, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.ProgramRemote, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.FirmwareUpdate, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.FirmwareUpdate, MechSwitchPosition.Program, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.FirmwareUpdate, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.FirmwareUpdate, MechSwitchPosition.Run, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.FirmwareUpdate, isBusy: true) },
            // moving to program
            { new ControllerState(OperatingState.NA, UserAction.MovingToProgram, MechSwitchPosition.Run, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToProgram, MechSwitchPosition.Remote, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.RunRemote, ConnectionPresenter.SoftSwitch.Run, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToProgram, MechSwitchPosition.Remote, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.ProgramRemote, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToProgram, MechSwitchPosition.Program, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToProgram, MechSwitchPosition.Run, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToProgram, isBusy: true) },
            // moving to run
            { new ControllerState(OperatingState.NA, UserAction.MovingToRun, MechSwitchPosition.Run, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToRun, MechSwitchPosition.Remote, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.RunRemote, ConnectionPresenter.SoftSwitch.Run, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToRun, MechSwitchPosition.Remote, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.ProgramRemote, ConnectionPresenter.SoftSwitch.Program, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToRun, MechSwitchPosition.Program, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.MovingToRun, MechSwitchPosition.Run, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToRun, isBusy: false) },
            // shutdown
            { new ControllerState(OperatingState.NA, UserAction.ShuttingDown, MechSwitchPosition.Run, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.ShuttingDown, MechSwitchPosition.Remote, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.RunRemote, ConnectionPresenter.SoftSwitch.Run, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.ShuttingDown, MechSwitchPosition.Remote, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.ProgramRemote, ConnectionPresenter.SoftSwitch.Program, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.ShuttingDown, MechSwitchPosition.Program, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.NA, UserAction.ShuttingDown, MechSwitchPosition.Run, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.ShuttingDown, isBusy: false) },
            // connecting
            { new ControllerState(OperatingState.NA, UserAction.Connecting, MechSwitchPosition.Run, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.Connecting, MechSwitchPosition.Remote, ControllerModeValue.Run), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.RunRemote, ConnectionPresenter.SoftSwitch.Run, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.Connecting, MechSwitchPosition.Remote, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.ProgramRemote, ConnectionPresenter.SoftSwitch.Program, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.Connecting, MechSwitchPosition.Program, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.NA, UserAction.Connecting, MechSwitchPosition.Run, ControllerModeValue.Program), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.Connecting, isBusy: true) },

            // downloading
            { new ControllerState(OperatingState.Download, UserAction.None, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.Download, UserAction.None, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.None, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.Download, UserAction.None, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.Download, UserAction.FirmwareUpdate, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.FirmwareUpdate, isBusy: false) },
            { new ControllerState(OperatingState.Download, UserAction.FirmwareUpdate, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.FirmwareUpdate, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.FirmwareUpdate, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.FirmwareUpdate, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.Connecting, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.Connecting, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.None, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.Connecting, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.MovingToProgram, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.MovingToProgram, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.None, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.Download, UserAction.MovingToProgram, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToProgram, isBusy: true) },

            // faulted
            { new ControllerState(OperatingState.Fault, UserAction.None, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.None, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.NotKnown, ConnectionPresenter.SoftSwitch.None, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.None, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.None, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.FirmwareUpdate, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.FirmwareUpdate, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.FirmwareUpdate, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.NotKnown, ConnectionPresenter.SoftSwitch.None, UserAction.FirmwareUpdate, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.FirmwareUpdate, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.FirmwareUpdate, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.MovingToProgram, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.MovingToProgram, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.NotKnown, ConnectionPresenter.SoftSwitch.None, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.MovingToProgram, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToProgram, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.MovingToRun, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.MovingToRun, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.NotKnown, ConnectionPresenter.SoftSwitch.None, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.MovingToRun, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToRun, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.ShuttingDown, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.ShuttingDown, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.NotKnown, ConnectionPresenter.SoftSwitch.None, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.ShuttingDown, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.ShuttingDown, isBusy: false) },
            { new ControllerState(OperatingState.Fault, UserAction.Connecting, MechSwitchPosition.Run, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Run, ConnectionPresenter.SoftSwitch.RunDisabled, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.Connecting, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.NotKnown, ConnectionPresenter.SoftSwitch.None, UserAction.Connecting, isBusy: true) },
            { new ControllerState(OperatingState.Fault, UserAction.Connecting, MechSwitchPosition.Program, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.Faulted, ConnectionPresenter.DisplayedMode.Program, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.Connecting, isBusy: true) },

            { new ControllerState(OperatingState.Download, UserAction.MovingToRun, MechSwitchPosition.Remote, ControllerModeValue.NotKnown), new ControllerStateDisplayValues(ConnectionPresenter.MajorFaultState.OK, ConnectionPresenter.DisplayedMode.Download, ConnectionPresenter.SoftSwitch.ProgramDisabled, UserAction.MovingToRun, isBusy: false) },
        };
    }
}
