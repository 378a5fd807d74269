/*
 * Presents one string value of a process display instance as a changing value: the last value read
 * is kept here, events come from the owning instance's Owner, and reads go through the owner's
 * FullAllInfo rather than through a request of its own.
 */
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using log4net;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    class CustomTextString : ICustomTextString
    {
        IDpiProcessDisplayInstance m_owner;

        public CustomTextString( DpiProcessDisplayInstance owner )
        {
            m_owner = owner;
        }
        /// <summary> The IDpiProcessDisplayInstance that owns this DataSource</summary>
        public IDpiProcessDisplayInstance Owner { get { return m_owner; } }

        /// <summary>See IChangingValue.LastRead for detailed description</summary>
        public KindredData<string> LastRead { get; internal set; }
        /// <summary>
        /// The non-generic IChangingValue view returns the same typed LastRead.
        /// </summary>
        KindredData IChangingValue.LastRead { get { return LastRead; } }

        public IEventSource EventSource { get { return m_owner.Owner; } }

        public DataUsage DataUsage { get { return DataUsage.AllDrives; } }

        public IReadableValue ReadSource { get { return m_owner.FullAllInfo; } }
    }
}
