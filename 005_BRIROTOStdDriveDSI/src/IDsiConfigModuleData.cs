/*
 * Declares upload options and an interface that uploads or downloads configuration data as a long
 * task.
 */
using System;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	/// <summary>
	/// Options combine as bits; for example ConfigData | NonConfigData | Refresh is 7.
	/// </summary>
	[Flags]
	public enum DsiUploadDataOptions : uint
	{
		None = 0,
		ConfigData = 1,
		NonConfigData = 2,
		// Names 099 reads: another name of ConfigData, then the next free bits.
		kUploadConfigData = ConfigData,
		Refresh = 4,
		UploadRenameAsMelvizaFormat = 8,
		UpgradingNotRequired = 0x10
	}

	#region IDsiConfigModuleData

	public interface IDsiConfigModuleData : IConfigModuleData, IEventSource
  {
    uint ConfigLoadRatio { get; }

    uint NonConfigLoadRatio { get; }

    ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options);

    ResponseMessage DownloadConfigData(LongTaskData taskData);
  }

	#endregion
}
