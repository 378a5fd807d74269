using System;
using System.Collections.Generic;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.Comm;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DSI.Properties;
using BRIROTO.Cip.Basic;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// This is the DSI implementation of IDownloadPort.
  /// </summary>
  internal class DsiDownloadPort : IDsiDownloadPort
  {
    #region Local types

    /// <summary>Temporary structure used to passsing data.</summary>
    private class DownloadData
    {
      /// <summary>Data received from the drive for current operation.</summary>
      public LongTaskData TaskData { get; set; }
      /// <summary>LastWritten to set prior to write begining.</summary>
      public KindredData LastWritten { get; set; }
      /// <summary>Callback after the data is loaded.</summary>
      public Response Callback { get; set; }
    }

    #endregion

    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner"></param>
    public DsiDownloadPort(DsiDeviceInfo owner)
    {
      // The owner supplies the device modules, the checksum value and the connection used by every
      // transfer.
      m_owner = owner;

      LastWritten = new KindredData(DateTime.MinValue);
    }

    #endregion

    #region Public interface

    /// <summary>
    /// See <see cref="IDsiDownloadPort.Owner"/>
    /// </summary>
    public IDsiDeviceInfo Owner { get { return m_owner; } }

    #endregion

    #region IDownloadPort implementation

    /// <summary>
    /// See <see cref="IDownloadPort.BeginWrite"/>
    /// </summary>
    /// <param name="taskData"></param>
    /// <param name="callback"></param>
    public void BeginWrite(LongTaskData taskData, Response callback)
    {
      CanWorkResult canWorkResult = TestWrite(taskData, callback);

      if (canWorkResult.IsSuccess)
      {
        // A fresh timestamp is stored before the transfer starts, so LastWritten marks the attempt
        // even if the download later fails or is canceled.
        var lastWritten = new KindredData(DateTime.UtcNow, string.Empty);
        LastWritten = lastWritten;
        var downloadData = new DownloadData
          {
            TaskData = taskData,
            LastWritten = lastWritten,
            Callback = callback,
          };
        // The download runs on another thread, and the result is delivered only through the
        // callback; nothing is returned to the caller here.
        ThreadInvoker.BeginInvoke(PerformDownload, downloadData);
      }
    }

    /// <summary>
    /// See <see cref="IDownloadPort.SynchronousWrite"/>
    /// </summary>
    /// <param name="taskData"></param>
    public ResponseMessage SynchronousWrite(LongTaskData taskData)
    {
      CanWorkResult canWorkResult = TestWrite(taskData, null);

      if (canWorkResult.IsSuccess)
      {
        var lastWritten = new KindredData(DateTime.UtcNow, string.Empty);
        LastWritten = lastWritten;
        var downloadData = new DownloadData
          {
            TaskData = taskData,
            LastWritten = lastWritten,
            Callback = null,
          };
        // This runs on the calling thread and blocks until every module has been written and the
        // checksum has been read back.
        return PerformDownload(downloadData);
      }
      else
        return new ResponseMessage(taskData.UserToken, canWorkResult, DateTime.UtcNow);
    }

    /// <summary>
    /// See <see cref="IDownloadPort.LastWritten"/>
    /// </summary>
    public KindredData LastWritten
    {
      get { return m_lastWritten; }

      set
      {
        lock (this)
          m_lastWritten = value;
      }
    }

    /// <summary>
    /// See <see cref="IDownloadPort.BeginWriteLastWritten"/>
    /// </summary>
    /// <param name="priority"></param>
    /// <param name="userToken"></param>
    /// <param name="callback"></param>
    public void BeginWriteLastWritten(MessagePriority priority,
      object userToken,
      Response callback)
    {
      lock (this)
      { 
        BeginWrite(new LongTaskData(userToken), callback);
      }
    }

    /// <summary>
    /// See <see cref="IDownloadPort.Connection"/>
    /// </summary>
    public IConnection Connection { get { return EventSource.Connection; } }

    /// <summary>
    /// See <see cref="IDownloadPort.EventSource"/>
    /// </summary>
    public IEventSource EventSource { get { return m_owner; } }
    #endregion

    #region Local methods

    /// <summary>
    /// Read (Response callback) all needed data from teh drive and hand back.
    /// </summary>
    /// <param name="downloadData"></param>
    /// <returns><see cref="ResponseMessage"/></returns>
    private ResponseMessage PerformDownload(DownloadData downloadData)
    {
      // The result starts as success, so a device with no config modules reports success without
      // writing anything.
      ResultInfo finalResults = ResultInfo.GetSuccessResult();
      var loadDurations = new System.Collections.Generic.List<uint>();
      List<IDsiConfigModuleData> daughterBoardModules;
      m_owner.Owner.Data_GetAllOfInterface<IDsiConfigModuleData>(out daughterBoardModules);

      //Build weighted array of load times.
      foreach (var component in daughterBoardModules)
        loadDurations.Add(component.ConfigLoadRatio);

      //Starting download.
      downloadData.TaskData.ProgressTask.UpdateCompletion(
        String.Format(Resources.DownloadPortX,
          Owner.Port,
          Owner.DeviceDescription));
      // Each module's share of the progress bar follows its ConfigLoadRatio. For example, ratios 1
      // and 3 give the modules 25% and 75% of the progress.
      var subTasks = downloadData.TaskData.ProgressTask.CreateSubTasks(loadDurations);

      int i = 0;
      // Modules are written in order, and the first failure or cancel stops the loop. Modules
      // after that point keep their old data.
      foreach (var component in daughterBoardModules)
      {
        //Check for cancel
        if (downloadData.TaskData.ProgressTask.Cancel)
        {
          finalResults = ResultInfo.GetCanceledResult();
          break;
        }

        //Downloading Time.
        finalResults = component.DownloadConfigData(new LongTaskData(subTasks[i], downloadData.TaskData)).ResultInfo;
        i++;
        if (!finalResults.IsSuccess)
          break;
      }

      // The response carries the timestamp taken before the write, not the time the write
      // finished.
      var response = new ResponseMessage<KindredData>(downloadData.TaskData.UserToken,
        finalResults,
        downloadData.LastWritten,
        downloadData.LastWritten.UtcTimeStamp);

      //Call back and update the save settings time.
      if (downloadData.Callback != null)
        downloadData.Callback(response);

      //Read the nvs crc after the write so that it matches the drive.
      if (m_owner.NVSCRC.IsSupported)
      {
        // The checksum is read after the callback has already run, so the callback never sees a
        // failure or cancel from this read.
        var tasktest = downloadData.TaskData;
        finalResults = tasktest.TryTask<KindredData<uint>>(() =>
        {
          return m_owner.NVSCRC.SynchronousRead(MessagePriority.Low);
        }).ResultInfo;
      }

      // A cancel takes priority over any other error when the method returns.
      if (downloadData.TaskData.ProgressTask.Cancel)
      {
        response.ResultInfo = ResultInfo.GetCanceledResult();
        return response;
      }
      else if (!finalResults.IsSuccess)
      {
        response.ResultInfo = finalResults;
        return response;
      }

      return response;
    }

    /// <summary>
    /// Check if the port can perform a write.
    /// </summary>
    /// <param name="taskData"></param>
    /// <param name="callback"></param>
    /// <returns><see cref="ResultInfo"/></returns>
    private CanWorkResult TestWrite(LongTaskData taskData, Response callback)
    {
      // A refused write is reported through the callback on another thread, and the caller also
      // gets the failure back as the return value.
      CanWorkResult result = CanWrite();
      if (!result.IsSuccess)
      {
        if (callback != null)
          ThreadInvoker.BeginInvoke(callback,
              new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow));
      }

      return result;
    }

    /// <summary>
    /// Check if the port can perform a write.
    /// </summary>
    /// <returns>true if write is allowed</returns>
    private CanWorkResult CanWrite()
    {
      // A device whose configuration is offline only is refused with the offline download error.
      var result = m_owner.CanWrite();
      //Downloads cannot progress to offline status, so it is overriden here.
      if (result.CanWork == CanWork.OfflineOnly)
        return new CanWorkResult(CommonStrings.OfflineDownloadError());
      else
        return result;
    }

    #endregion

    #region Data members

    private KindredData m_lastWritten = new KindredData(DateTime.MinValue);
    private DsiDeviceInfo m_owner;

    #endregion
  }
}
