using System.Linq;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Diagnostics
    {
    /// <summary>
    /// Holds one of a diagnostic's limit or default values; it reads through the owning instance's
    /// full read and prints with the owner's formatting.
    /// </summary>
    internal class DpiDiagnosticMinMaxDflt : IDpiBasicParameterOnOffInfo<DpiParameterData>
        {
        #region Public Constructors

        public DpiDiagnosticMinMaxDflt(
            DpiDiagnosticInstance owner,
            bool isInternal
            )
            {
            // The owner supplies the event source, the read source and the printing, so it must
            // not be null.
            m_owner = owner;
            m_IsInternal = isInternal;
            }

        #endregion Public Constructors

        #region Properties

        /// <summary>
        /// Same object as LastRead; any locking is left to the caller.
        /// </summary>
        internal KindredData<DpiParameterData> Current_Unlocked => LastRead;

        #endregion Properties

        #region IDpiBasicParameterItemOnOff Members

        /// <summary>
        /// Gets the parameter item to which this instance applies.
        /// </summary>
        public IDpiBasicParameterItem Owner => m_owner;

        /// <summary>
        /// Gets the instance to which this object applies.
        /// </summary>
        public ushort DiagnosticInstance
            {
            get;
            internal set;
            }

        /// <summary>
        /// Gets the information obtained in the last read of this information.
        /// </summary>
        public KindredData<DpiParameterData> LastRead
            {
            // Set only from inside the assembly, so outside readers see only values that the full
            // read stored.
            get;
            internal set;
            }

        /// <summary>
        /// Gets the information obtained in the last read of this information.
        /// </summary>
        KindredData IChangingValue.LastRead => LastRead;

        /// <summary>
        /// Gets the object which raises the notifications that this instance has changed values.
        /// </summary>
        public IEventSource EventSource => m_owner.InternalOwner;

        /// <summary>
        /// Get a string that is suitable for display to a user.
        /// </summary>
        /// <param name="value">The value to print</param>
        /// <returns>An unambiguous rendering of the value.</returns>
        public string GetPrintedValue(double value) => m_owner.GetInternalPrintedValue(value);

        /// <summary>
        /// Gets how the data can be used by applications.
        /// </summary>
        public DataUsage DataUsage
            {
            // Left at its default until internal code assigns it, since no constructor sets it.
            get;
            internal set;
            }

        /// <summary>
        /// Gets the object which will have routines to obtain information from the device.
        /// </summary>
        public IReadableValue ReadSource => m_owner.OnlineReadFull;

        /// <summary>
        /// Get a string that is suitable for display to a user.
        /// </summary>
        /// <param name="value">The value to print</param>
        /// <returns>An unambiguous rendering of the value.</returns>
        public string GetPrintedValue(decimal value) => m_owner.GetInternalPrintedValue(
            value);

        #endregion

        #region Member Data

        /// <summary>
        /// Kept as the concrete instance type so its internal members can be reached; Owner exposes
        /// it only through the interface.
        /// </summary>
        private DpiDiagnosticInstance m_owner;
        private bool m_IsInternal;

        #endregion Member Data
        }
    }
