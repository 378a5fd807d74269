using System;
using System.IO;
using SELDALOR.ShellInterop;
using Xunit;

namespace ShellParts.Tests
{
    /// <summary>
    /// The rules under the CCW preferences that run without the Visual Studio shell: the folder
    /// names the page stores, and the folder checks it makes before storing them.
    /// </summary>
    public class PreferencesTests
    {
        [Fact]
        public void MyDocumentsHeaderIsExpandedOtherPathsAreKept()
        {
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Assert.Equal(personal + @"\CCW\Recipe", CCWPreferencesDialogUtility.ReplaceSpecialFolder(@"%MyDocuments%\CCW\Recipe"));
            // Replacement is case-sensitive, so a lower-case header passes through unchanged.
            Assert.Equal(@"%mydocuments%\CCW", CCWPreferencesDialogUtility.ReplaceSpecialFolder(@"%mydocuments%\CCW"));
            // A path continuing with "My Projects" is returned unchanged.
            Assert.Equal(@"%MyDocuments%\My Projects", CCWPreferencesDialogUtility.ReplaceSpecialFolder(@"%MyDocuments%\My Projects"));
            Assert.Equal(@"C:\Work\CCW", CCWPreferencesDialogUtility.ReplaceSpecialFolder(@"C:\Work\CCW"));
        }

        [Fact]
        public void WritePermissionNeedsAnExistingFolder()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A folder that doesn't exist reports no write permission rather than throwing.
            Assert.False(Permission.HasWritePermissions(missing));
        }

        [Fact]
        public void SolutionLockKeepsOthersOutUntilReleasedOrMoved()
        {
            // Two fresh, empty folders, so each lock file can be found or missed by listing its
            // folder.
            string first = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string second = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Assert.True(Permission.RequestSlnAccess(Path.Combine(first, "Line1.ccwsln")));
                // Access leaves a single lock file beside the solution. It is held open
                // exclusively, so opening it for read-write fails.
                string lockFile = Directory.GetFiles(first)[0];
                Assert.Throws<IOException>(() => File.Open(lockFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose());

                // Asking for a second solution moves the lock, and the first folder's file is
                // removed.
                Assert.True(Permission.RequestSlnAccess(Path.Combine(second, "Line2.ccwsln")));
                Assert.Empty(Directory.GetFiles(first));
                Permission.ReleaseSlnAccess();
                Assert.False(Permission.HaveSlnAccess);
                Assert.Empty(Directory.GetFiles(second));
            }
            finally
            {
                // Release again here so that a failing assertion cannot leave the lock file open
                // and block deleting the folders. The success path shows a second release does not
                // throw.
                Permission.ReleaseSlnAccess();
                Directory.Delete(first, true);
                Directory.Delete(second, true);
            }
        }
    }
}
