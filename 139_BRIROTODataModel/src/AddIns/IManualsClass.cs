using System;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel.AddIns
{
    /// <summary>
    /// Exposed interface for manuals class that capture the manuals for specified controller
    /// </summary>
    [Guid(ManualsClass.IManualsClassGuid)]
    public interface IManualsClass : IModuleData, IEventSource
    {
        /// <summary>
        /// Gets the number of manuals tracked by this class
        /// </summary>
        int NumberOfManuals
        {
            // Valid manual numbers for GetFilepath and GetMenuText run from 0 to this value minus
            // 1.
            get;
        }

        /// <summary>
        /// Gets the filepath for the given manual number
        /// </summary>
        /// <param name="manualNumber">The 0 based manual number</param>
        /// <returns>File</returns>
        string GetFilepath(int manualNumber);

        /// <summary>
        /// Gets the menu text for the given manual number
        /// </summary>
        /// <param name="manualNumber">The 0 based manual number</param>
        /// <returns>Menu text</returns>
        string GetMenuText(int manualNumber);
    }
}
