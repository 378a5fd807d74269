using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TELVEVIO.Protocol.CIP;
using System.Windows.Controls;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>
    /// File entry found on the controller; Year, Month and Day are copied from CreationDate once in
    /// the constructor and do not follow later changes to CreationDate.
    /// </summary>
    public class FileParameters
    {
        public string FileName { get; set; }
        public uint flags;
        public string GroupID;
        public int Year;
        public int Month;
        public int Day;
        public bool IsChecked { get; set; }
        public DateTime CreationDate;
        public uint handle;
        public FileParameters(string filename,uint flags, string groupID, DateTime creationDate)
        {
            FileName = filename;
            this.flags = flags;
            this.GroupID = groupID;
            this.CreationDate = creationDate;
            // New entries start checked.
            IsChecked = true;
            SetYearMonthDay();
        }

        /// <summary>A file found by FileManagementObject: its full path on the controller, size and date.</summary>
        public FileParameters(string path, ulong size, DateTime creationDate)
            : this(path, 0u, null, creationDate)
        {
            Size = size;
        }

        public ulong Size { get; set; }

        /// <summary>Full path of the file.</summary>
        public string Path { get { return FileName; } }

        /// <summary>Name of the folder that holds the file (a datalog group or recipe name).</summary>
        public string ParentDirectoryName { get { return System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(FileName)); } }
        private void SetYearMonthDay()
        {
            Year = CreationDate.Year;
            Month = CreationDate.Month;
            Day = CreationDate.Day;
        }
    }
    /// <summary>
    /// Lists, reads, writes and deletes datalog and recipe files through one shared session and a
    /// working directory that is held on the controller, so the order of calls matters.
    /// </summary>
    public class FileManagerFactory
    {
        FileManager _fileManager;
        PipeTransportDriver _pipedriver;
        bool IsMounted;
        private List<FileParameters> SearchFileNames;
        private string parentFolderPath;
        private string newPath;
        private uint sessionID = FileManagerConstants.sessionID;
        #region Constants
        const int SUCCESS = 0x00;
        #endregion

        uint flags;
        ulong timestamp_create;
        ulong timestamp_lastAccess;
        ulong timestamp_lastWrite;
        ulong fielsize;
        ulong uniqueID;
        uint crc;
        string name;

        private string DatalogProjectPath=String.Empty;
        private string RecipeProjectPath=String.Empty;

        /// <summary>
        /// Default constructor of this class to Initialize the File System Collection.
        /// </summary>
        public FileManagerFactory()
        {
            InitializeSearchCollection();
        }

        /// <summary>
        /// Property to get Pipe driver Instance.
        /// </summary>
        private PipeTransportDriver PipeTransportDriver
        {
            get
            {
                if (_pipedriver == null)
                {
                    _pipedriver = new PipeTransportDriver();
                }
                return _pipedriver;
            }
        }
        /// <summary>
        /// Property to get Filemanager object instance.
        /// </summary>
        private FileManager FileManager
        {
            get
            {
                if (_fileManager == null)
                {
                    _fileManager = new FileManager(PipeTransportDriver);
                }
                return _fileManager;
            }
        }

        /// <summary>
        /// Search specific Filenames
        /// </summary>
        /// <param name="dt">Datetime object</param>
        private void GetFileCountFromDate(DateTime dt)
        {
            // Datalog files sit under DATALOG\yyyy\MM\dd; each entry from the listing is then
            // searched for *.txt files.
            parentFolderPath = GetDirectoryPath(dt);
            newPath = null;
            // A null newPath after ChangeDirectory means the date folder could not be entered, so
            // that date adds no files.
            FileManager.ChangeDirectory(FileManagerConstants.sessionID, parentFolderPath, out newPath);
            FileManagerConstants.DirectoryServicePath = newPath;
            if (newPath != null)
            {
                string[] SubFolder = null;
                string[] Files = null;
                uint Result;
                Result = (uint)FileManager.DirectoryService(FileManagerConstants.sessionID, out Files, out SubFolder);
                if (0 == Result)
                {
                    // Only the Files array from the listing is walked here; SubFolder is not used.
                    foreach (string folder in Files)
                    {
                        GetFilesFromSubFolder(folder, parentFolderPath, "*.txt", dt);
                    }
                }
            }
        }

        /// <summary>
        /// This method will collect all the files from Sub Directory.
        /// </summary>
        /// <param name="SubFolder">Sub folder name</param>
        /// <param name="parentFolderPath">Parent folder path</param>
        /// <param name="fileExtension">File extension to search</param>
        /// <param name="dt">DateTime object</param>
        private void GetFilesFromSubFolder(string SubFolder, string parentFolderPath, string fileExtension, DateTime dt)
        {
            // The "." and ".." entries come back with a leading separator, so they are skipped
            // here to avoid searching the same or parent folder.
            if (SubFolder.Equals(@"\."))
            {
                return;
            }
            else if (SubFolder.Equals(@"\.."))
            {
                return;
            }
            // The subfolder name already starts with a separator, so it is joined to the parent by
            // plain concatenation.
            SearchFiles(SubFolder, Path.Combine(new string[] { parentFolderPath + SubFolder }), fileExtension, dt);
        }

        /// <summary>
        /// This method will search all the files available in particular Date directory.
        /// </summary>
        /// <param name="SubFolder">Sub folder name</param>
        /// <param name="defaultPath">Default path from user selection</param>
        /// <param name="fileExtension">File extension to search</param>
        /// <param name="dt">DateTime object</param>
        private void SearchFiles(string SubFolder, string defaultPath, string fileExtension, DateTime dt)
        {
            FileManager.ChangeDirectory(FileManagerConstants.sessionID, defaultPath, out newPath);
            FileManagerConstants.DirectoryServicePath = newPath;
            if (newPath != null)
            {
                uint Result = FileManager.FindFirst(fileExtension, out FileManagerConstants.pot, out flags, out timestamp_create,
                                                       out timestamp_lastAccess, out timestamp_lastWrite, out fielsize, out uniqueID, out crc, out name);
                if (Result == 0)
                {
                    // FindFirst can return "." or ".." as the first match, so those names are left
                    // out of the list.
                    if (name.Equals(".") || name.Equals(".."))
                    {
                        //skip the . and .. if string Starts with this charachers
                    }
                    else
                    {
                        SearchFileNames.Add(new FileParameters(Path.Combine(defaultPath, name), flags, SubFolder, dt));
                    }

                    // FindNext is repeated until it returns anything other than 0; that code ends
                    // the search, whether it means no more files or an error.
                    while (Result == 0)
                    {
                        Result = FileManager.FindNext(FileManagerConstants.pot, out flags, out timestamp_create, out timestamp_lastAccess, out timestamp_lastWrite,
                                                     out fielsize, out uniqueID, out crc, out name);
                        if (Result == 0x0)
                        {
                            if (name.Equals(".") || name.Equals(".."))
                            {   
                                //skip the . and .. if string Starts with this charachers
                            }
                            else
                                SearchFileNames.Add(new FileParameters(Path.Combine(defaultPath, name), flags, SubFolder, dt));
                        }
                    }
                }
                // The find handle is always closed, even when FindFirst failed, so the next search
                // starts from a clean state.
                FileManager.FindClose(FileManagerConstants.pot);
            }
        }
        /// <summary>
        /// Change the Diectory path, if Directory path is different
        /// </summary>
        /// <param name="param">File Parameters</param>
        private void CheckforChangeDirectoryService(FileParameters param)
        {
            string Path = System.IO.Path.GetDirectoryName(param.FileName);
            // The controller's working directory is cached in a static field, which every change of
            // directory in this class updates; ChangeDirectory is called only when the file's folder
            // differs from that cache.
            if (FileManagerConstants.DirectoryServicePath == string.Empty || FileManagerConstants.DirectoryServicePath != Path)
            {
                FileManager.ChangeDirectory(FileManagerConstants.sessionID, Path, out newPath);
                FileManagerConstants.DirectoryServicePath = Path;
            }
        }
        /// <summary>
        /// Changed the from current working directory to the new working directory specified.
        /// </summary>
        /// <param name="defaultPath">New Working Directory path</param>
        /// <returns>If the newPath is null then the file have not been changed to the specified file path</returns>
        public string ChangeDirectory(string defaultPath)
        {
            // Returns null when the folder cannot be entered.
            FileManager.ChangeDirectory(FileManagerConstants.sessionID, defaultPath, out newPath);
            FileManagerConstants.DirectoryServicePath = newPath;
            return newPath;
        }
        #region old find file methods
        /// <summary>
        /// This method will search all the files available in particular Date directory.
        /// </summary>
        /// <param name="SubFolder">Sub folder name</param>
        /// <param name="defaultPath">Default path from user selection</param>
        /// <param name="fileExtension">File extension to search</param>
        /// <param name="dt">DateTime object</param>
        public bool FindFirst(string SubFolder, string defaultPath, string fileExtension, DateTime dt)
        {
            uint Result = FileManager.FindFirst(fileExtension, out FileManagerConstants.pot, out flags, out timestamp_create,
                                                out timestamp_lastAccess, out timestamp_lastWrite, out fielsize, out uniqueID, out crc, out name);
            // Each call reuses the shared find handle and fields, so only one search can run at a
            // time.
            if (Result == 0 && name != null)
            {
                if (!(name.Equals(".") || name.Equals("..")))
                {
                    SearchFileNames.Add(new FileParameters(Path.Combine(defaultPath, name), flags, SubFolder, dt));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This method will search all the files available in particular Date directory.
        /// </summary>
        /// <param name="SubFolder">Sub folder name</param>
        /// <param name="defaultPath">Default path from user selection</param>
        /// <param name="fileExtension">File extension to search</param>
        /// <returns>Returns file</returns>
        public FileParameters FindFirst(string SubFolder, string defaultPath, string fileExtension)
        {
            uint Result = FileManager.FindFirst(fileExtension, out FileManagerConstants.pot, out flags, out timestamp_create,
                                                    out timestamp_lastAccess, out timestamp_lastWrite, out fielsize, out uniqueID, out crc, out name);
            if (Result == 0 && name != null)
            {
                if (!(name.Equals(".") || name.Equals("..")))
                {
                    return new FileParameters(Path.Combine(defaultPath, name), flags, SubFolder, DateTime.Now);
                }
            }
            return null;
        }
        /// <summary>
        /// This method will search all the files available in particular Date directory.
        /// </summary>
        /// <param name="SubFolder">Sub folder name</param>
        /// <param name="defaultPath">Default path from user selection</param>
        /// <param name="fileExtension">File extension to search</param>
        /// <param name="dt">DateTime object.</param>
        /// <returns></returns>
        public bool FindNext(string SubFolder, string defaultPath, string fileExtension, DateTime dt)
        {
            uint Result = 0x0;
            Result = FileManager.FindNext(FileManagerConstants.pot, out flags, out timestamp_create, out timestamp_lastAccess, out timestamp_lastWrite,
                                                         out fielsize, out uniqueID, out crc, out name);
            if (Result == 0x0 && name != null)
            {
                if (!(name.Equals(".") || name.Equals("..")))
                {
                    SearchFileNames.Add(new FileParameters(Path.Combine(defaultPath, name), flags, SubFolder, dt));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This method will search all the files available in particular Date directory.
        /// </summary>
        /// <param name="SubFolder">Sub folder name</param>
        /// <param name="defaultPath">Default path from user selection</param>
        /// <param name="fileExtension">File extension to search</param>
        /// <returns></returns>
        public FileParameters FindNext(string SubFolder, string defaultPath, string fileExtension)
        {
            uint Result = 0x0;
            Result = FileManager.FindNext(FileManagerConstants.pot, out flags, out timestamp_create, out timestamp_lastAccess, out timestamp_lastWrite,
                                                         out fielsize, out uniqueID, out crc, out name);
            if (Result == 0x0 && name != null)
            {
                if (!(name.Equals(".") || name.Equals("..")))
                {
                    return new FileParameters(Path.Combine(defaultPath, name), flags, SubFolder, DateTime.Now);
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Method to Get the path of the Date Directory
        /// </summary>
        /// <param name="dt">Date inputs to pass onto folder path generation</param>
        /// <returns>returns the Date Directory path.</returns>
        public string GetDirectoryPath(DateTime dt)
        {
            // For example, 2 March 2024 maps to DATALOG\2024\03\02 under the mounted root.
            return Path.Combine(DatalogProjectPath, dt.ToString("yyyy"), dt.ToString("MM"), dt.ToString("dd"));
        }
        /// <summary>
        /// This method determines whether the folder is present.
        /// </summary>
        /// <param name="dt">The Date Directory</param>
        /// <param name="IsMonthCheck">Is check for Month Folder</param>
        /// <returns>
        /// Returns a boolean answering whether or not the folder is present.
        /// </returns>
        public bool IsDateFolderPresent(DateTime dt, bool IsMonthCheck)
        {
            if (IsMonthCheck)
            {
                // The month check stops at the MM folder, and neither check creates a missing
                // folder.
                return IsFolderPresent(Path.Combine(DatalogProjectPath, dt.ToString("yyyy"), dt.ToString("MM")), false);
            }
            else
            {
                return IsFolderPresent(Path.Combine(DatalogProjectPath, dt.ToString("yyyy"), dt.ToString("MM"), dt.ToString("dd")), false);
            }
        }

        /// <summary>
        /// Method to Get the path of the Recipe Directory
        /// </summary>
        /// <returns>returns the Recipe Directory path</returns>
        public string GetRecipeDirectoryPath()
        {                    
            return RecipeProjectPath;
        }

        /// <summary>
        /// Closes the Device Find if connected to device.
        /// </summary>
        /// <param name="IsOnline">Is Device Connected</param>
        public void FindClose(bool IsOnline)
        {
            if (IsOnline)
            {
                FileManager.FindClose(FileManagerConstants.pot);
            }
        }
        /// <summary>
        /// Method to Mount the file System Layer.
        /// </summary>
        /// <returns>Mount operation is successful or not</returns>
        public bool Mount()
        {
            // Any earlier session is unmounted first, so a second Mount call does not leave the
            // previous session open.
            UnMount();
            IsMounted = false;
            uint Result = FileManager.Mount(out sessionID);
            if (Result == SUCCESS) // 0 - successful
            {
                IsMounted = true;
                FileManagerConstants.sessionID = sessionID;
                // Changing to "." only returns the current path; the first folder under its root
                // is taken as the base for the DATALOG and RECIPE folders.
                FileManager.ChangeDirectory(FileManagerConstants.sessionID, ".", out newPath);
                if (newPath != null)
                {
                    string root = Path.GetPathRoot(newPath);
                    string path1 = newPath.Substring(root.Length);
                    // For example, if newPath is root + A\B, path2 is root + A.
                    string path2 = Path.Combine(root, path1.Split(Path.DirectorySeparatorChar).First());
                    DatalogProjectPath = path2 + Path.DirectorySeparatorChar + "DATALOG";
                    RecipeProjectPath = path2 + Path.DirectorySeparatorChar + "RECIPE";
                    // Keeps the directory cache in line with the working directory after mounting.
                    FileManagerConstants.DirectoryServicePath = newPath;
                }
            }
            return IsMounted;
        }

        /// <summary>
        /// Method to select the file count from selected dates
        /// </summary>
        /// <param name="SelectedDates">selected date collection</param>
        /// <returns>File count</returns>
        public List<FileParameters> GetTotalFileCount(SelectedDatesCollection SelectedDates)
        {
            // Any exception ends the search quietly, and the files found so far are still
            // returned.
            try
            {
                InitializeSearchCollection();
                {
                    if (SelectedDates != null && SelectedDates.Count() > 0)
                    {
                        // A fresh mount is made for each search, and only when at least one date
                        // is selected.
                        Mount();
                        foreach (DateTime dt in SelectedDates)
                        {
                            GetFileCountFromDate(dt);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return SearchFileNames;
        }
        /// <summary>
        /// Method to unmount the file system layer.
        /// </summary>
        /// <returns>result of unmounting the file system</returns>
        public bool UnMount()
        {
            uint Result = FileManager.UnMount(FileManagerConstants.sessionID);
            if (Result == SUCCESS) //successful
            {
                IsMounted = false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Copies the file from controller into local path
        /// </summary>
        /// <param name="param">File Parameterc</param>
        /// <returns>byte array from the file path</returns>
        public byte[] CopyFile(FileParameters param, out uint Result)
        {
            byte[] DestArrayData = null;
            Result = 0x0;
            // Read-only open mode; DownloadFile uses 0xC0000000 to open for writing.
            uint OpenMode = 0x80000000; //Open for read -- This tells the control we want to read the file. To write to another file, we need more open modes
            uint Reserved = 0x0;
            uint Flag = 0x0;
            uint FileAttribute = 0x00000003;
            uint FileMask = 0x0000000004;
            uint CreateTimestamp = 0x0;
            uint pFileHandle;
            // CreateFile takes only the bare file name, so the working directory has to be
            // switched to the file's folder first.
            CheckforChangeDirectoryService(param);
            Result = FileManager.CreateFile(Path.GetFileName(param.FileName), OpenMode, Reserved, Flag, FileAttribute, FileMask, CreateTimestamp, out pFileHandle);
            if (Result == SUCCESS)
            {
                // On success DestArrayData holds the file contents; if every open attempt fails,
                // the method returns null and Result holds the error code.
                FileManager.ReadFile(pFileHandle, out DestArrayData);
                FileManager.Close(pFileHandle);
            }
            else if (0x1F8002 == Result) // 0x1F8002 - File Already Open error
            {
                Result = FileManager.CloseFile(pFileHandle);
                if (SUCCESS == Result)
                {
                    Result = FileManager.CreateFile(Path.GetFileName(param.FileName), OpenMode, Reserved, Flag, FileAttribute, FileMask, CreateTimestamp, out pFileHandle);
                    if (Result == SUCCESS)
                    {
                        FileManager.ReadFile(pFileHandle, out DestArrayData);
                        FileManager.Close(pFileHandle);
                    }
                }
            }
            return DestArrayData;
        }


        #region DeviceMethods
        /// <summary>
        /// This method determines whether the folder is present.
        /// </summary>
        /// <param name="folderPath">The folder, new folder to be created.</param>
        /// <returns>
        /// Returns a boolean answering whether or not the folder is present.
        /// </returns>
        public bool IsFolderPresent(string folderPath, bool CreateFolder)
        {
            uint Result = 0;
            Result = FileManager.ChangeDirectory(FileManagerConstants.sessionID, folderPath, out newPath);
            FileManagerConstants.DirectoryServicePath = newPath;
            // A folder is created only when the change fails and creation was requested, and the
            // created folder is always RecipeProjectPath, whatever folderPath was given.
            if (newPath == null)
            {
                if (CreateFolder)
                {
                    Result = FileManager.DirCreate(RecipeProjectPath);
                }
            }
            // The return value reflects the ChangeDirectory or DirCreate result code, not whether
            // newPath was set.
            if (0x0 != Result) //0x0 - successful
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Downloads the selected file into the device path.
        /// </summary>
        /// <param name="param">File Parameter</param>
        /// <returns>Result of downloading operation</returns>
        public uint DownloadFile(FileParameters param)
        {
            uint Result = 0x0;
            // The local file is read in full before anything on the controller changes, so a
            // missing local file throws before any controller call is made.
            byte[] FileArray = System.IO.File.ReadAllBytes(param.FileName);
            uint OpenMode = 0xC0000000;
            uint Reserved = 0x0;
            uint Flag = 0x0;
            uint FileAttribute = 0x00000002;
            uint FileMask = 0x00000004;
            uint CreateTimestamp = 0x0;
            uint pFileHandle;
            // Recipes are written into a folder named after the group under RECIPE; the folder is
            // created when it cannot be entered.
            string path = Path.Combine(RecipeProjectPath, param.GroupID);
            FileManager.ChangeDirectory(FileManagerConstants.sessionID, path, out newPath);
            // The DirCreate result is overwritten by the second ChangeDirectory; success is
            // decided by whether newPath is set.
            if (newPath == null)
            {
                Result = FileManager.DirCreate(path);
                Result = FileManager.ChangeDirectory(FileManagerConstants.sessionID, path, out newPath);
            }
            FileManagerConstants.DirectoryServicePath = newPath;
            if (newPath != null)
            {
                Result = FileManager.CreateFile(Path.GetFileName(param.FileName), OpenMode, Reserved, Flag, FileAttribute, FileMask, CreateTimestamp, out pFileHandle);
                if (Result == SUCCESS)
                {
                    Result = FileManager.WriteFile(pFileHandle, FileArray);
                    FileManager.Close(pFileHandle);
                }
                else if (0x1F8002 == Result) // 0x1F8002 - File Already Open error
                {
                    // This retries once after the already-open error, in the same way as CopyFile.
                    Result = FileManager.CloseFile(pFileHandle);
                    if (SUCCESS == Result)
                    {
                        Result = FileManager.CreateFile(Path.GetFileName(param.FileName), OpenMode, Reserved, Flag, FileAttribute, FileMask, CreateTimestamp, out pFileHandle);
                        if (Result == SUCCESS)
                        {
                            Result = FileManager.WriteFile(pFileHandle, FileArray);
                            FileManager.Close(pFileHandle);
                        }
                    }
                }
            }
            // Returns 0 on success. Returns the ChangeDirectory result if the folder still cannot
            // be entered.
            return Result;
        }
        /// <summary>
        /// It will delete the existing file in the device
        /// </summary>
        /// <param name="FileName">File path</param>
        /// <returns>Returns the deleted status</returns>
        public bool DeleteFile(string FileName)
        {
            if (FileManager.Delete(FileName) == SUCCESS) //0 - success
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Replaces the list rather than clearing it, so lists already returned to callers stay as
        /// they are.
        /// </summary>
        public void InitializeSearchCollection()
        {
            SearchFileNames = new List<FileParameters>();
        }
        /// <summary>
        /// It will search the recipe files available in particular Group folder.
        /// </summary>
        /// <param name="RecipeSubFolder">Sub folder name</param>
        /// <returns>List of file parameters</returns>
        public List<FileParameters> GetRecipeFiles(string RecipeSubFolder)
        {
            InitializeSearchCollection();
            if (!IsMounted)
            {
                Mount();
            }
            // The leading separator matches the form of listing entries that GetFilesFromSubFolder
            // expects.
            GetFilesFromSubFolder(Path.DirectorySeparatorChar + RecipeSubFolder, RecipeProjectPath, "*.txt", DateTime.Now);
            return SearchFileNames;
        }
        /// <summary>
        /// It will get the all files available in the date folders
        /// </summary>
        /// <returns>List of file parameters</returns>
        public List<FileParameters> GetSearchFileDetails()
        {
            return SearchFileNames;
        }
    }
}
