using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Globalization;
using TORLELIX.ModelInterface.Common;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Safety mat configuration view model for V7
    /// </summary>
    public class SafetyMatsParamsConfigVmV7 : TestSrcsWithAdvSettingsVM
    {
        #region Private variables

        /// <summary>
        /// Upper bound for the input filter setting on V7 safety mats, returned by the override
        /// below instead of the base value.
        /// </summary>
        private const byte inputFilterMax_ = 8;

        #endregion
         
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The function block view model</param>
        public SafetyMatsParamsConfigVmV7(SMFFunctionBlockVM parent)
            : base(parent)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets input filter maximum number.
        /// </summary>
        public override byte InputFilterMax
        {
            get 
            {
                return inputFilterMax_;
            }
        }

        #endregion
    }
}
