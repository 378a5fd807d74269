/*
 * Declares a blocking download of long task data to a DPI node, with options and a message
 * priority.
 */
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    public interface IDpiDownloadNode
    {
        IDpiNode Owner { get; }

        ResponseMessage SynchronousWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority);
        /// <summary>
        /// Same download, also given a sequence of byte port numbers.
        /// </summary>
        ResponseMessage SynchronousWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority, IEnumerable<byte> ports);
    }
}
