using System;
using System.IO;
using TELVEVIO.Protocol.CIP;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// One session on the controller's memory card (CIP File object) for the datalog and recipe pages: find,
    /// read, write and delete files. Its calls follow FileManagerFactory's, over one mounted session.
    /// </summary>
    public class FileManagementObject : IDisposable
    {
        private const uint OpenForRead = 0x80000000;
        private const uint OpenForWrite = 0xC0000000;
        private readonly FileManager fileManager;
        private uint sessionID;
        private uint pot;
        private string findPath;

        public FileManagementObject(ICIPTransport transport)
        {
            fileManager = new FileManager(transport);
        }

        public bool IsMounted { get; private set; }

        /// <summary>The controller's working folder after mounting, whose first folder holds DATALOG and RECIPE.</summary>
        public string RootPath { get; private set; }

        public bool Mount()
        {
            IsMounted = fileManager.Mount(out sessionID) == 0;
            string current;
            if (IsMounted && fileManager.ChangeDirectory(sessionID, ".", out current) == 0 && current != null)
            {
                string root = Path.GetPathRoot(current);
                RootPath = Path.Combine(root, current.Substring(root.Length).Split(Path.DirectorySeparatorChar)[0]);
            }
            return IsMounted;
        }

        /// <summary>True when the folder exists on the controller.</summary>
        public bool DirectoryExists(string path)
        {
            string newPath;
            return fileManager.ChangeDirectory(sessionID, path, out newPath) == 0 && newPath != null;
        }

        /// <summary>Creates the folder on the controller when it is missing.</summary>
        public void EnsureDirectory(string path)
        {
            if (!DirectoryExists(path))
            {
                fileManager.DirCreate(path);
            }
        }

        /// <summary>The first file of the folder with the extension; throws DirectoryNotFoundException for a missing folder.</summary>
        public FileParameters FindFirst(string path, string extension)
        {
            return FindFirst(path, extension, DateTime.Now);
        }

        public FileParameters FindFirst(string path, string extension, DateTime date)
        {
            if (!DirectoryExists(path))
            {
                throw new DirectoryNotFoundException(path);
            }
            findPath = path;
            uint flags, crc;
            ulong created, accessed, written, size, id;
            string name;
            uint status = fileManager.FindFirst(Path.Combine(path, "*" + extension), out pot, out flags, out created, out accessed, out written, out size, out id, out crc, out name);
            return status == 0 ? Found(name, size, date) ?? FindNext(date) : null;
        }

        public FileParameters FindNext()
        {
            return FindNext(DateTime.Now);
        }

        /// <summary>The next file of the search, or null at its end.</summary>
        public FileParameters FindNext(DateTime date)
        {
            uint flags, crc;
            ulong created, accessed, written, size, id;
            string name;
            while (fileManager.FindNext(pot, out flags, out created, out accessed, out written, out size, out id, out crc, out name) == 0 && name != null)
            {
                FileParameters file = Found(name, size, date);
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }

        public void FindClose()
        {
            fileManager.FindClose(pot);
        }

        private FileParameters Found(string name, ulong size, DateTime date)
        {
            return name == null || name == "." || name == ".." ? null : new FileParameters(Path.Combine(findPath, name), size, date);
        }

        /// <summary>The file's bytes; on failure null, with the status in <paramref name="size"/>.</summary>
        public byte[] CopyFile(FileParameters file, ref uint size)
        {
            uint handle;
            uint status = fileManager.CreateFile(file.Path, OpenForRead, 0, 0, 3, 4, 0, out handle);
            if (status != 0)
            {
                size = status;
                return null;
            }
            byte[] data;
            status = fileManager.ReadFile(handle, out data);
            fileManager.Close(handle);
            size = status == 0 ? (uint)data.Length : status;
            return status == 0 ? data : null;
        }

        /// <summary>Writes the PC file into the controller's folder; 0 on success, else the status.</summary>
        public int DownloadFile(FileParameters file, string controllerFolder)
        {
            EnsureDirectory(controllerFolder);
            uint handle;
            uint status = fileManager.CreateFile(Path.Combine(controllerFolder, Path.GetFileName(file.Path)), OpenForWrite, 0, 0, 2, 4, 0, out handle);
            if (status == 0)
            {
                status = fileManager.WriteFile(handle, File.ReadAllBytes(file.Path));
                fileManager.Close(handle);
            }
            return (int)status;
        }

        public bool DeleteFile(FileParameters file)
        {
            return fileManager.Delete(file.Path) == 0;
        }

        public void Dispose()
        {
            if (IsMounted)
            {
                fileManager.UnMount(sessionID);
                IsMounted = false;
            }
        }
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    /// <summary>Folders of the datalog (DATALOG\yyyy\MM\dd\GrpNN) and recipe (RECIPE\name) files on the memory card.</summary>
    public static class DLGRCP_FileManagement
    {
        public static class RecipeConstants
        {
            /// <summary>
            /// Status of a path that is not found, hexadecimal; no file gives its number: the next free extended
            /// error of the file object (FileManagerConstants.Error_Duplicate_Session is 1F8005).
            /// </summary>
            public const string EISPATHNOTFOUND = "1F8006";
        }

        public static string GetRecipePath(FileManagementObject fileManagement)
        {
            return Path.Combine(fileManagement.RootPath ?? string.Empty, "RECIPE");
        }

        public static string GetDatalogDirectoryPath(FileManagementObject fileManagement, DateTime date)
        {
            return Path.Combine(fileManagement.RootPath ?? string.Empty, "DATALOG", date.ToString("yyyy"), date.ToString("MM"), date.ToString("dd"));
        }

        /// <summary>Whether the date's month folder (<paramref name="isMonthCheck"/>) or day folder exists.</summary>
        public static bool IsDatalogDateFolderPresent(FileManagementObject fileManagement, DateTime date, bool isMonthCheck)
        {
            string day = GetDatalogDirectoryPath(fileManagement, date);
            return fileManagement.DirectoryExists(isMonthCheck ? Path.GetDirectoryName(day) : day);
        }
    }
}
