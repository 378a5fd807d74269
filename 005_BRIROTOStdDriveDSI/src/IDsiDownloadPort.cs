/*
 * Declares download writes that run as long tasks, either started with a completion callback or
 * run synchronously to a ResponseMessage.
 */
using BRIROTO.BasicObjects;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
	public interface IDsiDownloadPort
	{
		IDsiDeviceInfo Owner { get; }
		void BeginWrite(LongTaskData taskData, Response callback);
		ResponseMessage SynchronousWrite(LongTaskData taskData);
	}

	public interface IDsiDownloadNode
	{
		IDsiNode Owner { get; }
		void BeginWrite(LongTaskData taskData, Response callback);
		ResponseMessage SynchronousWrite(LongTaskData taskData);
		/// <summary>
		/// These node overloads limit the write to the given port numbers.
		/// </summary>
		void BeginWrite(LongTaskData taskData, Response callback, IEnumerable<byte> ports);
		ResponseMessage SynchronousWrite(LongTaskData taskData, IEnumerable<byte> ports);
	}
}
