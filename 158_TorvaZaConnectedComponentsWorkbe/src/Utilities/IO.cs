/*
 * Static helpers for copying and deleting directory trees and for working with zip archives
 * through Ionic.Zip. DirectoryCopy calls itself to copy a tree while skipping one named temporary
 * file; DeleteDirectory empties and then removes a directory; the zip methods create an archive
 * from a folder, extract all of it, read one entry into memory, and replace one entry in place.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public static class IO
    {
        #region Directory Operations

        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] subDirs = sourceDir.GetDirectories();

            if (!sourceDir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = sourceDir.GetFiles();
            string temp;
            foreach (FileInfo file in files)
            {
                // A file named ~UserAccess~.CCW.tmp is never copied, at any depth of the tree.
                if (!file.Name.Equals("~UserAccess~.CCW.tmp"))
                {
                    temp = Path.Combine(destDirName, file.Name);
                    // Overwrite is false, so copying onto an existing file of the same name throws
                    // IOException.
                    file.CopyTo(temp, false);
                }
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in subDirs)
                {
                    temp = Path.Combine(destDirName, subdir.Name);
                    // Each subdirectory goes into a same-named folder under the destination, and
                    // copySubDirs is passed on so the whole tree is copied.
                    DirectoryCopy(subdir.FullName, temp, copySubDirs);
                }
            }
        }

        public static void DeleteDirectory(string dir)
        {
            // A missing directory is a no-op rather than an error.
            if (Directory.Exists(dir))
            {
                DirectoryInfo curDir = new DirectoryInfo(dir);
                FileInfo[] fiArr = curDir.GetFiles();
                foreach (FileInfo fi in fiArr)
                {
                    fi.Delete();
                }

                DirectoryInfo[] diArr = curDir.GetDirectories();
                foreach (DirectoryInfo di in diArr)
                {
                    // Subdirectories are deleted recursively, so the final Delete sees an empty
                    // directory.
                    di.Delete(true);
                }

                curDir.Delete();
            }
        }

        #endregion Directory Operations

        #region Zip Operations

        public static void ZipDirectory(string zipFileToCreate, string directoryToZip)
        {
            using (ZipFile zip = new ZipFile())
            {
                // The zip library writes progress messages to the console while adding and saving.
                zip.StatusMessageTextWriter = Console.Out;
                zip.AddDirectory(directoryToZip);
                zip.Save(zipFileToCreate);
            }
        }

        public static void ExtractZipFile(string zipFile, string directoryToExtract)
        {
            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                zip.ExtractAll(directoryToExtract);
            }
        }

        public static MemoryStream GetZipEntry(string zipFile, string entryFile)
        {
            MemoryStream memStream = new MemoryStream();
            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                ZipEntry entry = zip[entryFile];
                entry.Extract(memStream);
            }

            // The stream is returned positioned after the extracted bytes, so callers must seek to
            // 0 before reading it.
            return memStream;
        }

        public static void UpdateZipEntry(string zipFile, string entryFile, MemoryStream newContent)
        {
            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                // Rewinding first makes the whole stream the entry's new content, whatever
                // position the caller left it at.
                newContent.Seek(0, SeekOrigin.Begin);
                zip.UpdateEntry(entryFile, newContent);
                // Save without a file name writes back to the archive file that was read.
                zip.Save();
            }
        }

        #endregion
    }
}
