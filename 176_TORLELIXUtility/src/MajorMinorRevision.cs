using System;

namespace TORLELIX.Utility
{
    /// <summary>
    /// Firmware revision made of a major and a minor number (same contract as the workbench's
    /// InfoModelBase.MajorMinorRevision, which this layer cannot reference).
    /// </summary>
    public sealed class MajorMinorRevision
    {
        public MajorMinorRevision(ushort majorRev, ushort minorRev)
        {
            MajorRev = majorRev;
            MinorRev = minorRev;
        }

        public ushort MajorRev { get; private set; }

        public ushort MinorRev { get; private set; }

        public override bool Equals(object obj)
        {
            MajorMinorRevision other = obj as MajorMinorRevision;
            return other != null && other.MajorRev == MajorRev && other.MinorRev == MinorRev;
        }

        public override int GetHashCode()
        {
            return MinorRev ^ (MajorRev << 7);
        }

        public override string ToString()
        {
            return string.Format("{0:d}.{1:d}", MajorRev, MinorRev);
        }
    }
}
