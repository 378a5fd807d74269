/*
 * Treats file system entries as equal when they are the same object, or both non-null with
 * identical FullName and runtime type, so a FileInfo and a DirectoryInfo on one path differ.
 */
using System.Collections.Generic;
using System.IO;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public class FileSystemInfoComparer : IEqualityComparer<FileSystemInfo>
    {
        #region IEqualityComparer members

        public bool Equals(FileSystemInfo x, FileSystemInfo y)
        {
            return object.ReferenceEquals(x, y) || ((x != null) && (y != null)
                && (x.FullName == y.FullName) && (x.GetType() == y.GetType()));
        }

        public int GetHashCode(FileSystemInfo obj)
        {
            if (obj == null) return 0;
            // Hashes FullName only, consistent with Equals.
            return obj.FullName.GetHashCode();
        }

        #endregion
    }
}
