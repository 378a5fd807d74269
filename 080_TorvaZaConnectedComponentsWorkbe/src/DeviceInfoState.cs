namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  /// <summary>
  /// Progress of reading device information. The members are ordered, with upload and read each
  /// running from started to ended before DataReady.
  /// </summary>
  public enum DeviceInfoState
  {
    Uninitalized,
    Initialized,
    UploadStarted,
    UploadEnded,
    ReadStarted,
    ReadEnded,
    DataReady,
    // The data model's own states take the next free values; its other names stand for the ones above.
    Offline,
    ManualDormant,
    Restoring,
    Restored,
    Initialize = Initialized,
    Uploading = UploadStarted,
    Uploaded = UploadEnded,
    Synchronized = DataReady
  }
}
