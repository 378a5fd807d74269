/*
 * Represents an input terminal on the editor canvas and translates between flat terminal numbers
 * stored in the safety configuration and terminal items identified by source, pin type and
 * per-source number. The terminal owns an OutputPinVM. Whatever depends on what that pin feeds
 * (allowed terminal types, embedded type, connected block) is found by searching
 * EditorVM.ConnectLineVMList for the line whose output ID is that pin, and most of these lookups
 * throw when the line or the SMF input pin is missing. It also listens to the serial port driver
 * attribute to drop a Modbus selection and refresh the list, and Cleanup removes that handler.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Data;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class InputTerminalVM : TerminalVMBase
    {
        #region Constants

        /// <summary>
        /// Numbering layout with the default plug-in starts: embedded 1 to 18 (13 and above are
        /// muting pins), plug-in 1 is 19 to 34, plug-in 2 is 35 to 42, and Modbus is 43 to 58
        /// inclusive.
        /// </summary>
        private static readonly byte EmbeddedStartNumber = 1;
        private static readonly byte MultipleFunctionalStartNumber = 13;
        private static readonly byte ModbusStartNumber = 43;
        private static readonly byte ModbusEndNumber = 58;

        #endregion

        #region Private fields

        private static BELMEMEXLogger logger_;

        #endregion

        #region Private properties

        /// <summary>
        /// Taken from slot 0's InputStartIndex in the active device metadata and cast to byte; 19
        /// is used only when no metadata is loaded. The embedded and plug-in 1 range boundaries
        /// move with this value.
        /// </summary>
        private static byte PlugIn1StartNumber
        {
            get
            {
                if (VMBase.BELMEMEXActiveDeviceMetaData != null)
                {
                    return (byte)VMBase.BELMEMEXActiveDeviceMetaData.Slots[0].InputStartIndex;
                }
                return 19;
            }
        }

        /// <summary>
        /// Same as PlugIn1StartNumber but read from slot 1, falling back to 35; it is also the
        /// upper bound of the plug-in 1 range.
        /// </summary>
        private static byte PlugIn2StartNumber
        {
            get
            {
                if (VMBase.BELMEMEXActiveDeviceMetaData != null)
                {
                    return (byte)VMBase.BELMEMEXActiveDeviceMetaData.Slots[1].InputStartIndex;
                }
                return 35;
            }
        }

        /// <summary>
        /// Created lazily on first access and cached in the static field, so every instance uses
        /// the same logger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Null when nothing is selected; otherwise the item's per-source Number plus the start
        /// number of its source.
        /// </summary>
        public override byte? TerminalNumber
        {
            get
            {
                TerminalItemVM terminalItem = SelectedItem;

                if (terminalItem == null)
                {
                    return null;
                }

                byte terminalNumber = 0;
                byte startNumber = 0;
                switch (terminalItem.Source)
                {
                    case IOSource.Embedded:
                        startNumber = EmbeddedStartNumber;
                        break;
                    case IOSource.PlugIn1:
                        startNumber = PlugIn1StartNumber;
                        break;
                    case IOSource.PlugIn2:
                        startNumber = PlugIn2StartNumber;
                        break;
                    case IOSource.Modbus:
                        startNumber = ModbusStartNumber;
                        break;
                }

                // Example: an embedded item numbered 14 yields 14 + 1 = 15. A source outside the
                // four handled ones keeps startNumber 0, so the raw Number is returned.
                terminalNumber = (byte)(terminalItem.Number + startNumber);

                return terminalNumber;
            }
            // Decodes the value and looks the item up in IOVM; null, zero or out-of-range numbers
            // clear the selection instead of throwing.
            set
            {
                IOSource source;
                IOPinType pintype;
                byte? numberOnUI;

                bool result = GetTerminalItemAttributes(value, out source, out pintype, out numberOnUI);

                if (!result || !numberOnUI.HasValue)
                {
                    SelectedItem = null;
                    return;
                }

                SelectedItem = IOVM.FindTerminalByNumber(source, pintype, numberOnUI.Value);
            }
        }

        /// <summary>
        /// Inverse of the TerminalNumber getter. Returns false and leaves the defaults (Embedded,
        /// Standard, null) for null, zero or numbers outside every range, logging only the
        /// out-of-range case. Worked with the default starts: 15 falls in 1 to 18, is at least 13
        /// so becomes Muting, and gives 15 - 1 = 14; 50 falls in 43 to 58 and gives 50 - 43 = 7.
        /// </summary>
        public static bool GetTerminalItemAttributes(byte? terminalNumber, out IOSource source, out IOPinType pinType, out byte? numberOnUI)
        {
            source = IOSource.Embedded;
            pinType = IOPinType.Standard;
            numberOnUI = null;

            byte startNumber = 0;

            if ((terminalNumber == null) || (terminalNumber == 0))
            {
                return false;
            }
            if ((terminalNumber >= EmbeddedStartNumber) && (terminalNumber < PlugIn1StartNumber))
            {
                startNumber = EmbeddedStartNumber;
                // Only embedded terminals are split by pin type; plug-in and Modbus results always
                // report Standard.
                if (terminalNumber >= MultipleFunctionalStartNumber)
                {
                    pinType = IOPinType.Muting;
                }
                source = IOSource.Embedded;
            }
            else if ((terminalNumber >= PlugIn1StartNumber) && (terminalNumber < PlugIn2StartNumber))
            {
                startNumber = PlugIn1StartNumber;
                source = IOSource.PlugIn1;
            }
            else if ((terminalNumber >= PlugIn2StartNumber) && (terminalNumber < ModbusStartNumber))
            {
                startNumber = PlugIn2StartNumber;
                source = IOSource.PlugIn2;
            }
            else if ((terminalNumber >= ModbusStartNumber) && (terminalNumber <= ModbusEndNumber))
            {
                startNumber = ModbusStartNumber;
                source = IOSource.Modbus;
            }
            else
            {
                string msg = string.Format("The terminal number value '{0}' saved in safety configuration file is not in the valid range", terminalNumber);
                Logger.Debug(msg);
                return false;
            }

            numberOnUI = (byte?)(terminalNumber - startNumber);

            return true;
        }
        #endregion

        #region Constructor

        public InputTerminalVM(VMBase parent)
            : base(parent)
        {
            if (IOVM != null && IOVM.SerialPortComDriverAttr != null)
            {
                // Removing before adding keeps the handler from being attached twice.
                IOVM.SerialPortComDriverAttr.ValueChanged -= SerialPortComDriverAttr_ValueChanged;
                IOVM.SerialPortComDriverAttr.ValueChanged += SerialPortComDriverAttr_ValueChanged;
            }

            //Create the pin
            OutputPinVM pin = new OutputPinVM(this);
            // Lines run from this output pin into a function block's input pin, which is what
            // ConnectedLineVM searches for by pin ID.
            PinVM = pin;
        }

        /// <summary>
        /// Detaches the driver handler attached in the constructor so the attribute no longer calls
        /// into this terminal.
        /// </summary>
        protected override void Cleanup()
        {
            base.Cleanup();
            if (IOVM != null)
            {
                IOVM.SerialPortComDriverAttr.ValueChanged -= SerialPortComDriverAttr_ValueChanged;
            }
        }

        #endregion

        #region Public properties override

        /// <summary>
        /// The embedded type should be decided by the connected pin of the input terminal, because the input terminals for different function block are mapping to different
        /// embedded types.
        /// </summary>
        public override EmbededTerminalType ConfiguredEmbeddedType
        {
            get
            {
                // Throws when the pin is unconnected or feeds anything other than an SMF input
                // pin; the embedded type comes from that pin's terminal-type mask.
                ConnectLineVM connectLineVM = EditorVM.ConnectLineVMList.Find(c => c.VMOutputID == PinVM.VMID);
                if (connectLineVM == null || !(connectLineVM.VMInput is SMFInputPinVM))
                {
                    string errmsg = "The input terminal is not connected to a SMF function block";
                    Logger.Debug(errmsg);
                    throw new Exception(errmsg);
                }

                SMFInputPinVM inputPinVM = connectLineVM.VMInput as SMFInputPinVM;
                return inputPinVM.EmbeddedTerminalType;
            }
        }

        public override ListCollectionView TerminalList
        {
            get
            {
                // Rebuilt on each read by filtering IOVM's input list with the connected pin's
                // allowed types, so it throws whenever InputTerminalTypes does.
                return IOVM.InputsList.RefreshListByFilter(InputTerminalTypes);
            }
        }

        /// <summary>
        /// Called by SMFInputPinVM when its allowed types change: it raises TerminalList so
        /// bindings re-read the filtered list, then pushes the recomputed embedded type into a
        /// selected embedded item. This second step throws if the terminal no longer feeds an SMF
        /// pin.
        /// </summary>
        public void UpdateTerminalList()
        {
            OnPropertyChanged("TerminalList");
            EmbeddedTerminalItemVM embeedTermailineVM = SelectedItem as EmbeddedTerminalItemVM;
            if (embeedTermailineVM != null)
            {
                embeedTermailineVM.ConfiguredType = ConfiguredEmbeddedType;
            }
        }

        /// <summary>
        /// Throws rather than returning an empty mask when the terminal is unconnected or feeds a
        /// non-SMF pin.
        /// </summary>
        public SMFInputTerminalType InputTerminalTypes
        {
            get
            {
                ConnectLineVM connectLindeVm = ConnectedLineVM;

                if (connectLindeVm == null)
                {
                    string errmsg = "The input terminal should be connected to a line";
                    Logger.Debug(errmsg);
                    throw new Exception(errmsg);
                }

                SMFInputPinVM smfInputPinVM = connectLindeVm.VMInput as SMFInputPinVM;
                if (smfInputPinVM == null)
                {
                    string errmsg = "The input terminal can be only connected to SMF function block";
                    Logger.Debug(errmsg);
                    throw new Exception(errmsg);
                }
                return smfInputPinVM.InputTerminalTypes;
            }
        }

        /// <summary>
        /// Throws when unconnected; returns null when the connected pin's parent is not a
        /// FunctionBlockVM.
        /// </summary>
        public override FunctionBlockVM ConnectedFBVM
        {
            get
            {
                ConnectLineVM connectLineVm = ConnectedLineVM;

                if (connectLineVm == null)
                {
                    string errmsg = "The input terminal should be connected to a line";
                    Logger.Debug(errmsg);
                    throw new Exception(errmsg);
                }

                return ConnectedLineVM.VMInput.VMParent as FunctionBlockVM;
            }
        }

        /// <summary>
        /// Searched afresh on every read, and null when no line starts at this terminal's pin.
        /// </summary>
        public ConnectLineVM ConnectedLineVM
        {
            get
            {
                return EditorVM.ConnectLineVMList.Find(line => line.VMOutputID == PinVM.VMID);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// When high-level, the line and both of its pins take the view background color; otherwise
        /// SetDefaultColor runs first so the pins copy the restored line color rather than the old
        /// one.
        /// </summary>
        protected override void OnHighLevelChanged()
        {
            ConnectLineVM connectLineVM = ConnectedLineVM;
            if (connectLineVM == null)
            {
                return;
            }

            if (IsHighLevel)
            {
                connectLineVM.LineColor = ViewBackgroundColor;
                connectLineVM.VMInput.PinBackground = ViewBackgroundColor;
                connectLineVM.VMOutput.PinBackground = ViewBackgroundColor;
            }
            else
            {
                connectLineVM.SetDefaultColor();
                connectLineVM.VMInput.PinBackground = connectLineVM.LineColor;
                connectLineVM.VMOutput.PinBackground = connectLineVM.LineColor;
            }
        }
        #endregion

        #region Event handling
        /// <summary>
        /// The driver attribute's RealValue is cast to eDriver. A selected Modbus terminal survives
        /// a non-Ethernet driver only when plug-in module 0 exists and is an Ethernet module;
        /// otherwise it is cleared. TerminalList is re-raised in every case except when that Modbus
        /// selection is kept.
        /// </summary>
        private void SerialPortComDriverAttr_ValueChanged(object sender, EventArgs e)
        {
            SerialPortValueConstants.eDriver driverType = (SerialPortValueConstants.eDriver)IOVM.SerialPortComDriverAttr.DataType.RealValue;
            bool isEthernetDriver = object.Equals(driverType, SerialPortValueConstants.eDriver.Ethernet);
            bool isCurrentSelectedModbus = false;

            //Clear selected "Modbus" terminal if not Ethernet driver
            if (!isEthernetDriver && SelectedItem != null && SelectedItem.Source == TORLELIX.SLE.Interfaces.IOSource.Modbus)
            {
                IModule module = VMBase.BELMEMEXActivePluginConfig.GetModule(0);

                isCurrentSelectedModbus = module != null && module.IsEthernetModule();

                if (isCurrentSelectedModbus == false)
                {
                    SelectedItem = null;
                } 
            }

            if (isCurrentSelectedModbus == false)
            {
                OnPropertyChanged("TerminalList");
            }
        }
        #endregion
    }
}
