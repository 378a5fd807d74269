using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    ///  Describes a module configuration page
    /// </summary>
    public class ModulePageInfo
    {
        /// <summary>
        /// ModulePageInfo()
        /// </summary>
        /// <param name="pageID">a unique Guid value</param>
        /// <param name="displayName">title of this page</param>
        /// <param name="helpTopic">helpTopic</param>
        /// <param name="isDefaultPage">a value indicating if this is the default page</param>
        public ModulePageInfo(Guid pageID, string displayName,  string helpTopic, bool isDefaultPage)
        {
            // Values are fixed at construction; the setters are private so a page description
            // never changes afterwards.
            PageID = pageID;
            DisplayName = displayName;
            HelpTopic = helpTopic;
            IsDefaultPage = isDefaultPage;
        }

        /// <summary>
        /// return a unique Guid value
        /// </summary>
        public Guid PageID { get; private set; }

        /// <summary>
        /// return the title of this page
        /// </summary>
        public string DisplayName { get; private set; }


        /// <summary>
        /// get help topic
        /// </summary>
        public string HelpTopic { get; private set; }

        /// <summary>
        /// return a value indicating if this is the default page
        /// </summary>
        public bool IsDefaultPage { get; private set; }
    }
}
