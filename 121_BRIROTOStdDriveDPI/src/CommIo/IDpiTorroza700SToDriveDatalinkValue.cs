using System.Collections.Generic;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Reads return DatalinkValueInfo entries and writes take raw ushort words, first datalink
    /// first. Use the lastRead overload when bits or enums must be set one at a time over current
    /// data. The other overload writes toWrite as given.
    /// </summary>
    public interface IDpiTorroza700SToDriveDatalinkValue : IDpiTorroza700SDatalinkValue, IReadableValue<IList<DatalinkValueInfo>>, IWritableValue<IList<ushort>>
    {
        /// <summary>
        /// Synchronous read from the Drive/Port's associated datalink. This returns a list of
        /// all TorrozaValues as read the first one first. This is the official Logix order.
        /// </summary>
        ResponseMessage<KindredData<IList<ushort>>> SynchronousRead(LongTaskData taskData, MessagePriority priority);

        /// <summary>
        /// Synchronous write to the Drive/Port's associated datalink. This method is used where
        /// previous data is not required to write new data as a list.
        /// </summary>
        ResponseMessage<KindredData<IList<ushort>>> SynchronousWrite(LongTaskData taskData, IList<ushort> toWrite, MessagePriority priority);

        /// <summary>
        /// Synchronous write to the Drive/Port's associated datalink. This method is used when
        /// previous data is required for atomic write functionality, such that the method SET_BIT
        /// or SET_ENUM write calls are made one at a time. 
        /// </summary>
        ResponseMessage<KindredData<IList<ushort>>> SynchronousWrite(LongTaskData taskData, IList<ushort> toWrite, IList<ushort> lastRead, MessagePriority priority);
    }
}
