/*
 * Expands a leading %MyDocuments% token in a folder path into the user's Personal folder path and
 * returns any other path unchanged; the preferences dialog is reached through a public delegate
 * field that callers set.
 */
namespace SELDALOR.ShellInterop
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Helpers for the preferences dialog
    /// </summary>
    public static class CCWPreferencesDialogUtility
    {
        /// <summary>
        /// My documents path pattern
        /// </summary>
        private const string MyDocumentsPattern = @"^(?<PathHeader>(\%[\w]+\%)|[A-Za-z]\:|\\)(\\[\w\.$]+)*\\?$";

        /// <summary>
        /// Name of the path header group in the pattern
        /// </summary>
        private const string PathHeaderName = "PathHeader";

        /// <summary>
        /// Gets a handle on the preferences dialog.
        /// </summary>
        public static Func<CCWPreferencesDialog> GetPreferencesDialog;

        /// <summary>
        /// Example: "%MyDocuments%\CCW" becomes the Personal folder path followed by \CCW, while
        /// "%Temp%\x" matches the pattern but has another header, so it comes back as given.
        /// </summary>
        public static string ReplaceSpecialFolder(string folderName)
        {
            var specialpath = new Dictionary<Environment.SpecialFolder, string>{
                 { Environment.SpecialFolder.Personal, "%MyDocuments%"} 
            };

            // The header must be %word%, a drive such as C:, or a leading backslash, followed by
            // segments of word characters, dots or $; "D:\My Projects" fails because of the space.
            var checkMyDocuments = new Regex(MyDocumentsPattern);
            Match match = checkMyDocuments.Match(folderName);
            if (!match.Success)
            {
                return folderName;
            }

            if (!match.Groups[PathHeaderName].Success)
            {
                return folderName;
            }

            foreach(var sp in specialpath)
            {
                var specialFolder = sp.Key;
                var replacedString = sp.Value;
                // Ordinal comparison, so the case must match exactly and "%mydocuments%" is not
                // expanded.
                if (string.Compare(match.Groups[PathHeaderName].Value, replacedString, StringComparison.Ordinal) != 0)
                {
                    continue;
                }

                var retString = folderName.Replace(replacedString, Environment.GetFolderPath(specialFolder));
                return retString;
            }

            return folderName;

        }
    }
}
