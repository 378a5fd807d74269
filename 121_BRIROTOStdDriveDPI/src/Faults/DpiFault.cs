using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ElnoVan;
using BRIROTO.StdDrive.DPI.CipAccess;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Faults
{
    /// <summary>
    /// Defines a fault entry in a drive.  This class represents
    /// a fault of any type.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    class DpiFault : IDpiFault
    {
        internal DpiFaults m_owner;
        internal DpiFaultReadFull m_fullAllInfo;

        /// <summary>
        /// Create a new fault entry.
        /// </summary>
        public DpiFault(DpiFaults owner, ushort instance)
        {
            m_owner = owner;
            Instance = instance;

            // Created once per fault entry, so FullAllInfo always returns the same object.
            m_fullAllInfo = new DpiFaultReadFull(this);
        }

        public ushort Instance { get; private set; }

        public IDpiFaults Owner
        {
            [DebuggerStepThrough] get { return m_owner; }
        }

        public IDpiFaultReadFull FullAllInfo
        {
            [DebuggerStepThrough]
            get { return m_fullAllInfo; }
        }
    }
}
