/*
 * Presents the parameter instance number of a process display instance as a ushort changing value.
 * The last value read is kept here, events come from the owning instance's Owner, and reads go
 * through the owner's FullAllInfo.
 */
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    class ParameterInstanceNumber : IParameterInstanceNumber
    {
        IDpiProcessDisplayInstance m_owner;

        public ParameterInstanceNumber( DpiProcessDisplayInstance owner )
        {
            m_owner = owner;
        }
        /// <summary> The IDpiProcessDisplayInstance that owns this DataSource</summary>
        public IDpiProcessDisplayInstance Owner { get { return m_owner; } }

        /// <summary>See IChangingValue.LastRead for detailed description</summary>
        public KindredData<ushort> LastRead { get; internal set; }
        /// <summary>
        /// The non-generic IChangingValue view returns the same typed LastRead.
        /// </summary>
        KindredData IChangingValue.LastRead { get { return LastRead; } }

        public IEventSource EventSource { get { return m_owner.Owner; } }

        /// <summary>
        /// ProductType, where CustomTextString reports AllDrives.
        /// </summary>
        public DataUsage DataUsage { get { return DataUsage.ProductType; } }

        public IReadableValue ReadSource { get { return m_owner.FullAllInfo; } }
    }
}
