using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Main;
using BRIROTO.StdDrive.DPI.Logic;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using b = BRIROTO.BasicObjects;
using System.Diagnostics;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// SI datalink-related I/O support objects
    /// </summary>
    internal class DpiSiDatalinks : IDpiSiDatalinks
    {
        /// <summary>
        /// Concrete owner type is held, while Owner exposes it only through its interface.
        /// </summary>
        private DpiCommIoSiClass m_owner;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="owner"></param>
        public DpiSiDatalinks(DpiCommIoSiClass owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Instance of DPI SI I/O object
        /// </summary>
        public IDpiCommIoSiClass Owner { [DebuggerStepThrough]get { return m_owner; } }

        /// <summary>
        /// Parameter used to message the speed reference existing in the attached controller
        /// </summary>
        public IDpiParameterInstance SpeedReference { get; private set; }
        /// <summary>
        /// Mapping of Peer port numbers to associated references for EXTERNAL SETINs
        /// </summary>
        public ReadOnlySortedList<byte, int> PortToReference { get; private set; }

        /// <summary>
        /// All parameters that may be sent to the drive
        /// </summary>
        public ReadOnlyCollection<IDpiParameterInstanceExtParRef> ToDriveDatalinks { get; private set; }
        /// <summary>
        /// All parameters that may be sent to the network controller
        /// </summary>
        public ReadOnlyCollection<IDpiParameterInstanceExtParRef> ToNetworkDatalinks { get; private set; }
        /// <summary>
        /// Value for total/to drive I/O size
        /// </summary>
        public IDpiSiControllerIoSizeValue ToDriveSize { get; private set; }
        /// <summary>
        /// Value for to network I/O size
        /// </summary>
        public IDpiSiControllerIoSizeValue ToNetworkSize { get; private set; }

    }
}
