/*
 * Creates, lists, edits, deletes and restores zipped snapshots (".rev" files) of the open
 * solution's folder, which are kept in a Revisions folder beside the solution file. ArchiveProject
 * copies the solution folder to a timestamped temp folder, writes an XML RevisionInfo.txt there,
 * drops the copied Revisions folder, zips the result and moves the zip into Revisions.
 * LoadProjectArchives reads that XML back out of each zip. RestoreArchive closes the solution,
 * extracts a chosen zip, backs up the current folder to a "-bak" sibling, replaces the folder's
 * contents and reopens the .ccwsln file. The solution path is fetched again from Visual Studio on
 * each call, so the only shared state is the lazily created logger and the static name strings.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DataProtection;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ProjectArchive
{
    /// <summary>
    /// Project Archive helper class that can help archive and rollback the project archive
    /// </summary>
    public static class ProjectArchiveHelper
    {

        #region Private members

        /// <summary>
        /// Maximum path length
        /// </summary>
        private const int MaxPath = 260;

        /// <summary>
        /// Logger
        /// </summary>
        private static CCWLogger _logger;

        /// <summary>
        /// Logger
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                // Created on first use and then reused; the logger is keyed by the declaring type
                // found through reflection, which is this class.
                if (_logger == null)
                {                   
                    _logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return _logger;
            }
        }

        #endregion Private members
        

        #region Public members

        /// <summary>
        /// Revision info filename
        /// </summary>
        public static string RevisionInfoFile = "RevisionInfo.txt";

        /// <summary>
        /// Revision folder name
        /// </summary>
        public static string RevisionFolder = "Revisions";

        /// <summary>
        /// CCW's version in the Revision info
        /// </summary>
        public static string InfoNodeName_CCWVersion = "CCWVersion";

        /// <summary>
        /// Revision file extension
        /// </summary>
        private static string _revisionFileExtension = ".rev";

        /// <summary>
        /// Element names of the RevisionInfo.txt XML. The writers and LoadProjectArchives must use
        /// the same names, because a missing element makes First() throw and the whole archive is
        /// then skipped when listing.
        /// </summary>
        private static string _infoNodeName_Root = "RevisionInfo";
        private static string _infoNodeName_Timestamp = "Timestamp";
        private static string _infoNodeName_Description = "Description";
        private static string _infoNodeName_RevFileName = "RevFileName";
        private static string _infoNodeName_ProjectName = "ProjectName";
        private static string _warning = "Warning";
        #endregion Public members

        /// <summary>
        /// Move the new revision to Revisions folder
        /// </summary>
        /// <param name="zipFile"></param>
        private static void MoveZipFileToProjectFolder(string zipFile)
        {
            // The Revisions folder is created on demand, since the first archive of a project has
            // nowhere to go yet.
            string destination = GetRevisionsFolder();
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            // Keeps the zip's own name, so the stored file is "<solution>_<timestamp>.rev",
            // matching the RevFileName written into its info entry.
            string zipfileName = Path.Combine(destination, Path.GetFileName(zipFile));
            // File.Move throws if a file with that name already exists; ArchiveProject's handler
            // reports it.
            File.Move(zipFile, zipfileName);
        }

        /// <summary>
        /// Create a temp project for revision purpose
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        private static string CreateTempProject(string description)
        {
            DateTime now = DateTime.Now;
            string sourceSolutionPath = GetSolutionPath();
            string source = Path.GetDirectoryName(sourceSolutionPath);
            string solutionName = Path.GetFileNameWithoutExtension(sourceSolutionPath);
            string tempDirectory = Path.GetTempPath();
            // This one name is used for the temp folder, the zip built from it and RevFileName, so
            // all three stay consistent.
            string projectNameWithTimestamp = solutionName + "_" + now.ToString("yyyy-MM-dd_hh-mm-ss");
            string destination = Path.Combine(tempDirectory, projectNameWithTimestamp);
            // Create full destination path
            string destPath = Path.Combine(destination, RevisionFolder, projectNameWithTimestamp + _revisionFileExtension);
            // The check uses the deepest path the copy will create, the Revisions folder inside
            // the temp copy, against the 260-character limit; the empty return tells
            // ArchiveProject to stop.
            if (destPath.Length > MaxPath)
            {
                CCWMessageBox.Show(PresentationAndUIRes.PathtooLongExceptionMessage, PresentationAndUIRes.ArchiveManagerWindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }

            // CopyDirectory has already shown a message when it fails, so only the empty result is
            // passed back.
            if (!CopyDirectory(source, destination, true))
            {
                return string.Empty;
            }

            // Path.GetFileName on a bare name leaves it unchanged, so RevFileName is exactly
            // "<name>.rev", the same name ArchiveProject gives the zip by appending the extension
            // to the temp folder path.
            RevisionInfo revisionInfo = new RevisionInfo
                                                     {
                                                         CCWVersion = GetCcwVersion(),
                                                         Description = description,
                                                         Timestamp = now,
                                                         RevFileName =
                                                             Path.GetFileName(projectNameWithTimestamp +
                                                                              _revisionFileExtension),
                                                         ProjectName =
                                                             solutionName

                                                     };

            // Write RevisionInfo.txt
            WriteRevisionInfoFile(Path.Combine(destination, RevisionInfoFile), revisionInfo);

            //Delete the Revisions folder
            string revisionPath = Path.Combine(destination, RevisionFolder);
            // The copied Revisions folder is removed so that earlier archives are not nested
            // inside the new one.
            IO.DeleteDirectory(revisionPath);

            // Returns the temp folder that ArchiveProject will zip.
            return destination;
        }

        /// <summary>
        /// Get the revisions folder
        /// </summary>
        /// <returns></returns>
        private static string GetRevisionsFolder()
        {
            // The Revisions folder lives directly in the folder that holds the solution file.
            string solutionPath = GetSolutionPath();

            if (solutionPath != null)
            {
                string projFolder = Path.GetDirectoryName(solutionPath);
                return Path.Combine(projFolder, RevisionFolder);
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the solution path
        /// </summary>
        /// <returns></returns>
        private static string GetSolutionPath()
        {
            string solutionPath = string.Empty;
            // The solution's "path" property holds the full path of the solution file; the result
            // stays empty when there is no DTE or no Solution2.
            var dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null)
            {
                if ((dte.Solution as Solution2) != null)
                {
                    solutionPath = ((dte.Solution as Solution2).Properties.Item("path").Value).ToString();
                }
            }
            return solutionPath;
        }

        /// <summary>
        /// Close Solution
        /// </summary>
        private static void CloseSolution()
        {
            // Close(true) asks Visual Studio to save the solution before closing it, so a restore
            // does not discard unsaved changes silently.
            var dte = (DTE)Package.GetGlobalService(typeof(DTE));
            if (dte != null)
            {
                if ((dte.Solution as Solution2) != null)
                {
                    (dte.Solution as Solution2).Close(true);
                }
            }
        }

        /// <summary>
        /// Open solutionFile in the solution explorer
        /// </summary>
        /// <param name="solutionFile"></param>
        private static void OpenSolutionFile(string solutionFile)
        {
            // Blank paths are ignored, so nothing is opened when no path was found.
            if (!String.IsNullOrWhiteSpace(solutionFile))
            {
                var vsSolution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                if (vsSolution != null)
                {
                    vsSolution.OpenSolutionFile(1U, solutionFile);
                }
            }
        }

        #region Stage 3

        /// <summary>
        /// Write the revision info file
        /// </summary>
        /// <param name="file"></param>
        /// <param name="revInfo"></param>
        public static void WriteRevisionInfoFile(string file, RevisionInfo revInfo)
        {
            // Timestamp is written in XElement's XML DateTime form and read back with
            // DateTime.Parse in LoadProjectArchives.
            var doc =
                new XDocument(new XElement(_infoNodeName_Root,
                    new XElement(InfoNodeName_CCWVersion, revInfo.CCWVersion),
                    new XElement(_infoNodeName_Timestamp, revInfo.Timestamp),
                    new XElement(_infoNodeName_Description, revInfo.Description),
                    new XElement(_infoNodeName_RevFileName, revInfo.RevFileName),
                    new XElement(_infoNodeName_ProjectName, revInfo.ProjectName)));

            doc.Save(file);
        }

        /// <summary>
        /// Load the list of revisions
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<RevisionInfo> LoadProjectArchives()
        {
            // An empty collection is returned when the Revisions folder does not exist.
            ObservableCollection<RevisionInfo> revisionInfos = new ObservableCollection<RevisionInfo>();
            string dirRevisions = GetRevisionsFolder();

            // If the folder doesn't exist
            if (!Directory.Exists(dirRevisions))
            {
                return revisionInfos;
            }

            var di = new DirectoryInfo(dirRevisions);

            // Load the revision info from each rev file
            foreach (var fi in di.GetFiles())
            {
                // The extension compare is exact and case-sensitive, so only files ending in
                // lower-case ".rev" are read.
                if (fi.Extension == _revisionFileExtension)
                {
                    try
                    {
                        // A missing RevisionInfo.txt entry, bad XML or an unparsable value throws,
                        // and the catch below skips that archive.
                        var stream = IO.GetZipEntry(fi.FullName, RevisionInfoFile);
                        if (stream.Length > 0)
                        {
                            // Rewinds the stream so XDocument.Load reads from the start of the
                            // entry.
                            stream.Seek(0, SeekOrigin.Begin);
                            var doc = XDocument.Load(stream);
                            RevisionInfo revInfo = new RevisionInfo
                            {
                                CCWVersion =
                                    doc.Descendants(InfoNodeName_CCWVersion)
                                        .First().Value,
                                Timestamp =
                                    DateTime.Parse(doc.Descendants(_infoNodeName_Timestamp)
                                        .First().Value),
                                Description =
                                    doc.Descendants(_infoNodeName_Description)
                                        .First().Value,
                                RevFileName =
                                    doc.Descendants(_infoNodeName_RevFileName)
                                        .First().Value,
                                ProjectName =
                                    doc.Descendants(_infoNodeName_RevFileName)
                                        .First().Value                                
                            };

                            // Both sides are major version numbers as strings; for example an
                            // archive marked "12" under a running "11" gets the warning icon and
                            // tooltip, and a non-numeric value throws and skips the file.
                            if (Convert.ToInt16(revInfo.CCWVersion) > Convert.ToInt16(GetCcwVersion()))
                            {
                                revInfo.WarningToolTip = string.Format(PresentationAndUIRes.CCWHigherVersionErrorMessage, Environment.NewLine, Convert.ToDecimal(revInfo.CCWVersion));
                                revInfo.WarningIconStatus = _warning;
                            }
                            // If the zip was renamed on disk, the info is rewritten to the real
                            // name, because delete, update and restore build paths from
                            // RevFileName; e.g. a file renamed "Copy.rev" with stored name
                            // "Proj_x.rev" becomes "Copy.rev" in both.
                            if (!fi.Name.Equals(revInfo.RevFileName))
                            {                             
                                revInfo.RevFileName = fi.Name;
                                revInfo.ProjectName = fi.Name;

                                var newStrem = new MemoryStream();
                                var newDoc =
                                    new XDocument(new XElement(_infoNodeName_Root,
                                        new XElement(InfoNodeName_CCWVersion, revInfo.CCWVersion),
                                        new XElement(_infoNodeName_Timestamp, revInfo.Timestamp),
                                        new XElement(_infoNodeName_Description, revInfo.Description),
                                        new XElement(_infoNodeName_RevFileName, revInfo.RevFileName),
                                        new XElement(_infoNodeName_ProjectName, revInfo.ProjectName)
                                        ));
                                newDoc.Save(newStrem);
                                // The zip is addressed by its new, real file name, which now
                                // equals RevFileName.
                                IO.UpdateZipEntry(Path.Combine(dirRevisions, revInfo.RevFileName), RevisionInfoFile, newStrem);
                            }
                            revisionInfos.Add(revInfo);
                        }
                    }
                    catch
                    {
                        // If the RevisionInfo.txt doesn't exist in the zip, 
                        // the load will fail. In this case, we ignore this file 
                        // and move on to the next rev file.
                    }
                }
            }
            // Newest archives come first.
            revisionInfos = revisionInfos.OrderByDescending(x => x.Timestamp).ToObservableCollection<RevisionInfo>();
            return revisionInfos;
        }

        /// <summary>
        /// Update revision info
        /// </summary>
        /// <param name="revInfo"></param>
        public static void UpdateRevisionDescription(RevisionInfo revInfo)
        {
            // The rev file is inside the Revisions folder
            string solutionPath = GetRevisionsFolder();


            // Nothing is written when the Revisions folder is missing. The rewritten entry has no
            // ProjectName element, which LoadProjectArchives does not read, so the archive still
            // lists.
            if (Directory.Exists(solutionPath))
            {
                var newStrem = new MemoryStream();
                var doc =
                    new XDocument(new XElement(_infoNodeName_Root,
                        new XElement(InfoNodeName_CCWVersion, revInfo.CCWVersion),
                        new XElement(_infoNodeName_Timestamp, revInfo.Timestamp),
                        new XElement(_infoNodeName_Description, revInfo.Description),
                        new XElement(_infoNodeName_RevFileName, Path.GetFileName(revInfo.RevFileName))));

                doc.Save(newStrem);
                // Only RevisionInfo.txt inside the zip is replaced; the project files in the
                // archive are left as they are.
                IO.UpdateZipEntry(Path.Combine(solutionPath, revInfo.RevFileName),
                    RevisionInfoFile, newStrem);
            }
        }

        /// <summary>
        /// Delete a revision
        /// </summary>
        /// <param name="selectedRevision"></param>
        public static void DeleteArchive(RevisionInfo selectedRevision)
        {
            // Deleting is a no-op when the zip is already gone.
            string dir = GetRevisionsFolder();
            string zipFile = Path.Combine(dir, selectedRevision.RevFileName);
            if (File.Exists(zipFile))
            {
                File.Delete(zipFile);
            }
        }

        /// <summary>
        /// Restore a revision
        /// </summary>
        /// <param name="selectedRevision"></param>
        public static void RestoreArchive(RevisionInfo selectedRevision)
        {
            // The wait cursor is reset in the finally block on every path out of the method.
            Cursor.Current = Cursors.WaitCursor;

            string dirRevisions = GetRevisionsFolder();
            string solutionFullFileName = GetSolutionPath();

            string file = Path.Combine(dirRevisions, selectedRevision.RevFileName);
            var tempPath = Path.GetTempPath();
            // Extraction goes to a temp folder named after the rev file, for example
            // "%TEMP%\Proj_x.rev" as a directory.
            string dir = Path.Combine(tempPath, selectedRevision.RevFileName);

            // Close the current solution before any backup happens
            CloseSolution();            

            // The solution is closed before this block, so any early return or error below leaves
            // it closed.
            try
            {
                // A leftover extraction from an earlier restore is removed first so old files do
                // not mix in.
                if (Directory.Exists(dir))
                {
                    IO.DeleteDirectory(dir);
                }

                IO.ExtractZipFile(file, dir);

                // Delete RevisionInfo.txt
                var revInfoFile = Path.Combine(dir, RevisionInfoFile);
                // The info file is removed so it does not end up in the restored project folder.
                if (File.Exists(revInfoFile))
                {
                    File.Delete(revInfoFile);
                }

                // Copy RevisionFolder to the Revision folder inside the project folder
                if (!CopyDirectory(dirRevisions, Path.Combine(dir, RevisionFolder), true))
                {
                    // Archives contain no Revisions folder, so the current one is copied into the
                    // extraction first; otherwise clearing the project folder below would lose all
                    // archives. Returning here leaves the project folder untouched.
                    return;
                }

                // Backup and restore the archive
                var projFolder = Path.GetDirectoryName(solutionFullFileName);
                // For example "C:\Work\Proj" is backed up to "C:\Work\Proj-bak"; any older backup
                // there is replaced.
                var backupProjFolder = projFolder + "-bak";

                if (Directory.Exists(backupProjFolder))
                {
                    IO.DeleteDirectory(backupProjFolder);
                }
                // If the backup cannot be made, the method stops before anything in the project
                // folder is deleted.
                if (!CopyDirectory(projFolder, backupProjFolder, true))
                {
                    return;
                }
                // Everything in the project folder is deleted, including Revisions, which comes
                // back through the extracted copy.
                var dirInfo = new DirectoryInfo(projFolder);
                //clear out the project folder
                foreach (FileInfo file1 in dirInfo.GetFiles())
                {
                    file1.Delete();
                }
                foreach (DirectoryInfo subDirectory in dirInfo.GetDirectories())
                {
                    subDirectory.Delete(true);
                }
                //copy the archive to folder location
                if (!CopyDirectory(dir, projFolder, true))
                {
                    return;
                }
                // Takes the first .ccwsln at the top level of the restored folder; First throws
                // when there is none.
                var solutionFilePath = Directory.GetFiles(projFolder, "*.ccwsln", System.IO.SearchOption.TopDirectoryOnly).First();
                OpenSolutionFile(solutionFilePath);
                // Tells the user where the pre-restore backup was put.
                CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(String.Format(PresentationAndUIRes.GoToArchiveBackupProjectMessage, Environment.NewLine , backupProjFolder), true);
                CCWShellUtilities.Instance.BringUpOutputWindow();
            
            }
            catch (IOException e)
            {
                // Only IOException is reported here; other exceptions go to the caller after the
                // finally block resets the cursor.
                Cursor.Current = Cursors.Default;
                var restoreArchiveErrorMessage = String.Format(PresentationAndUIRes.GoToArchiveUnseccessful,Environment.NewLine,e.Message);
                Logger.Error(restoreArchiveErrorMessage);
                System.Windows.MessageBox.Show(restoreArchiveErrorMessage, GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Get CCW's version
        /// </summary>
        /// <returns></returns>
        public static string GetCcwVersion()
        {
            string productVersion = ProductInfo.GetProductVersion();
            Version ver = Version.Parse(productVersion);
            string majVersion = ver.Major.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return majVersion;
        }

        /// <summary>
        /// Create current revision on demand by the user 
        /// </summary>
        /// <param name="description"></param>
        public static void ArchiveProject(string description)
        {
            try
            {
                // An empty result means the path was too long or the copy failed, and the user has
                // already been told.
                var tempDir = CreateTempProject(description);

                if (tempDir == String.Empty)
                {
                    return;
                }
                
                // The zip sits next to the temp folder, for example "%TEMP%\Proj_x.rev" beside
                // "%TEMP%\Proj_x".
                string tempFile = tempDir + _revisionFileExtension;

                IO.ZipDirectory(tempFile, tempDir);

                // Move the zip file to the project folder
                MoveZipFileToProjectFolder(tempFile);
            }
            catch (Exception e)
            {
                // Any failure while creating, zipping or moving the archive is logged and shown to
                // the user.
                var saveArchiveErrorMessage = String.Format(PresentationAndUIRes.ProjectArchiveUnseccessful,Environment.NewLine,e.Message);
                Logger.Error(saveArchiveErrorMessage);
                System.Windows.MessageBox.Show(String.Format(PresentationAndUIRes.ProjectArchiveUnseccessful,Environment.NewLine,e.Message), GeneralUtilitesRes.GeneralUtilitiesConnectedComponentsWorkbench,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion

        #region private methods for stage 4
        /// <summary>
        /// Copy a source directory to a destination
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="includeSubDir"></param>
        /// <returns></returns>
        private static bool CopyDirectory(string source, string destination, bool includeSubDir)
        {
            try
            {
                // Only PathTooLongException is turned into false with a message; any other
                // exception reaches the calling method's handler.
                IO.DirectoryCopy(source, destination, includeSubDir);
            }
            catch (PathTooLongException e)
            {
                CCWMessageBox.Show(PresentationAndUIRes.PathtooLongExceptionMessage, PresentationAndUIRes.ArchiveManagerWindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Error(e.Message);
                return false;
            }
            return true;
        }
        #endregion
    }
}
