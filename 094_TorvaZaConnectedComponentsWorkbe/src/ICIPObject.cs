using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface
{
	/// <summary>
	/// Abstraction of a CIP Object.
	/// </summary>
	public interface ICIPObject
	{
		/// <summary>
		/// Defines the CIP class of this CIP object
		/// </summary>
		UInt16 CIPClass();
		/// <summary>
		/// Defines the CIP instance of this CIP object
		/// </summary>
		UInt16 CIPInstance();
		/// <summary>
		/// Defines whether this CIP object is a file or not
		/// </summary>
		Boolean IsCIPFile();
		/// <summary>
		/// Defines the CIP file size of this CIP object.
		/// This return value has no meaning if IsCIPFile returns false.
		/// </summary>
		UInt32 CIPFileSize();
		/// <summary>
		/// Defines the version number of this CIP object
		/// </summary>
		UInt16 CIPVersion();

		/// <summary>
		/// Converts an action into the service commands associated with this CIP object.
		/// </summary>
		List<ICIPServiceCommand> ActionToServiceConversion( Guid action );

		/// <summary>
		/// Informs the CIP object to set itself from a data packet.
		/// </summary>
		void FromPacket(ICIPServiceCommand cmd, Byte[] data);

		/// <summary>
		/// Informs the CIP object to convert itself to a data packet.
		/// </summary>
		Byte[] ToPacket(ICIPServiceCommand cmd);

		/// <summary>
		/// Must return an independent object, since callers may change the copy apart from the
		/// original.
		/// </summary>
		ICIPObject DeepCopy();

		/// <summary>
		/// Informs the CIP object I need some upload/download information.
		/// </summary>
		IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType);

		/// <summary>
		/// Runs after a download to the device has completed. Implementations presumably raise
		/// ObjectDownloaded from here.
		/// </summary>
		void OnDownloaded();

		/// <summary>
		/// ObjectDownloaded event defines the user callbacks, when the file is transferred from external device to connected device.
		/// </summary>
		event EventHandler<EventArgs> ObjectDownloaded;
	}
}
