/*
 * Unpacks an OPC package file into a folder. Extract first recreates the target folder and copies
 * the package into it, then writes each package part to a file beside that copy. It then unescapes
 * the extracted file names and finally deletes the copy. TargetPkfFullPath, set at the start of
 * Extract, is the state the later steps share, so they must run in that order on one instance.
 * Every resolved path is checked to stay under the extraction folder; a path outside it aborts
 * extraction. Failures are logged and reported as false rather than thrown.
 */
using System;
using System.IO;
using SELDALOR.Logger;
using System.IO.Packaging;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Globalization;

namespace SELDALOR.MSP.PackageInstallMgr
{
    public class MSPPackageExtraction : IMSPPackageExtraction
    {
        /// <summary>
        /// Upper bound on the byte count of each read in CopyStream.
        /// </summary>
        private const int READ_BUFFER_SIZE = 1000;

        private ICCWLogger Logger { get; set; }
        private IMSPFileSystem MSPFileSystem { get; set; }
        private string TargetPkfFullPath { get; set; }

        public MSPPackageExtraction()
        {
            this.Logger = MSPPkgLogger.GetInstallLogger();
            this.MSPFileSystem = new MSPFileSystem();
        }

        public bool Extract(string packageFileFullPath, string targetFullPath)
        {
            // Set before the copy because every later step reads it.
            this.TargetPkfFullPath = Path.Combine(targetFullPath, Path.GetFileName(packageFileFullPath));
            if (!this.CopySourcePackage(packageFileFullPath, targetFullPath))
            {
                return false;
            }

            if (!this.ExtracePackage())
            {
                return false;
            }

            return true;
        }

        private bool CopySourcePackage(string packageFileFullPath, string targetFullPath)
        {
            try
            {
                // Existing contents of the target folder are removed so that only this package's
                // files end up there.
                if (this.MSPFileSystem.DirectoryExists(targetFullPath))
                {
                    this.MSPFileSystem.DirectoryDelete(targetFullPath);
                }

                this.MSPFileSystem.DirectoryCreate(targetFullPath);
                if (this.MSPFileSystem.FileExists(TargetPkfFullPath))
                {
                    this.MSPFileSystem.FileDelete(TargetPkfFullPath);
                }

                this.MSPFileSystem.CopyFile(packageFileFullPath, this.TargetPkfFullPath, true);
            }
            catch (Exception ex)
            {
                // An error in any file step ends here as false, with the exception message logged.
                this.Logger.ErrorFormat(MSPPackageInstallMgr.ERROR_EXTRACT_FILE_OPERATION, ex.Message);
                return false;
            }

            return true;
        }

        private bool ExtracePackage()
        {
            try
            {
                using (Package package = Package.Open(this.TargetPkfFullPath, FileMode.Open, FileAccess.Read))
                {
                    // Parts are written while the package is open; the copy can only be deleted
                    // after the using block has closed it.
                    foreach (PackagePart part in package.GetParts())
                    {
                        this.ExtractPart(part, this.TargetPkfFullPath);
                    }
                }

                // Renaming runs once all parts are out, and then the package copy is removed so it
                // is not left among the extracted files.
                this.RenameFiles();
                this.MSPFileSystem.FileDelete(this.TargetPkfFullPath);
            }
            catch (Exception ex)
            {
                // On failure the package copy is removed as well, while files already extracted
                // stay in place.
                this.MSPFileSystem.FileDelete(this.TargetPkfFullPath);
                this.Logger.ErrorFormat(MSPPackageInstallMgr.ERROR_EXTRACT_EXCEPTION, ex.Message);
                return false;
            }

            return true;
        }

        private void ExtractPart(PackagePart packagePart, string packageFilename)
        {
            string partName = packagePart.Uri.ToString();
            // Part URIs start with '/'; trimming it makes the name relative, so it resolves
            // against the package file's folder. For example, /doc/a.xml with C:\t\p.mmsp gives
            // C:\t\doc\a.xml.
            partName = partName.TrimStart('/');

            Uri partUri = new Uri(partName, UriKind.Relative);
            Uri filename = new Uri(new Uri(packageFilename, UriKind.Absolute), partUri);

            // The check runs before any folder or file is created for this part.
            if (!IsInsideFolder(filename.LocalPath, Path.GetDirectoryName(packageFilename)))
            {
                throw new InvalidDataException(string.Format("Package part '{0}' resolves outside the extraction folder.", partName));
            }

            string destinationFolder = Path.GetDirectoryName(filename.LocalPath);
            Directory.CreateDirectory(destinationFolder);

            // FileMode.Create overwrites a file of the same name.
            using (FileStream fileStream = new FileStream(filename.LocalPath, FileMode.Create))
            {
                this.CopyStream(packagePart.GetStream(), fileStream);
            }
        }

        private void CopyStream(Stream source, Stream target)
        {
            int iPos = 0;
            int iSize = 0;
            // The whole part is buffered in memory, so the source must report its Length.
            int iSrcLength = (int)source.Length;
            byte[] buffer = new byte[iSrcLength];
            int iLen = (iSrcLength < READ_BUFFER_SIZE) ? iSrcLength : READ_BUFFER_SIZE;
            // Each read fills the next slice of the buffer, at most 1000 bytes. Example: 2500
            // bytes are read as 1000, 1000 and 500; the length asked for then drops to 0, Read
            // returns 0 and the loop ends.
            while ((iSize = source.Read(buffer, iPos, iLen)) > 0)
            {
                target.Write(buffer, iPos, iSize);

                iPos += iSize;
                iSrcLength -= iSize;
                iLen = (iSrcLength < READ_BUFFER_SIZE) ? iSrcLength : READ_BUFFER_SIZE;
            }
        }

        private void RenameFiles()
        {
            string extractionFolder = Path.GetDirectoryName(this.TargetPkfFullPath);
            string[] allChildrenFiles = this.MSPFileSystem.SearchFilesByFileName(extractionFolder, "*.*");

            foreach (string fileName in allChildrenFiles)
            {
                // Extracted names keep their percent escapes, so a%20b.txt becomes a b.txt. The
                // unescaped name is checked again, since unescaping can introduce separators or ..
                // segments.
                string newFileName = Uri.UnescapeDataString(fileName);
                if (!IsInsideFolder(newFileName, extractionFolder))
                {
                    throw new InvalidDataException(string.Format("File name '{0}' resolves outside the extraction folder.", fileName));
                }

                this.MSPFileSystem.RenameFile(fileName, newFileName);
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // An empty folder stands for the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator keeps sibling folders from matching: with root C:\x\, the
            // path C:\xy\f is rejected.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            // The prefix comparison ignores case.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
