using System;
using System.Linq;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    /// <summary>
    /// A basic readable integer.
    /// </summary>
    internal class ScalingFactorValue : IScalingFactorValue
    {
        /// <summary>
        /// The basic owner interface.
        /// </summary>
        private IDpiProcessDisplayInstance m_owner;
        /// <summary>
        /// The parameterized constructor that requires an owner
        /// </summary>
        /// <param name="owner">A reference to an IBasicValueOwner</param>
        public ScalingFactorValue(DpiProcessDisplayInstance owner)
        {
            // The value holds no data of its own until FullAllInfo's read handler sets LastRead.
            m_owner = owner;
        }
        /// <summary>
        /// The owner of the object.
        /// </summary>
        public IDpiProcessDisplayInstance Owner { get { return m_owner; } }
        /// <summary>
        /// The last read value from the owner for this value.
        /// </summary>
        public KindredData<Int16> LastRead { get; internal set; }
        /// <summary>
        /// The last read value from the owner for this value.
        /// </summary>
        KindredData IChangingValue.LastRead { get { return LastRead; } }
        /// <summary>
        /// The source of events as it relates to this object.
        /// </summary>
        public IEventSource EventSource { get { return m_owner.Owner; } }
        /// <summary>
        /// A basic readable integer has a data usage of Monitor.  It will never
        /// need to be saved, but must always be readable.
        /// </summary>
        public DataUsage DataUsage { get { return DataUsage.Read; } }
        /// <summary>
        /// The Read Source for this value is the owner's FullAllInfo value.
        /// </summary>
        public IReadableValue ReadSource { get { return m_owner.FullAllInfo; } }
    }
}
