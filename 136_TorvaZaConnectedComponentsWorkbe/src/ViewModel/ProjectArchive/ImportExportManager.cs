/*
 * Archives the folder of the open solution into a single file and restores such archives as new
 * solution folders under the IDE's default project location. Export copies the solution folder
 * into a uniquely named temp folder and can drop its revision folder there. It then writes a
 * revision-info file recording the workbench version, zips the copy to the chosen path and deletes
 * the copy. Import extracts an archive into the temp folder and rejects it if the revision-info
 * file is missing or records a newer version. It then copies the project to a free folder name,
 * closes any open solution and opens the first .ccwsln file found. On both paths, name clashes are
 * resolved by NextAvailableFolderName, which bumps a trailing numeric suffix.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ProjectArchive
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Xml.Linq;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;
    using SELDALOR.ActivationPkg;
    using SELDALOR.CCWShellUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using SELDALOR.Logger;
    using SELDALOR.Micro800.Globalization;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using Cursor = System.Windows.Forms.Cursor;
    using Cursors = System.Windows.Forms.Cursors;
    using SolutionItemsUtil = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.SolutionItemsUtil;

    /// <summary>
    /// Class that manages the CCW Import Export
    /// </summary>
    public static class ImportExportManager
    {
        /// <summary>
        /// Serves two roles: it joins the staging folder name to its GUID, and it marks the numeric
        /// suffix that NextAvailableFolderName splits off and increments.
        /// </summary>
        private const string _separator = "_";
        /// <summary>
        /// Left null until the Logger property first creates it.
        /// </summary>
        private static CCWLogger _logger;

        /// <summary>
        /// Gets a value indicating whether is developer edition.
        /// </summary>
        public static bool IsDeveloperEdition
        {
            // When false, ImportProject removes the revision folder from every imported copy.
            get { return FeatureMatrix.IsDeveloperEditionInstall; }
        }

        /// <summary>
        /// Gets or sets the import export path.
        /// </summary>
        /// <value>The import export path.</value>
        public static string ImportExportPath
        {
            // Backing field is filled once, during type initialization, by
            // GetImportExportDirectory, so this value already points at a folder that it tried to
            // create on disk.
            get { return _importExportPath; }
            set { _importExportPath = value; }
        }

        /// <summary>
        /// Gets the Logger
        /// </summary>
        /// <value>
        /// Returns the _logger.
        /// </value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    // GetCurrentMethod here is this getter, so DeclaringType is
                    // ImportExportManager itself.
                    _logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }

                return _logger;
            }
        }

        /// <summary>
        /// Exports the project.
        /// </summary>
        /// <param name="pathToExport">The import export path.</param>
        /// <param name="includeRevisions"></param>
        public static void ExportProject(string pathToExport, bool includeRevisions)
        {
            // Stays empty until staging begins, so the cleanup in finally finds nothing to delete
            // when the export stops early.
            var tempFolderPath = string.Empty;
            // Cleared on cancel because tempFolderPath then still holds the archive's parent
            // folder, which belongs to the user and must not be deleted by the finally block.
            bool isTempFolderCleanupAllowed = true;
            try
            {
                // The solution's "path" property is treated as a file path, and its containing
                // directory is the tree that gets copied and zipped.
                var solutionPath = Path.GetDirectoryName(GetSolutionPath());

                // If either path is null, nothing is exported and no message is shown.
                if (solutionPath != null && pathToExport != null)
                {
                    // An archive written inside the solution folder would land inside the very
                    // tree that is copied into later exports, so such destinations are refused.
                    if (Path.GetDirectoryName(pathToExport).StartsWith(solutionPath,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show(PresentationAndUIRes.ProjectVersionControlExportToProjectLocationError,
                            GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // Flushes unsaved editor changes to disk before the folder is copied, so the
                    // archive matches what the user sees.
                    SolutionItemsUtil.SaveProject();
                    var destinationFolderName = Path.GetFileNameWithoutExtension(pathToExport);
                    // The archive's parent folder is used to resolve name clashes; the staged copy
                    // is made under the system temp folder.
                    tempFolderPath = Path.GetDirectoryName(pathToExport);

                    // When the target exists, a free name is proposed instead of overwriting. For
                    // example, "Line_03" leads to "Line_04", keeping the leading zero, as long as
                    // no archive with that name exists.
                    if (File.Exists(pathToExport))
                    {
                        var archiveExtension = Path.GetExtension(pathToExport);
                        var nextAvailableFolderName = NextAvailableFolderName(destinationFolderName, tempFolderPath, false);
                        if (MessageBoxResult.OK ==
                            MessageBox.Show(
                                string.Format(PresentationAndUIRes.ExportOverwriteWarningMessage,
                                    destinationFolderName + archiveExtension, Environment.NewLine,
                                    nextAvailableFolderName + archiveExtension),
                                PresentationAndUIRes.ExportProjectDialogTitle, MessageBoxButton.OKCancel,
                                MessageBoxImage.Asterisk))
                        {
                            // Keeps the extension the user chose and swaps only the base name.
                            pathToExport = Path.Combine(tempFolderPath, nextAvailableFolderName + archiveExtension);
                            destinationFolderName = nextAvailableFolderName;
                        }
                        else
                        {
                            // User cancelled
                            isTempFolderCleanupAllowed = false;
                            return;
                        }
                    }

                    // The GUID in "N" format adds 32 hex digits without hyphens, so each export
                    // stages into its own folder even when an earlier one was left behind.
                    tempFolderPath = Path.Combine(Path.GetTempPath(),
                        destinationFolderName + _separator + Guid.NewGuid().ToString("N"));
                    IO.DirectoryCopy(solutionPath, tempFolderPath, true);

                    // Revisions are removed from the staged copy only; the live project keeps its
                    // revision folder.
                    if (!includeRevisions)
                    {
                        var revisionFolderPath = Path.Combine(tempFolderPath, ProjectArchiveHelper.RevisionFolder);
                        IO.DeleteDirectory(revisionFolderPath);
                    }

                    // Only CCWVersion is read back on import (CheckArchiveCompatibility); the
                    // other fields are written empty and the timestamp uses local time.
                    var ccwProjectInfo = new RevisionInfo
                    {
                        CCWVersion = ProjectArchiveHelper.GetCcwVersion(),
                        Description = string.Empty,
                        Timestamp = DateTime.Now,
                        RevFileName = string.Empty,
                        ProjectName = string.Empty,
                    };
                    // Placed at the staging root, so it becomes a top-level entry that import
                    // looks up by its bare file name.
                    ProjectArchiveHelper.WriteRevisionInfoFile(Path.Combine(tempFolderPath, ProjectArchiveHelper.RevisionInfoFile), ccwProjectInfo);

                    // Destination archive comes first and the source folder second.
                    IO.ZipDirectory(pathToExport, tempFolderPath);

                    CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(
                        string.Format(PresentationAndUIRes.ExportProjectSuccessfulMessage, Environment.NewLine,
                            pathToExport), true);
                    CCWShellUtilities.Instance.BringUpOutputWindow();
                }
            }
            catch (Exception e)
            {
                // Any failure in saving, copying, writing or zipping ends here and is shown to the
                // user; the export is not retried.
                var errorMsg = string.Format(PresentationAndUIRes.ExportProjectUnsuccessfulMessage,
                        Environment.NewLine, e.Message);

                Logger.Error(e.Message);
                MessageBox.Show(errorMsg, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            finally
            {
                try
                {
                    // Runs after success, failure or an early return, and is skipped only when the
                    // flag was cleared.
                    if (isTempFolderCleanupAllowed && Directory.Exists(tempFolderPath))
                    {
                        IO.DeleteDirectory(tempFolderPath);
                    }
                }
                catch (Exception exception)
                {
                    // Cleanup errors are only logged, so they do not replace the result the user
                    // has already been shown.
                    Logger.Error(exception.Message);
                }
            }
        }

        /// <summary>
        /// Process import project
        /// </summary>
        /// <param name="importProjectPath">The import project path.</param>
        public static void ImportProject(string importProjectPath)
        {
            // Both paths start empty so the cleanup in finally has no effect when the import fails
            // before they are set.
            var importTemporaryFolderPath = string.Empty;
            var solutionDestinationPath = string.Empty;
            try
            {
                // Thrown only to be caught below and shown as an import failure.
                if (!File.Exists(importProjectPath))
                {
                    throw new FileNotFoundException(
                     string.Format(PresentationAndUIRes.FileNotPresentException, importProjectPath));
                }

                var importProjectName = Path.GetFileNameWithoutExtension(importProjectPath);

                if (importProjectName == null)
                {
                    return;
                }

                var tempFilePath = Path.GetTempPath();
                // The staging folder is named after the archive with no unique part, so a leftover
                // from an earlier import of the same name is removed first.
                importTemporaryFolderPath = Path.Combine(tempFilePath, importProjectName);

                if (Directory.Exists(importTemporaryFolderPath))
                {
                    IO.DeleteDirectory(importTemporaryFolderPath);
                }

                IO.ExtractZipFile(importProjectPath, importTemporaryFolderPath);

                var revisionInfoFilePath = Path.Combine(importTemporaryFolderPath, ProjectArchiveHelper.RevisionInfoFile);
                // The presence check uses the extracted file, while the version itself is read
                // straight from the archive entry.
                CheckArchiveCompatibility(importProjectPath, revisionInfoFilePath);

                solutionDestinationPath = GetDefaultDirectory();
                // On a clash the user is offered a free folder name instead. For example, an
                // existing "Mixer" yields "Mixer_1", or "Mixer_2" if "Mixer_1" is also taken.
                if (Directory.Exists(Path.Combine(solutionDestinationPath, importProjectName)))
                {
                    var nextAvailableName = NextAvailableFolderName(importProjectName, solutionDestinationPath, true);

                    if (MessageBoxResult.OK ==
                        MessageBox.Show(
                            string.Format(PresentationAndUIRes.ImportProjectWarningMessage, importProjectName, Environment.NewLine, nextAvailableName),
                            PresentationAndUIRes.ImportProjectDialogTitle, MessageBoxButton.OKCancel,
                            MessageBoxImage.Warning))
                    {
                        solutionDestinationPath = Path.Combine(solutionDestinationPath, nextAvailableName);
                    }
                    else
                    {
                        // On cancel, nothing is copied into the project location.
                        IO.DeleteDirectory(importTemporaryFolderPath);
                        return;
                    }
                }
                else
                {
                    solutionDestinationPath = Path.Combine(solutionDestinationPath, importProjectName);
                }

                // The wait cursor is reset in both the catch and the finally blocks.
                Cursor.Current = Cursors.WaitCursor;
                IO.DirectoryCopy(importTemporaryFolderPath, solutionDestinationPath, true);
                IO.DeleteDirectory(importTemporaryFolderPath);

                // The open solution is closed first because OpenSolutionFile adds to the current
                // solution rather than replacing it.
                if (SolutionItemsUtil.IsSolutionOpen())
                {
                    CloseSolution();
                }

                // First throws when the copied folder has no .ccwsln file, which is reported
                // through the catch; if there are several, whichever GetFiles lists first is
                // opened.
                var solutionFile = Directory.GetFiles(solutionDestinationPath, "*.ccwsln").First();
                OpenSolutionFile(solutionFile);

                CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(
                    string.Format(PresentationAndUIRes.ImportProjectSuccessfulMessage, Environment.NewLine,
                        solutionFile), true);
                CCWShellUtilities.Instance.BringUpOutputWindow();
            }
            catch (Exception e)
            {
                // Restored before the modal error box so the user does not see a busy cursor over
                // it.
                Cursor.Current = Cursors.Default;
                var errorMsg = string.Format(PresentationAndUIRes.ImportProjectUnsuccessfulMessage,
                    Environment.NewLine, e.Message);
                Logger.Error(errorMsg);
                MessageBox.Show(errorMsg, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                try
                {
                    if (Directory.Exists(importTemporaryFolderPath))
                    {
                        IO.DeleteDirectory(importTemporaryFolderPath);
                    }

                    // Runs on success too, so imported revisions survive only in the developer
                    // edition.
                    DeleteRevisionFolder(solutionDestinationPath);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Does nothing in the developer edition or when the folder is absent.
        /// </summary>
        private static void DeleteRevisionFolder(string defaultDirectory)
        {
            var revisionFolderPath = Path.Combine(defaultDirectory, ProjectArchiveHelper.RevisionFolder);
            if (!IsDeveloperEdition && Directory.Exists(revisionFolderPath))
            {
                IO.DeleteDirectory(revisionFolderPath);
            }
        }
        
        /// <summary>
        /// Signals incompatibility by throwing, which aborts ImportProject through its catch block.
        /// </summary>
        private static void CheckArchiveCompatibility(string importProjectPath, string revisionInfoFilePath)
        {
            if (!File.Exists(revisionInfoFilePath))
            {
                throw new Exception(string.Format(PresentationAndUIRes.ImportRevisionFileMissingError,
                                Environment.NewLine));
            }

            var revisionInfo = new RevisionInfo();
            // Starts as an empty stream so the finally block has something to close if GetZipEntry
            // throws; the stream is then replaced by the entry's contents.
            var revisionStream = new MemoryStream();
            try
            {
                revisionStream = IO.GetZipEntry(importProjectPath, ProjectArchiveHelper.RevisionInfoFile);

                // An empty entry skips parsing and leaves the version at the RevisionInfo default.
                if (revisionStream.Length > 0)
                {
                    // Rewinds before parsing, because the returned stream may not be positioned at
                    // its start.
                    revisionStream.Seek(0, SeekOrigin.Begin);
                    var xDoc = XDocument.Load(revisionStream);
                    // First throws if the version node is absent, which also aborts the import.
                    revisionInfo.CCWVersion = xDoc.Descendants(ProjectArchiveHelper.InfoNodeName_CCWVersion)
                    .First().Value;
                }
            }
            finally
            {
                revisionStream.Close();
            }

            // Versions are compared as 16-bit integers and equal versions pass. For example, an
            // archive with "13" is rejected by a running version of "12".
            if (Convert.ToInt16(revisionInfo.CCWVersion) >
                Convert.ToInt16(ProjectArchiveHelper.GetCcwVersion()))
            {
                throw new Exception(string.Format(PresentationAndUIRes.CCWHigherVersionErrorMessage,
                                    Environment.NewLine, Convert.ToDecimal(revisionInfo.CCWVersion)));
            }
        }

        /// <summary>
        /// Returns an empty string when no DTE or solution object is available.
        /// </summary>
        private static string GetSolutionPath()
        {
            var solutionPath = string.Empty;
            var dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null)
            {
                var solution = dte.Solution as Solution2;
                if (solution != null)
                {
                    solutionPath = solution.Properties.Item("path").Value.ToString();
                }
            }

            return solutionPath;
        }

        private static void CloseSolution()
        {
            var dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null)
            {
                var solution = dte.Solution as Solution2;
                if (solution != null)
                {
                    // The true argument asks the IDE to save the solution before closing it.
                    solution.Close(true);
                }
            }
        }

        /// <summary>
        /// Gets the default directory.
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultDirectory()
        {
            string defaultdirectory;
            // Reads the Visual Studio user-settings registry root; the using block disposes the
            // key once the value is read.
            using (RegistryKey root = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
            {
                var keyValue = (string)root.GetValue("DefaultNewProjectLocation");
                if (string.IsNullOrEmpty(keyValue))
                {
                    // Falls back to a CCW folder under the user's Documents folder when the
                    // setting is missing or empty.
                    keyValue = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "CCW";
                }

                defaultdirectory = keyValue;
            }

            return defaultdirectory;
        }

        private static void OpenSolutionFile(string solutionFile)
        {
            // A blank path is ignored without any message.
            if (!string.IsNullOrWhiteSpace(solutionFile))
            {
                var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                if (solution != null)
                {
                    solution.OpenSolutionFile((uint)__VSSLNOPENOPTIONS.SLNOPENOPT_AddToCurrent,
                        solutionFile);
                }
            }
        }

        /// <summary>
        /// Gets the next available folder name.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="isImport"></param>
        /// <returns></returns>
        public static string NextAvailableFolderName(string folderName, string destinationPath, bool isImport)
        {
            // Splits off a trailing numeric suffix and keeps its zero padding. For example,
            // "Pump_007" gives the base "Pump", suffix 7 and two padding zeros, so the format is
            // "_00{0}" and the first candidate is "Pump_008". A name with no suffix, such as
            // "Pump", starts at "Pump_1". A separator at index 0 or at the end is not treated as a
            // suffix.
            bool isSuffix = false;
            int suffix = 0;
            string zeroFormat = string.Empty;
            if (folderName.LastIndexOf(_separator, StringComparison.Ordinal) > 0 &&
                folderName.LastIndexOf(_separator, StringComparison.Ordinal) != folderName.Length - 1)
            {
                var suffixString = folderName.Substring(folderName.LastIndexOf(_separator, StringComparison.Ordinal) + 1);
                if (int.TryParse(suffixString, out suffix))
                {
                    isSuffix = true;
                    folderName = folderName.Substring(0, folderName.LastIndexOf(_separator, StringComparison.Ordinal));
                    int zeroCount = suffixString.Length - suffix.ToString().Length;
                    if (zeroCount > 0)
                    {
                        zeroFormat = new string('0', zeroCount);
                    }
                }
            }

            return GetNextProjectName(Path.Combine(destinationPath, folderName), _separator + zeroFormat + "{0}",
                isSuffix, suffix, isImport);
        }

        /// <summary>
        /// Starts at one past the parsed suffix, or at 1 when there is none. It counts upward until
        /// no folder (import) or no archive file with the resource extension (export) matches the
        /// candidate.
        /// </summary>
        private static string GetNextProjectName(string path, string suffix, bool isSuffix, int currentSuffix, bool isImport)
        {
            var formatPath = path + suffix;
            // get index
            int next = isSuffix ? currentSuffix + 1 : 1;

            if (isImport)
            {
                while (Directory.Exists(string.Format(formatPath, next)))
                {
                    ++next;
                }
            }
            else
            {

                while (File.Exists(string.Format(formatPath, next) + "." + PresentationAndUIRes.CCWArchiveExtension))
                {
                    ++next;
                }
            }

            // Only the last path segment is returned, so callers get a bare name to combine with
            // their own folder.
            return new DirectoryInfo(string.Format(formatPath, next)).Name;
        }

        /// <summary>
        /// Gets the import export directory.
        /// </summary>
        /// <returns></returns>
        private static string GetImportExportDirectory()
        {
            // If creating the folder fails, the error is logged and the combined subfolder path is
            // still returned, because it was assigned before CreateDirectory ran.
            var defaultPath = GetDefaultDirectory();
            try
            {
                defaultPath = Path.Combine(defaultPath, PresentationAndUIRes.ImportExportDirectoryName);
                if (!Directory.Exists(defaultPath))
                {
                    Directory.CreateDirectory(defaultPath);
                }

                return defaultPath;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return defaultPath;
            }
        }

        /// <summary>
        /// Runs during type initialization, so the registry read and folder creation happen on
        /// first use of any member of this class.
        /// </summary>
        private static string _importExportPath = GetImportExportDirectory();

    }
}
