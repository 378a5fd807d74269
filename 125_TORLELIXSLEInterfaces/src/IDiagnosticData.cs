using System;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Live diagnostic state read back from the device.
    /// </summary>
    public interface IDiagnosticData
    {
        /// <summary>
        /// This event is fired when Diagnostic is enabled and any of the bytes in diagnostic pages have changed.
        /// This event CANNOT be fired when Diagnostic is disabled. 
        /// </summary>
        event EventHandler FileContentChanged;

        /// <summary>
        /// Returns the embedded terminal's physical state by terminal number.
        /// </summary>
        /// <param name="terminalNumberOnUI"></param>
        /// <returns></returns>
        bool GetEmbeddedTerminalState(byte terminalNumberOnUI);

        /// <summary>
        /// Plug-in terminals are also addressed by slot and pin direction.
        /// </summary>
        bool GetPluginTerminalState(int slotIndex, IOPinType ioType, byte terminalNumberOnUI);

        bool GetFunctionBlockInstanceState(SafetyFunctionLane lane, byte instanceId);

        bool GetSOFReadyToStartState(byte instanceId);

        bool GetCrossTerminalState(byte terminalNumber);

        /// <summary>
        /// Returns the SMF fault code as a raw byte.
        /// </summary>
        byte GetSMFFaultCode(byte instanceId);

        bool GetSOFRetriggerFault(byte instanceId);

        bool GetModbusState(byte addressNumber);
    }
}
