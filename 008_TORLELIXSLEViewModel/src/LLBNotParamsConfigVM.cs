/*
 * Restricts the LLB parameter configuration for this block to exactly one input by returning 1 for
 * both the minimum and the maximum input count.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class LLBNotParamsConfigVM : LLBParamsConfigVMBase
    {
        public LLBNotParamsConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
        }

        #region protected methods
        protected override int MaxInputCount
        {
            get
            {
                return 1;
            }
        }

        protected override int MinInputCount
        {
            get
            {
                return 1;
            }
        }
        #endregion
    }
}
