using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System;
using ZalveLia.Acf.VsxBase.Utility;

namespace SELDALOR.ZalveLiaBuildErrorManager
{
    /// <summary>
    /// Interface class of ZalveLia build error
    /// </summary>
    public interface IZalveLiaBuildError : ICCWBuildError
    {
        string SubCategory { get; }
        string ErrorCode { get; }

        event EventHandler ErrorNavigate;
        bool IsMatched(LogErrorTask errorTask);
    }

    /// <summary>
    /// Basic implementation of ZalveLia build error.
    /// </summary>
    public class ZalveLiaBuildError : IZalveLiaBuildError
    {
        public string SubCategory { get; private set; }
        public string ErrorCode { get; private set; }

        public event EventHandler ErrorNavigate;

        public ZalveLiaBuildError(string category, string errorCode)
        {
            SubCategory = category;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Check to see if the build error matches.
        /// </summary>
        /// <param name="errorTask"></param>
        /// <returns></returns>
        public bool IsMatched(LogErrorTask errorTask)
        {
            // An error built with a null subcategory or code never matches any task.
            if(errorTask == null || SubCategory == null || ErrorCode == null)
            {
                return false;
            }
        
            // Case-insensitive ordinal comparison, so "0046" also matches a task whose code
            // differs only in letter case.
            return SubCategory.Equals(errorTask.SubCategory, StringComparison.OrdinalIgnoreCase) &&
                ErrorCode.Equals(errorTask.ErrorCode, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Event delegate to propagate for other to respond.
        /// </summary>
        public void OnNavigate()
        {
            // With no subscribers, navigating does nothing.
            if (ErrorNavigate != null){
                ErrorNavigate(this, new EventArgs());
            }
        }
    }
}
