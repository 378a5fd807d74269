using System;
using System.IO;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary.Designtime;

namespace JALROTIX.CommonLibrary.Runtime.ApplicationManager
{
    /// <summary>
    /// Packs and unpacks application bundles and user-object bundles through the native packer,
    /// using a fixed working folder for each kind.
    /// </summary>
    public class AppController
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AppController() { }

        /// <summary>
        /// Unpack application resource files to target path.
        /// </summary>
        /// <param name="fileName">It is a resource file extracted from apps.txt or a sample app.</param>
        /// <param name="chaFilePath">Path to packed apps.</param>
        /// <returns>an indicator of operation success/failure.</returns>
        public bool AppUnPackFile(String fileName, String chaFilePath)
        {
            bool bRet = false;
            // Applications unpack into a folder named after the file under the per-process temp
            // path, so two instances of the tool use different folders.
            String unPackedAppFolder = PVcApplication.GetApplicationTempPath() + fileName;

            ///NOTE:
            ///Assuming the file to UnPack is already determined as packed in other application Setup checking routing,
            ///so not to do any double check on the extension or content type before doing UnPackaging.

            AppPackerDll appPacker = new AppPackerDll();
            // The last argument false selects application mode; the user-object methods pass true.
            bRet = appPacker.AppUnPackage(fileName, chaFilePath, unPackedAppFolder, false);

            return bRet;
        }

        /// <summary>
        /// Create the application resource package (cha file), and store it to user defined folder.
        /// </summary>
        /// <param name="fileName">The intended application file to be packed</param>
        /// <param name="saveAsFullPathFilenameWithExt">The full path and name assigned for output of the packed file</param>
        /// <returns>an indicator of operation success/failure.</returns>
        public bool AppPackFile(String fileName, String saveAsFullPathFilenameWithExt)
        {
            bool bRet = false;
            // Packing reads from the per-process temp root rather than a subfolder; fileName is
            // passed to the packer to pick the content.
            String unPackedAppFolder = PVcApplication.GetApplicationTempPath();

            AppPackerDll appPacker = new AppPackerDll();
            bRet = appPacker.AppPackage(fileName, unPackedAppFolder, saveAsFullPathFilenameWithExt, false);

            return bRet;
        }

        /// <summary>
        /// Unpack user defined object resource files to target path.
        /// </summary>
        /// <param name="fileName">It is a resource file extracted from udos.txt</param>
        /// <param name="udoFilePath">Path to packed user defined objects</param>
        /// <returns>an indicator of operation success/failure.</returns>
        public bool AppUnPackUDOFile(String fileName, String udoFilePath)
        {
            bool bRet = false;
            // User objects unpack under the shared CHMI folder, which has no process number, so
            // every instance uses the same folder.
            String unPackedAppFolder = PVcApplication.GetUDOPath() + fileName;

            ///NOTE:
            ///Assuming the file to UnPack is already determined as packed in other application Setup checking routing,
            ///so not to do any double check on the extension or content type before doing UnPackaging.

            AppPackerDll appPacker = new AppPackerDll();
            bRet = appPacker.AppUnPackage(fileName, udoFilePath, unPackedAppFolder, true);

            return bRet;
        }

        /// <summary>
        /// Create the user defined object resource package (udo file), and store it to user defined folder.
        /// </summary>
        /// <param name="fileName">The intended user defined objects to be packed</param>
        /// <param name="saveAsFullPathFilenameWithExt">The full path and name assigned for output of the packed file</param>
        /// <returns>an indicator of operation success/failure.</returns>
        public bool AppPackUDOFile(String fileName, String saveAsFullPathFilenameWithExt)
        {
            bool bRet = false;
            String unPackedAppFolder = PVcApplication.GetUDOPath();

            AppPackerDll appPacker = new AppPackerDll();
            bRet = appPacker.AppPackage(fileName, unPackedAppFolder, saveAsFullPathFilenameWithExt, true);

            return bRet;
        }
    }
}
