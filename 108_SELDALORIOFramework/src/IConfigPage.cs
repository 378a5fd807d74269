using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// defines a config page that can called by CCW dock panel
    /// </summary>
    public interface IConfigPage : IModuleEvent
    {
        /// <summary>
        /// IsDirtyChanged event
        /// </summary>
        event EventHandler<PageConfigChangedEventArgs> IsDirtyChanged;

        /// <summary>
        /// return the module page manager associated with this page
        /// </summary>
        IModuleConfigPageMgr ModulePageMgr
        {
            // Pages raise IsDirtyChanged with the byte offset and mask of each edit so the manager
            // can merge it into ConfigData.
            get;
        }

        /// <summary>
        ///  offset of the configuration data
        /// </summary>
        UInt16 ConfigDataOffset
        {
            // ConfigDataOffset is where this page's bytes begin inside the module's config data.
            get;
        }

        /// <summary>
        /// return configuration data byte array
        /// </summary>
        Byte[] ConfigData
        {
            get;
        }

        /// <summary>
        /// return a unique Guid value for this page
        /// </summary>
        Guid PageID
        {
            get;
        }

        /// <summary>
        /// return the title of this page
        /// </summary>
        string PageName
        {
            get;
        }

        /// <summary>
        /// return help topic
        /// </summary>
        /// <returns></returns>
        string GetHelpTopic();

        /// <summary>
        /// return a value indicating if the config page is dirty
        /// </summary>
        Boolean IsDirty
        {
            get;
        }

        /// <summary>
        /// return a value indicating if  the config page can be closed
        /// </summary>
        /// <returns></returns>
        bool CanClose();
    }
}
