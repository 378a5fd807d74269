// Stand-in for the workbench's build error task (ZalveLia.Acf.VsxBase.Utility.LogErrorTask): one entry of the
// shell's error list as the workbench's compiler logs it, with the subcategory and code the error was logged under.
namespace ZalveLia.Acf.VsxBase.Utility
{
    public class LogErrorTask
    {
        public LogErrorTask(string subCategory, string errorCode)
        {
            SubCategory = subCategory;
            ErrorCode = errorCode;
        }

        public string SubCategory { get; private set; }

        public string ErrorCode { get; private set; }
    }
}
