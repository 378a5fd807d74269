using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace SELDALOR.ShellInterop
{
    /// <summary>
    /// Class that wraps the Security.Permissions functionality for CCW.
    /// </summary>
    public static class Permission
    {
        /// <summary>
        /// The lock file is created next to the solution file and marked hidden, so it stays out of
        /// normal folder listings.
        /// </summary>
        private const string USERACCESS = "~UserAccess~.CCW.tmp";

        /// <summary>
        /// Holds the open lock stream. Non-null means this process holds the one solution folder it
        /// reserved, and only one folder is held at a time.
        /// </summary>
        private static FileStream fsUserAccess = null;

        [DllImport("shlwapi.dll")]
        private static extern bool PathIsNetworkPath(string pszPath);
        /// <summary>
        /// True while a solution folder is reserved by this process.
        /// </summary>
        public static bool HaveSlnAccess
        {
            get { return fsUserAccess != null; }
        }
        /// <summary>
        /// Check whether the permission to save project to the default new project folder.
        /// </summary>
        public static bool HasWritePermissions()
        {
            // Only UnauthorizedAccessException is caught, so any other failure in reading the ACL
            // reaches the caller.
            try
            {
                // A missing folder is reported as not writable rather than created.
                if (Directory.Exists(AppRegUtils.DefaultNewProjectFolder))
                {
                    bool allow = false;
                    bool deny = false;
                    // Get the ACL.
                    DirectorySecurity sec = Directory.GetAccessControl(AppRegUtils.DefaultNewProjectFolder);
                    // No ACL or no rule collection is treated as no permission.
                    if (sec == null)
                        return false;
                    // Get collection of authorization rules that apply to the directory.
                    AuthorizationRuleCollection acl = sec.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
                    if (acl == null)
                        return false;
                    // Examine each authorization rule.
                    foreach (FileSystemAccessRule ace in acl)
                    {
                        // Check for write permissions (assuming deny overrides allow).
                        if (((int)FileSystemRights.Write & (int)ace.FileSystemRights) == (int)FileSystemRights.Write)
                        {
                            // Check for Allow or Deny
                            if ((int)AccessControlType.Allow == ace.AccessControlType)
                            {
                                allow = true;
                            }
                            else if (AccessControlType.Deny == ace.AccessControlType)
                            {
                                deny = true;
                            }
                        }
                    }
                    // Any matching deny rule wins over any number of allow rules, whichever
                    // account the rule names. Rules for other accounts still count, so the result
                    // is not specific to the current user.
                    return (allow && !deny);
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Check whether the permission to save project to specified folder.
        /// </summary>
        public static bool HasWritePermissions(string FolderPath)
        {
            // Same rules as the overload above, applied to the given folder instead of the default
            // project folder.
            try
            {
                if (Directory.Exists(FolderPath))
                {
                    bool allow = false;
                    bool deny = false;
                    // Get the ACL.
                    DirectorySecurity sec = Directory.GetAccessControl(FolderPath);
                    if (sec == null)
                        return false;
                    // Get collection of authorization rules that apply to the directory.
                    AuthorizationRuleCollection acl = sec.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
                    if (acl == null)
                        return false;
                    // Examine each authorization rule.
                    foreach (FileSystemAccessRule ace in acl)
                    {
                        // Check for write permissions (assuming deny overrides allow).
                        if (((int)FileSystemRights.Write & (int)ace.FileSystemRights) == (int)FileSystemRights.Write)
                        {
                            // Check for Allow or Deny
                            if ((int)AccessControlType.Allow == ace.AccessControlType)
                            {
                                allow = true;
                            }
                            else if (AccessControlType.Deny == ace.AccessControlType)
                            {
                                deny = true;
                            }
                        }
                    }
                    return (allow && !deny);
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the default path is Network path
        /// </summary>
        public static bool IsDefaultPathOnNetwork()
        {
            // Uses the shell's own network-path test, so mapped drives and UNC paths are judged
            // the way Windows Explorer would.
            return PathIsNetworkPath(AppRegUtils.DefaultNewProjectFolder);
        }
        /// <summary>
        /// Whether the specified path is Network path
        /// </summary>
        public static bool IsDefaultPathOnNetwork(string FolderPath)
        {
            return PathIsNetworkPath(FolderPath);
        }
        /// <summary>
        /// Request for read/write user access to a project path
        /// </summary>
        /// <param name="slnFileName"></param>
        /// <returns>bool permission request successful status</returns>
        public static bool RequestSlnAccess(string slnFileName)
        {
            // Path.GetDirectoryName throws on an empty file name, and that call sits outside the
            // try, so the exception reaches the caller.
            string userAccessFile = Path.Combine(Path.GetDirectoryName(slnFileName), USERACCESS);
            if (fsUserAccess != null)
            {
                // The same lock file is matched without regard to case, as Windows paths are, so
                // asking again for the open solution keeps the current lock.
                if (fsUserAccess.Name.ToLower() == userAccessFile.ToLower())
                    return true;

                // different sln file is being accesses
                ReleaseSlnAccess();
            }
            try
            {
                // FileShare.None makes the open fail while another instance holds the file, which
                // is how a second user or process is kept out of the folder.
                fsUserAccess = File.Open(userAccessFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                FileAttributes attributes = File.GetAttributes(fsUserAccess.Name);
                File.SetAttributes(fsUserAccess.Name, attributes | FileAttributes.Hidden);
            }
            catch (Exception)
            {
                // should file access fail then release any access held
                ReleaseSlnAccess();
            }
            // any problems will result in null stream return
            return (fsUserAccess != null);
        }
        /// <summary>
        /// relinquish project read/write user access
        /// </summary>
        public static void ReleaseSlnAccess()
        {
            if (fsUserAccess != null)
            {
                // The name is read before Close because the stream is no longer usable after it.
                string name = fsUserAccess.Name;
                fsUserAccess.Close();
                fsUserAccess = null;
                // The file is removed only after the handle is closed. Deleting it while it is
                // still open by this stream would fail.
                File.Delete(name);
            }
        }
    }
}
