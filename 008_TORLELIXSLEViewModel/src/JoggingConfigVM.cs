/*
 * Configures the jogging variant of an SOF parameter block by keeping the block's Type and the
 * selected reset mode in step in both directions, leaving parameter collection and visibility
 * flags to the base.
 */
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;


namespace TORLELIX.SLE.ViewModel
{
    public class JoggingConfigVM :SOFParamsConfigVM
    {
        #region Constructor

        public JoggingConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            
        }

        #endregion

        #region private,protected methods
        /// <summary>
        /// Manual maps to JOGManual and Ram to JOGRam; any other mode leaves Type unchanged.
        /// </summary>
        protected override void UpdateFunctionType()
        {
            switch (SelectedConfigMode)
            {
                case ResetConfigMode.Manual:
                    FunctionBlockVm.Type = (byte)SMFFBType.JOGManual;
                    break;
                case ResetConfigMode.Ram:
                    FunctionBlockVm.Type = (byte)SMFFBType.JOGRam;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reverse mapping; a Type that is neither JOG value leaves SelectedConfigMode as it was.
        /// </summary>
        protected override void UpdateConfigureMode()
        {
            switch (FunctionBlockVm.Type)
            {
                case (byte)SMFFBType.JOGManual:
                    SelectedConfigMode = ResetConfigMode.Manual;
                    break;
                case (byte)SMFFBType.JOGRam:
                    SelectedConfigMode = ResetConfigMode.Ram;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
