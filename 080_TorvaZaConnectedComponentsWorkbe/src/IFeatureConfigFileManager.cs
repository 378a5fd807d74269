namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    using System;

    /// <summary>
    /// Handle XML file parsing and create ICIPObject according to the request
    /// <note type="important">All the XML node name/value pair are defined with constant value so it can't be modified outside.
    /// </note>
    /// </summary>
    public interface IFeatureConfigFileManager : System.IDisposable
    {
        /// <summary>
        /// The feature schema file major version
        /// </summary>
        uint MajorVersion
        {
            // MajorVersion and MinorVersion together describe the schema version of the feature
            // file.
            get;
            set;
        }

        /// <summary>
        /// The feature schema file minor version
        /// </summary>
        uint MinorVersion
        {
            get;
            set;
        }

        /// <summary>
        /// When true, exporting a configuration does not also save it to the current configuration
        /// file.
        /// </summary>
        bool SkipSaveToFileDuringExport
        {
            get;
            set;
        }

        /// <summary>
        /// Get current configuration XML file full path. CCW.exe.config file will be checked for the XML file.
        /// If the XML file doesn't exist, then create one with top node in place.
        /// </summary>
        /// <returns>Return the XML file full path</returns>
        string GetXMLConfigFilePath();

        /// <summary>
        /// Check the XML file existence and extract all CIPObjects per the
        /// device controller ID
        /// </summary>
        /// <param name="filePath">The path to current XML file. CCW.exe.config file will be checked for the XML file</param>
        bool GetFromXMLFile(string filePath);

        /// <summary>
        /// Export all CIP objects into a XML file
        /// </summary>
        void ExportConfiguration(string fileName);

        /// <summary>
        /// Save all the configuration changes to the current configuration XML file
        /// cfgObject can't be null, ota can be convered to proper ICIPOjbect
        /// </summary>
        /// <param name="filePath">The path to current XML file. CCW.exe.config file will be checked for the XML file</param>
        bool SaveToXMLFile(string filePath);

        /// <summary>
        /// Sets the Bridge Manager Compiled File information.
        /// </summary>
        /// <param name="bPassed">If the bridge Manager compiled without any error then pass is true otherwise false</param> 
        void SetBridgeManagerCompileStatus(bool bPassed); 
        
        /// <summary>
        /// Determines whether the configuration file is up to date.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the configuration file is up to date; otherwise, <c>false</c>.
        /// </returns>
        bool IsConfigFileUpToDate();
    }
}
