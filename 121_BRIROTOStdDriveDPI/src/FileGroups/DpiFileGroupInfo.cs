/*
 * A plain settable holder pairing a file group's name and descriptor with an element count, hidden
 * from editor browsing.
 */
using System;
using System.ComponentModel;

namespace BRIROTO.StdDrive.DPI.FileGroups
{
    /// <summary>
    /// For Internal Use Only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DpiFileGroupInfo
    {
        public String Name { get; set; }

        public DpiFileGroupDescriptor Descriptor { get; set; }

        public byte NumberElements { get; set; }
    }
}
