/*
 * Searches the current Micro800 project folder and all its subfolders for a file with a given
 * name. The folder comes from the shell utilities service registered with CCWSingleton. A blank
 * name, a missing service or path, or an error while searching yields an empty string.
 */
using System.IO;
using System.Linq;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class ProjectFileOperation : IProjectFileOperation
    {
        /// <summary>
        /// Get specific file from project.
        /// </summary>
        /// <returns>Found file path.</returns>
        public string GetSpecificProjectFile(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }
            string projectPath = GetProjectFilePath();
            if (string.IsNullOrWhiteSpace(projectPath))
            {
                return string.Empty;
            }
            try
            {
                // fileName acts as a search pattern, so wildcard characters in it would match
                // several files.
                var searchedFiles = Directory.EnumerateFiles(projectPath, fileName, SearchOption.AllDirectories);
                // Returns null, not an empty string, when no file matches; the first match is used
                // if several exist.
                return searchedFiles.FirstOrDefault();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Get project file path.
        /// </summary>
        private string GetProjectFilePath()
        {
            var serviceProvider = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities);
            ICCWShellUtilities CCWShellUtilities = serviceProvider as ICCWShellUtilities;
            if (CCWShellUtilities == null)
            {
                return string.Empty;
            }

            // A null path becomes empty, so the caller's blank check stops the search.
            return CCWShellUtilities.GetMicro800ProjectPath() ?? string.Empty;
        }
    }
}
