namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Parameters of the LLA AND / OR blocks (named by the function block definitions).
    /// </summary>
    public class LLAParamsConfigVM : LLAParamsConfigVMBase
    {
        public LLAParamsConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
        }
    }

    /// <summary>
    /// Parameters of the LLB AND / OR blocks (named by the function block definitions).
    /// </summary>
    public class LLBParamsConfigVM : LLBParamsConfigVMBase
    {
        public LLBParamsConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
        }
    }
}
