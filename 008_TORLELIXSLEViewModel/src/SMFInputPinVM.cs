/*
 * Models an input pin on an SMF function block that carries a flag mask of the terminal types
 * allowed to drive it, plus an optional label. Changing the mask asks the input terminal on the
 * pin's first connect line to refresh its terminal list, and the mask also decides which embedded
 * terminal type that terminal reports.
 */
using TORLELIX.SLE.Interfaces;
using System;
using TORLELIX.SLE.Globalization;

namespace TORLELIX.SLE.ViewModel
{
    public class SMFInputPinVM : InputPinVM
    {
        #region Private fileds

        private SMFInputTerminalType inputTerminalTypes_;
        private string inputPinLabel_;
        private bool showInputTerminalType_;
        #endregion

        #region Constructor
        /// <summary>
        /// The default pin accepts every listed terminal type flag and has no label.
        /// </summary>
        public SMFInputPinVM(VMBase parent)
                : this(SMFInputTerminalType.COM0 | SMFInputTerminalType.COM1 | SMFInputTerminalType.COM2 | SMFInputTerminalType.NonControl |
                       SMFInputTerminalType.NC | SMFInputTerminalType.NO | SMFInputTerminalType.T, null, parent)
        {
        }

        public SMFInputPinVM(SMFInputTerminalType inputTerminalTypes, string inputPinLabel, VMBase parent)
            : base(parent)
        {
            InputTerminalTypes = inputTerminalTypes;
            InputPinLabel = inputPinLabel;
        }
        #endregion

        #region Public properties

        public SMFInputTerminalType InputTerminalTypes
        {
            get
            {
                return inputTerminalTypes_;
            }
            set
            {
                inputTerminalTypes_ = value;

                // Only the first connect line is consulted; its output must belong to an
                // InputTerminalVM or the setter throws, after the new mask has already been
                // stored.
                if ( ConnectLines.Count > 0)
                {                  
                    InputTerminalVM inputTerminalVm = ConnectLines[0].VMOutput.VMParent as InputTerminalVM;
                    if ( inputTerminalVm == null )
                    {
                        string errmsg = "Cannot get the inputTerminalVm from the input terminal pin, so cannot UpdateTerminalList";
                        Logger.Debug(errmsg);
                        throw new Exception(errmsg);
                    }
                    inputTerminalVm.UpdateTerminalList();
                }

                OnPropertyChanged("TerminalList");
            }
        }

        public string InputPinLabel
        {
            get
            {
                return inputPinLabel_;
            }
            set
            {
                inputPinLabel_ = value;
                OnPropertyChanged("InputPinLabel");
            }
        }

        /// <summary>
        /// Matches whole values only: exactly NC or exactly NO get a caption, while any combined
        /// mask or other flag gives an empty string.
        /// </summary>
        private string ConvertInputTerminalTypeToString(SMFInputTerminalType type)
        {
            switch (type)
            {
                case SMFInputTerminalType.NC:
                    return SafetyLogicEditorVMRes.NCTerminalTypeCaption;
                case SMFInputTerminalType.NO:
                    return SafetyLogicEditorVMRes.NOTerminalTypeCaption;
                default:
                    return string.Empty;
            }
        }

        public bool ShowInputTerminalType
        {
            get
            {
                return showInputTerminalType_;
            }
            set
            {
                // Raises a change only when the value actually differs.
                if (showInputTerminalType_ != value)
                {
                    showInputTerminalType_ = value;
                    OnPropertyChanged("ShowInputTerminalType");
                }
            }
        }

        public EmbededTerminalType EmbeddedTerminalType
        {
            get
            {
                // Flags are tested in the order NC, NO, T, so the first one present wins: the
                // default all-flags mask gives COM0, NO | T gives COM1, and COM0 | COM1 alone
                // gives NotUsed.
                if ((InputTerminalTypes & SMFInputTerminalType.NC) != 0)
                    return EmbededTerminalType.COM0;
                if ((InputTerminalTypes & SMFInputTerminalType.NO) != 0)
                    return EmbededTerminalType.COM1;
                if ((InputTerminalTypes & SMFInputTerminalType.T) != 0)
                    return EmbededTerminalType.COM2;
                return EmbededTerminalType.NotUsed;
            }
        }

        #endregion
    }
}
