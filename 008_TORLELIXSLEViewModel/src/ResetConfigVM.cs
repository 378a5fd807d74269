/*
 * Reset configuration for an SMF block that also keeps a set of SOF instance IDs.
 * CollectParameters fills the base parameters and then overwrites Param1 and Param2 from that set.
 */
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class ResetConfigVM : TestSrcsWithAdvSettingsVM
    {
        #region Data Members

        /// <summary>
        /// No duplicates, because AddSOFInstance checks before adding; order of addition is kept.
        /// </summary>
        private List<byte> sofInstancesList_ = new List<byte>();

        #endregion // Data Members

        #region Constructors

        public ResetConfigVM(SMFFunctionBlockVM parent) : base(parent)
        {
        }

        #endregion // Constructors

        #region Methods

        protected override void CollectParameters()
        {
            // The base parameters are filled first. Param1 and Param2 are then overwritten from
            // the SOF list, and the third byte is not used.
            base.CollectParameters();

            byte param1;
            byte param2;
            byte unusedParam;

            // The helper spreads the ID list over three output bytes, and only the first two are
            // used. The cast to SixParamsType throws InvalidCastException if SmfParams is another
            // type.
            FWMatrixHelper.ConvertSMFListToLLAParams(sofInstancesList_, out param1, out param2, out unusedParam);
            ((SixParamsType)SmfParams).Param2 = param2;
            ((SixParamsType)SmfParams).Param1 = param1;
        }

        public void AddSOFInstance(byte instanceId)
        {
            if (!sofInstancesList_.Contains(instanceId))
            {
                sofInstancesList_.Add(instanceId);
            }
        }

        /// <summary>
        /// Removing an ID that is not in the set does nothing.
        /// </summary>
        public void RemoveSOFInstance(byte instanceId)
        {
            if (sofInstancesList_.Contains(instanceId))
            {
                sofInstancesList_.Remove(instanceId);
            }
        }
        #endregion // Methods
    }
}
