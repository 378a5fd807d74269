/*
 * Finds and loads a manual configuration XML file. Its folder is read from a local-machine
 * registry value and joined with the file name given to the constructor. LoadConfigFile resolves
 * that path, creates a file holding only an empty root element if none exists, then loads it into
 * Document for subclasses to read. File-system and registry access go through the MspIOSystem
 * setter and the virtual GetMSPRegisterSystem, so subclasses can swap them. The protected name
 * fields hold the element and attribute names the parsers match on.
 */
using System.Xml;
using System.Xml.Linq;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Globalization;

namespace SELDALOR.MSP.UserManualInstallMgr
{
    public class UserManualConfgFileBase
    {
        private const string SYS_REGESTRY_SUBKEY = @"SOFTWARE\Fenlevio Automation\CCW\ACP\1.1";
        private const string MANUAL_REGISTRY_KEY_NAME = "ADDINSDIR";
        private readonly string UserManualConfigFileName;
        /// <summary>
        /// Null when the registry value is absent; recomputed on every LoadConfigFile call.
        /// </summary>
        protected string SysUserManualConfigFile;

        protected XmlDocument Document { get; set; }
        protected IMSPFileSystem ioSystem;
        /// <summary>
        /// Created lazily on first read unless a caller has already assigned one.
        /// </summary>
        protected IMSPFileSystem MspIOSystem
        {
            get
            {
                if (null == ioSystem)
                {
                    ioSystem = new MSPFileSystem();
                }

                return ioSystem;
            }
            set
            {
                ioSystem = value;
            }
        }

        protected string xmlArrayOfManualName = "ArrayOfManual";

        protected string xmlManualName = "Manual";
        protected string xmlLanguageName = "Language";
        protected string xmlCultureName = "CultureName";
        protected string xmlMenuTextsName = "MenuTexts";

        protected string xmlStringName = "string";

        protected string xmlTitleName = "Title";
        protected string xmlFileName = "FileName";

        public UserManualConfgFileBase(string configFileName)
        {
            UserManualConfigFileName = configFileName;
        }

        /// <summary>
        /// Returns true only when the path resolves and Document.Load succeeds; any load exception,
        /// such as malformed XML, becomes false. Document is replaced on each call, so earlier
        /// content is discarded.
        /// </summary>
        protected virtual bool LoadConfigFile()
        {
            Document = new XmlDocument();

            SetSysManualConfgFilePath();

            if (null != SysUserManualConfigFile)
            {
                if (!MspIOSystem.FileExists(SysUserManualConfigFile))
                {
                    // A missing file is first written as an empty root element, so a first lookup
                    // loads an empty list instead of failing.
                    CreateManualConfigFile();
                }

                try
                {
                    Document.Load(SysUserManualConfigFile);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        protected void SetSysManualConfgFilePath()
        {
            object docInstallinationPath;

            IMSPRegisterSystem registerSystem = GetMSPRegisterSystem();
            docInstallinationPath = registerSystem.GetLocalMachinekeyValue(SYS_REGESTRY_SUBKEY, MANUAL_REGISTRY_KEY_NAME);
            if (null != docInstallinationPath)
            {
                SysUserManualConfigFile = MspIOSystem.PathCombine((string)docInstallinationPath, UserManualConfigFileName);
            }
            else
            {
                SysUserManualConfigFile = null;
            }
        }

        /// <summary>
        /// Precondition: SysUserManualConfigFile is non-null, as LoadConfigFile ensures before
        /// calling.
        /// </summary>
        protected void CreateManualConfigFile()
        {
            XDocument doc = new XDocument(new XElement(xmlArrayOfManualName));

            doc.Save(SysUserManualConfigFile);
        }

        protected virtual IMSPRegisterSystem GetMSPRegisterSystem()
        {
            return new MSPRegisterSystem();
        }


    }
}
