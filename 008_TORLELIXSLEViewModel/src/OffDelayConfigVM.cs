/*
 * Configures the off-delay variant of an SOF parameter block, where the block Type encodes two
 * choices at once: the reset mode (Manual or Ram) and whether the delay is retriggerable.
 * UpdateFunctionType folds the two selections into one of four types and UpdateConfigureMode
 * splits a type back into both selections, so the two methods must stay exact inverses when a case
 * is added.
 */
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Globalization;


namespace TORLELIX.SLE.ViewModel
{
    public class OffDelayConfigVM : SOFParamsConfigVM
    {
        #region Constructor

        public OffDelayConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            // New blocks start as Retriggerable; UpdateConfigureMode replaces this when it reads
            // one of the four off-delay types.
            SelectedRetriggerableMode = OFFDelayRetriggerableMode.Retriggerable;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Returning true makes the retriggerable choice visible for this block.
        /// </summary>
        public override bool RetriggerableTypeVisible
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region private,protected methods
        /// <summary>
        /// Example: Ram with NotRetriggerable sets OffDelaySingleRam, and Manual with Retriggerable
        /// sets OffDelaySingleManualRetriggerable; a mode other than Manual or Ram leaves Type
        /// unchanged.
        /// </summary>
        protected override void UpdateFunctionType()
        {
            switch (SelectedConfigMode)
            {
                case ResetConfigMode.Manual:
                    if (SelectedRetriggerableMode == OFFDelayRetriggerableMode.Retriggerable)
                    {
                        FunctionBlockVm.Type = (byte)SMFFBType.OffDelaySingleManualRetriggerable;
                    }
                    else
                    {
                        FunctionBlockVm.Type = (byte)SMFFBType.OffDelaySingleManual;
                    }
                    break;
                case ResetConfigMode.Ram:
                    if (SelectedRetriggerableMode == OFFDelayRetriggerableMode.Retriggerable)
                    {
                        FunctionBlockVm.Type = (byte)SMFFBType.OffDelaySingleRamRetriggerable;
                    }
                    else
                    {
                        FunctionBlockVm.Type = (byte)SMFFBType.OffDelaySingleRam;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each of the four off-delay types restores both selections, e.g. OffDelaySingleRam gives
        /// Ram and NotRetriggerable; any other Type leaves both as they were.
        /// </summary>
        protected override void UpdateConfigureMode()
        {
            switch (FunctionBlockVm.Type)
            {
                case (byte)SMFFBType.OffDelaySingleManualRetriggerable:
                    SelectedConfigMode = ResetConfigMode.Manual;
                    SelectedRetriggerableMode = OFFDelayRetriggerableMode.Retriggerable;
                    break;
                case (byte) SMFFBType.OffDelaySingleManual:
                    SelectedConfigMode = ResetConfigMode.Manual;
                    SelectedRetriggerableMode = OFFDelayRetriggerableMode.NotRetriggerable;
                    break;
                case (byte)SMFFBType.OffDelaySingleRamRetriggerable:
                    SelectedConfigMode = ResetConfigMode.Ram;
                    SelectedRetriggerableMode = OFFDelayRetriggerableMode.Retriggerable;
                    break;
                case (byte)SMFFBType.OffDelaySingleRam:
                    SelectedConfigMode = ResetConfigMode.Ram;
                    SelectedRetriggerableMode = OFFDelayRetriggerableMode.NotRetriggerable;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
