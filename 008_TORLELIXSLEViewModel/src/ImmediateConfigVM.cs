/*
 * Configures the immediate variant of an SOF parameter block: it hides the time delay, forces both
 * SOF parameters to zero after the base collects them, and keeps the block's Type and the selected
 * reset mode in step in both directions.
 */
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;


namespace TORLELIX.SLE.ViewModel
{
    public class ImmediateConfigVM :SOFParamsConfigVM
    {
        #region Constructor

        public ImmediateConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Zeroing runs after base.CollectParameters so it overrides whatever the base stored in
        /// Param1 and Param2.
        /// </summary>
        protected override void CollectParameters()
        {
            base.CollectParameters();
            SofParams.Param2 = 0;
            SofParams.Param1 = 0;
        }
        #endregion

        #region Public properties

        public override bool TimeDelayVisible
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region private,protected methods
        /// <summary>
        /// Only Manual and Ram set a type; any other mode leaves FunctionBlockVm.Type unchanged.
        /// </summary>
        protected override void UpdateFunctionType()
        {
            switch (SelectedConfigMode)
            {
                case ResetConfigMode.Manual:
                    FunctionBlockVm.Type = (byte)SMFFBType.SOFManual;
                    break;
                case ResetConfigMode.Ram:
                    FunctionBlockVm.Type = (byte)SMFFBType.SOFRam;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inverse of UpdateFunctionType: SOFManual gives Manual, SOFRam gives Ram, and any other
        /// type leaves SelectedConfigMode as it was.
        /// </summary>
        protected override void UpdateConfigureMode()
        {
            switch (FunctionBlockVm.Type)
            {
                case (byte)SMFFBType.SOFManual:
                    SelectedConfigMode = ResetConfigMode.Manual;
                    break;
                case (byte)SMFFBType.SOFRam:
                    SelectedConfigMode = ResetConfigMode.Ram;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
