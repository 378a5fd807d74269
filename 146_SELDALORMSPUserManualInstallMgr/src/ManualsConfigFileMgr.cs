using SELDALOR.MSP.PackageToolBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SELDALOR.MSP.UserManualInstallMgr
{
        /// <summary>
        /// Maps a package identity to its catalog file names; each package gets its own
        /// Manual2-MSPModules file, while controllers share a single fixed file.
        /// </summary>
        public class ManualsConfigFileMgr
        {
                #region configfile name
                //the config file for ctrl name
                private const string CCW_USER_MANUAL_CONFIG_FILE_NAME = "Manual3-Controllers.xml";
                //the config file for generalmodules name
                private const string MSP_USER_MANUAL_CONFIG_FILE_NAME = "Manual2-MSPModules-{0}.xml";
                // config file name pattern
                private const string MSP_USER_MANUAL_CONFIG_FILE_NAME_PATTERN = "Manual2-MSPModules-*.xml";
                //config backup file name.
                private const string MSP_USER_MANUAL_CONFIG_BACKUP_FILE_NAME = "Manual2-MSPModules-{0}.bak";
                #endregion

                #region parser methods

                /// <summary>
                /// Get controller configure parser.
                /// </summary>
                /// <returns></returns>
                public static IUserManualConfgFileParser GetCCWConfigParser()
                {
                        return new UserManualConfgFileParser(CCW_USER_MANUAL_CONFIG_FILE_NAME);
                }

                /// <summary>
                /// Get the generalmodules configure parser.
                /// </summary>
                /// <returns></returns>
                public static IUserManualConfgFileParser GetMSPConfigParser(PackageIdentifyInfo packageInfo)
                {
                        // The file name embeds Vendor_PackageName_PackageVersion, so a different
                        // version of the same package uses a separate file.
                        return new UserManualConfgFileParser(string.Format(MSP_USER_MANUAL_CONFIG_FILE_NAME, GetIdentityString(packageInfo)));
                }

                /// <summary>
                /// If exists more than one MSP configure file in the same folder,
                /// normally, each general module has its own generational modules config file.
                /// </summary>
                /// <param name="configName">The configure file name.</param>
                /// <returns>the parser list for all MSP configure fiel</returns>
                public static List<IUserManualConfgFileParser> GetOtherParsers(string configName)
                {
                        // Parsers for the other package catalogs in the same folder; the file
                        // named by configName is left out.
                        List<IUserManualConfgFileParser> parserList = new List<IUserManualConfgFileParser>();

                        // if the file name is empty or null.
                        if (string.IsNullOrWhiteSpace(configName))
                        {
                                // A blank name gives an empty list instead of throwing.
                                return parserList;
                        }
                        // get the directory name.
                        string directory = Path.GetDirectoryName(configName);

                        // get the general module configure files in the directory except the input file.
                        foreach (string f in Directory.GetFiles(directory, MSP_USER_MANUAL_CONFIG_FILE_NAME_PATTERN))
                        {
                                // Ordinal, case-sensitive comparison against full paths from
                                // Directory.GetFiles; a differently cased or relative configName
                                // would not be excluded.
                                if (!string.Equals(configName, f))
                                {
                                        parserList.Add(new UserManualConfgFileParser(f));
                                }
                        }

                        return parserList;
                }

                #endregion

                #region writer methods/backup methods

                /// <summary>
                /// Get the MSP moudle configure file writter.
                /// </summary>
                /// <param name="packageInfo">MSP product identifier information.</param>
                /// <returns>MSP moudle configure file writter.</returns>
                public static IUserManualConfgFileWriter GetMSPConfigWriter(PackageIdentifyInfo packageInfo)
                {
                        return new UserManualConfgFileWriter(string.Format(MSP_USER_MANUAL_CONFIG_FILE_NAME, GetIdentityString(packageInfo)));
                }

                /// <summary>
                /// Get the MSP moudle configure file backupmgr.
                /// </summary>
                /// <param name="packageInfo">MSP product identifier information.</param>
                /// <returns>MSP moudle configure file backup manager.</returns>
                public static IUserManualConfigBackupMgr GetBackupMgr(PackageIdentifyInfo packageInfo)
                {
                        // The config file and its backup share one identity string, so the backup
                        // belongs to exactly one package version.
                        return new UserManualConfigBackupMgr(
                                string.Format(MSP_USER_MANUAL_CONFIG_FILE_NAME, GetIdentityString(packageInfo)),
                                string.Format(MSP_USER_MANUAL_CONFIG_BACKUP_FILE_NAME, GetIdentityString(packageInfo)));
                }

                #endregion

                #region private methods

                /// <summary>
                /// Get the package identity used in the config file names,retriving from PackageIdentifier information.
                /// </summary>
                /// <returns> package identity string.</returns>
                private static string GetIdentityString(PackageIdentifyInfo packageInfo)
                {
                        // Example: vendor "V", package "P", version "1.0" gives "V_P_1.0", so the
                        // catalog file is "Manual2-MSPModules-V_P_1.0.xml". A null part adds
                        // nothing but the underscores remain.
                        StringBuilder identity = new StringBuilder();
                        identity.Append(packageInfo.Vendor);
                        identity.Append("_");
                        identity.Append(packageInfo.PackageName);
                        identity.Append("_");
                        identity.Append(packageInfo.PackageVersion);
                        return identity.ToString();
                }

                #endregion
        }
}
