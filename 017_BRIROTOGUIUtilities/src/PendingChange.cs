/*
 * Pairs a description with an optional change delegate; ApplyChange runs the delegate and returns
 * its ResultInfo.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Utilities
{
    public class PendingChange
    {
        public String Description { get; private set; }

        private Func<ResultInfo> applyChangeMethod;

        public PendingChange(String description)
        {
            this.Description = description;
        }

        public PendingChange(String description, Func<ResultInfo> applyMethod)
        {
            this.Description = description;
            this.applyChangeMethod = applyMethod;
        }

        /// <summary>
        /// A change built without a delegate, or with a null one, does nothing and reports success.
        /// </summary>
        public ResultInfo ApplyChange()
        {
            if (this.applyChangeMethod != null)
            {
                return this.applyChangeMethod();
            }

            return ResultInfo.GetSuccessResult();
        }
    }
}
