/*
 * Implements IMSPFileSystem as a thin pass-through to System.IO's Directory, File and Path
 * methods, so their exceptions reach the caller unchanged. Only two members add logic. CopyFolder
 * recursively mirrors a folder tree into a destination whose path may arrive URL-escaped.
 * IsFileInUse probes a file by trying to open it exclusively. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace SELDALOR.MSP.PackageToolBase
{
    public class MSPFileSystem : IMSPFileSystem
    {
        public bool DirectoryExists(string dir)
        {
            return Directory.Exists(dir);
        }

        public void DirectoryDelete(string dir)
        {
            // Recursive: removes all files and subfolders as well; throws if the folder does not
            // exist.
            Directory.Delete(dir, true);
        }

        public void DirectoryCreate(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        public string GetDirectoryRoot(string path)
        {
            return Directory.GetDirectoryRoot(path);
        }

        public string GetDirectoryParent(string path)
        {
            // GetParent returns null for a root path such as C:\, in which case ToString throws
            // NullReferenceException.
            return Directory.GetParent(path).ToString();
        }

        public string[] GetDirectoryFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public bool FileExists(string filename)
        {
            return File.Exists(filename);
        }

        public void FileDelete(string filename)
        {
            File.Delete(filename);
        }

        public void CopyFile(string Sourcefilename, string Destinationfilename)
        {
            // Without the overwrite flag File.Copy throws IOException if the destination already
            // exists.
            File.Copy(Sourcefilename, Destinationfilename);
        }

        public void CopyFile(string Sourcefilename, string Destinationfilename, bool overwrite)
        {
            File.Copy(Sourcefilename, Destinationfilename, overwrite);
        }

        public void CopyFolder(string sPath, string dPath)
        {
            //解决资源管理器中复制文件夹时，会将空格替换为%20的问题
            string dPathNew = Uri.UnescapeDataString(dPath);
            //判断目标目录存不存在，如果不存在则新建之
            if (!Directory.Exists(dPathNew))
                Directory.CreateDirectory(dPathNew);
            // Only the destination is unescaped, e.g. C:\Out%20Dir becomes C:\Out Dir; the source
            // path is used exactly as given.
            DirectoryInfo sDir = new DirectoryInfo(sPath);
            //获得源文件下所有文件
            FileInfo[] fileArray = sDir.GetFiles();
            foreach (FileInfo file in fileArray)
            {
                // Each file at the top level of the source is copied, replacing any same-named
                // file already at the destination.
                file.CopyTo(dPathNew + "\\" + file.Name, true);
            }
            //调用递归拷贝子文件夹
            DirectoryInfo pathDir = new DirectoryInfo(dPathNew);
            DirectoryInfo[] subDirArray = sDir.GetDirectories();
            foreach (DirectoryInfo subDir in subDirArray)
            {
                // Each recursive call unescapes and creates its own destination, so nesting of any
                // depth is rebuilt; subfolders are handled after all files of the current level.
                this.CopyFolder(subDir.FullName, dPathNew + "//" + subDir.Name);
            }
        }

        /// <summary>
        /// filename may be a wildcard pattern such as *.xml; all subfolders are searched.
        /// </summary>
        public string[] SearchFilesByFileName(string searchFileDir, string filename)
        {
            return
                Directory.GetFiles(searchFileDir, filename, SearchOption.AllDirectories);
        }

        public string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public string GetFullPath(string path)
        {
            return Path.GetFullPath(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public bool IsFileInUse(string fileName)
        {
            // Starts as true: only a successful exclusive open below clears it.
            bool inUse = true;
            FileStream fs = null;

            try
            {
                // FileShare.None makes the open fail if any other handle to the file is open. Any
                // exception, including a missing file or denied access, is swallowed and leaves
                // the result true.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);

                inUse = false;
            }
            catch
            { }
            finally
            {
                // The probe handle is closed at once so the check itself does not keep the file
                // locked.
                if (fs != null)
                    fs.Close();
            }

            return inUse;//true表示正在使用,false没有使用
        }

        public void RenameFile(string oldFileName, string newFileName)
        {
            File.Move(oldFileName, newFileName);
        }

    }
}
