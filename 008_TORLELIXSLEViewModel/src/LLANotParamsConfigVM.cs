/*
 * Parameter configuration for an LLA block whose input count is fixed at exactly one, since the
 * minimum and maximum are both 1.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class LLANotParamsConfigVM : LLAParamsConfigVMBase
    {
        public LLANotParamsConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
        }

        protected override int MaxInputCount
        {
            get { return 1; }
        }

        protected override int MinInputCount
        {
            get { return 1; }
        }
    }
}
