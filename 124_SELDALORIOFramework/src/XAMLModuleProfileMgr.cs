using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using log4net;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Provides an abstraction as to what module profiles to load for a given profile.
    /// </summary>
    internal class XAMLModuleProfileMgr : IModuleProfileMgr
    {
        #region Fields

        private List<IIOModule> moduleProfiles;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the XAMLModuleProfileMgr class.
        /// </summary>
        /// <param name="xeModuleProfile">specifies the XElement reference to a profile specified in the configured XML file.
        /// Should not be null.
        /// </param>
        /// <param name="moduleMgr">
        /// Info on module that contains the profile
        /// </param>
        /// <param name="profile">module profile file full name</param>
        public XAMLModuleProfileMgr(XElement xeModuleProfile, IModuleConfigPageMgr moduleMgr, string profile)
        {
            // A null profile element is reported as a missing file, because callers get it by
            // loading the profile file.
            if (xeModuleProfile == null)
            {
                throw new FileNotFoundException("Module Profile file isn't found!");
            }

            // Profile resources are resolved relative to the profile file's own folder.
            var profileDirectory = Path.GetDirectoryName(profile);
            var parser = new XamlModuleProfileProvider(profileDirectory, profile);
            // The module list is built once here and the same list is returned on every read.
            moduleProfiles = IOModuleFactory.GetIOModules(xeModuleProfile, moduleMgr, parser);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets a list of IIOModule specified in the current profile.
        /// </summary>
        public List<IIOModule> ModuleProfiles
        {
            get { return this.moduleProfiles; }
        }

        #endregion
    }
}
