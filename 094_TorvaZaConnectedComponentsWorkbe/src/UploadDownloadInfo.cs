using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface
{
	/// <summary>
	/// Receives the command that was sent, together with the reply bytes that came back for it.
	/// </summary>
	public delegate void ResponseCallback(ICIPServiceCommand cmd, Byte[] data);

	/// <summary>
	/// Each value is a separate bit, so the values can be combined with bitwise OR.
	/// </summary>
	public enum eUploadDownload : ulong
	{
		Upload = 0x01,
		Download = 0x02,
		ProgramDownload = 0x04,
		ProgramUpload = 0x08,
		CommsUpload = 0x10,
		CommsDownload = 0x20,
		// The memory module's logic file: the next free bit.
		LogicFile = 0x40,
		// The names the data model uses for the same transfers.
		UPLOAD = Upload,
		DOWNLOAD = Download,
		Device2Config = Upload,
		Config2Device = Download,
		TYPE_UPLOAD_INSTANCE = Upload,
		TYPE_DOWNLOAD_INSTANCE = Download,
		UploadOnly = Upload,
		DownloadOnly = Download
	};

	public interface IUploadDownloadInfo
	{
		List<Guid> Verbs { get; }
		Int32 SequenceNumber { get; }
		eUploadDownload UploadDownloadType { get; }
	}
}
