using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.BasicObjects.Drive;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Log;
using BRIROTO.StdDrive.DPI.Functions;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.Comm;
using BRIROTO.Comm.Errors;
using BRIROTO.Comm.Message;
using BRIROTO.Cip.Basic;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
  internal partial class DpiDeviceInfoClass
  {
    #region DpiUploadPort

    /// <summary>
    /// Upload port.
    /// </summary>
    internal partial class DpiUploadPort : IDpiUploadPort
    {
      #region Constructors

      /// <summary>
      /// Constructs from an owner.
      /// </summary>
      /// <param name="owner">Creating value.</param>
      public DpiUploadPort(DpiDeviceInfoClass owner)
      {
        m_owner = owner;
        // DateTime.MinValue marks that no successful read has happened yet.
        LastRead = new KindredData(DateTime.MinValue, string.Empty);
      }

      #endregion

      #region IDpiUploadPort Members

      public IDpiDeviceInfoClass Owner { [DebuggerStepThrough] get { return m_owner; } }

      public void BeginRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority, Response callback)
      {
        ResultInfo result = TestRead(taskData.UserToken, callback);
        if (result.IsSuccess)
        {
          UploadData uploadData = new UploadData
          {
            Callback = callback,
            TaskData = taskData,
            Options = options,
            Priority = priority,
          };

          // The upload runs on another thread and reports through the callback. If TestRead fails,
          // nothing is queued here.
          ThreadInvoker.BeginInvoke(new Func<UploadData, ResponseMessage>(PerformUpload), uploadData);
        }
      }

      public ResponseMessage SynchronousRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority)
      {
        CanWorkResult result = TestRead(taskData.UserToken, null);
        if (result.IsSuccess)
        {
          UploadData uploadData = new UploadData
          {
            Callback = null,
            TaskData = taskData,
            Options = options,
            Priority = priority,
          };

          return PerformUpload(uploadData);
        }
        else
        {
          // A rejected synchronous read returns a response with a null user token and the refusal
          // as its result.
          return new ResponseMessage(null, result, DateTime.UtcNow);
        }
      }

      public void BeginRead(MessagePriority priority, Object userToken, Response callback)
      {
        BeginRead(new LongTaskData(userToken), DpiUploadOptions.None, priority, callback);
      }

      public ResponseMessage SynchronousRead(MessagePriority priority)
      {
        return SynchronousRead(LongTaskData.GetDefault(), DpiUploadOptions.None, priority);
      }

      public KindredData LastRead { get; private set; }

      public IEventSource EventSource { get { return m_owner; } }

      public CanWorkResult CanRead()
      {
        CanWorkResult result = m_owner.CanRead();
        // An offline-communication state is turned into an error, because reading back needs a
        // live connection to the device.
        if (result.CanWork == CanWork.OfflineCommunication)
        {
          return new CanWorkResult(CommonStrings.OfflineUploadError());
        }
        else
        {
          return result;
        }
      }

      #endregion

      #region Private Members

      /// <summary>
      /// A refused read raises a data-read event with no data and posts the refusal to the
      /// callback, so listeners and the caller both learn of it.
      /// </summary>
      private CanWorkResult TestRead(object userToken, Response callback)
      {
        CanWorkResult result = CanRead();
        if (!result.IsSuccess)
        {
          m_owner.FireDataRead(new DataChangingInfo(new DataChangingDatum(null, this, result)));

          if (callback != null)
          {
            ThreadInvoker.BeginInvoke(callback, new ResponseMessage(userToken, result, DateTime.UtcNow));
          }
        }

        return result;
      }

      private DpiDeviceInfoClass m_owner;

      /// <summary>
      /// Upload data.
      /// </summary>
      private class UploadData
      {
        public LongTaskData TaskData;

        public Response Callback;

        public DpiUploadOptions Options;

        public MessagePriority Priority;
      }

      /// <summary>
      /// Handles uploading the CRC and ADC. Sets the output parameters and returns the result of the upload.
      /// </summary>
      /// <param name="uploadData">Upload data.</param>
      /// <param name="crc">Module CRC upon success.</param>
      /// <param name="adc">ADC upon success (if not supported, this is null). </param>
      /// <returns>Upload result.</returns>
      private ResultInfo UploadCrcAdc(UploadData uploadData, out uint? crc, out Guid? adc)
      {
        ResponseMessage responseMessage;

        // Both outputs start as null so that callers see null for anything unsupported or not
        // read.
        crc = null;
        adc = null;

        // Read CRC (if supported)
        if (m_owner.NvsCrc.IsSupported)
        {
          responseMessage = uploadData.TaskData.TryTask(
            () => m_owner.NvsCrc.SynchronousRead(uploadData.Priority));

          if (!responseMessage.ResultInfo.IsSuccess)
          {
            return responseMessage.ResultInfo;
          }
          else if (responseMessage is ResponseMessage<KindredData<uint>>)
          {
            // The CRC is kept only when the response carries a typed uint value; otherwise it
            // stays null.
            crc = ((ResponseMessage<KindredData<uint>>)responseMessage).ResponseData.Value_Data;
          }
        }

        // Check for cancel
        if (uploadData.TaskData.ProgressTask.Cancel)
        {
          return ResultInfo.GetCanceledResult();
        }
        else
        {
          return ResultInfo.GetSuccessResult();
        }
      }

      /// <summary>
      /// Handles uploading the configuration.
      /// </summary>
      /// <param name="config">Configuration suite to upload from.</param>
      /// <param name="uploadData">Upload data.</param>
      /// <param name="taskData">Task data. This MUST be a sub-task of uploadData's task data.</param>
      /// <returns>Applied configuration upon success.</returns>
      private ResponseMessage<DpiConfigParsedData> UploadConfig(IDpiConfigInstance config,
        UploadData uploadData, LongTaskData taskData)
      {
        ProgressTask task = taskData.ProgressTask;

        // The load gets all of the progress weight (1). The second sub-task has weight 0, so the
        // later steps add no visible progress.
        ReadOnlyCollection<ProgressTask> subTasks = task.CreateSubTasks(new uint[] { 1, 0 });

        //
        // Upload the configuration blocks
        //
        ResponseMessage<KindredData<DpiConfigBlockData>> configLoadMessage =
          taskData.TryTask(config.ConfigLoad.SynchronousRead, subTasks[0], uploadData.Priority);
        
        if (!configLoadMessage.ResultInfo.IsSuccess)
        {
          return new ResponseMessage<DpiConfigParsedData>(configLoadMessage.ResultInfo);
        }

        // The name read runs under the outer task data rather than the configuration sub-task.
        // Only its result is checked; the value read is not used here.
        ResultInfo result = uploadData.TaskData.TryTask<KindredData<string>>(
          config.Name.SynchronousRead, uploadData.Priority).ResultInfo;

        if (!result.IsSuccess)
        {
          return new ResponseMessage<DpiConfigParsedData>(result);
        }

        // Parse and commit
        ResponseMessage<DpiConfigParsedData> parseMessage =
          config.Owner.ConfigHelper.TryParseDataBlocks(configLoadMessage.ResponseData);

        if (!parseMessage.ResultInfo.IsSuccess)
        {
          return parseMessage;
        }

        // Parsing happens in two stages and must succeed in order before the result is applied to
        // the module. Any failure returns before ApplyToModule, so a partial parse is never
        // applied.
        result = parseMessage.ResponseData.TryParseConfigDataBlocks();
        if (!result.IsSuccess)
        {
          return new ResponseMessage<DpiConfigParsedData>(result);
        }

        result = config.Owner.ConfigHelper.ApplyToModule(parseMessage.ResponseData);
        if (!result.IsSuccess)
        {
          return new ResponseMessage<DpiConfigParsedData>(result);
        }

        return parseMessage;
      }

      /// <summary>
      /// Handles uploading the extra configuration elements.
      /// </summary>
      /// <param name="uploadData">Upload data.</param>
      /// <param name="parsedData">Configuration that has just been uploaded. This is allowed to be null if the configuration wasn't uploaded.</param>
      /// <param name="taskData">Task data. This MUST be a sub-task of uploadData's task data.</param>
      /// <param name="extraLoad">List of extra configruation load modules.</param>
      /// <param name="extraCfgScales">List of load modules extra configuration scales parallel to extraLoad.</param>
      /// <returns>Upload result where true indicates successful uploading.</returns>
      private ResultInfo UploadExtra(UploadData uploadData, DpiConfigParsedData parsedData,
        LongTaskData taskData, List<IDpiExtraConfigLoadModuleData> extraLoad, List<uint> extraCfgScales)
      {
        // extraCfgScales must have at least as many entries as extraLoad, because each module
        // takes the sub-task at its index.
        IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(extraCfgScales);

        for (int i = 0; i < extraLoad.Count; ++i)
        {
          ResultInfo result = extraLoad[i].UploadExtraConfigData(
            parsedData, new LongTaskData(subTasks[i], taskData), uploadData.Priority);

          // Cancellation is checked after each module finishes and takes precedence over that
          // module's own failure result.
          if (taskData.ProgressTask.Cancel)
          {
            return ResultInfo.GetCanceledResult();
          }

          if (!result.IsSuccess)
          {
            return result;
          }
        }

        return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Handles uploading the pieces.
      /// </summary>
      /// <param name="uploadData">Upload data.</param>
      /// <param name="options">Options to upload.</param>
      /// <param name="taskData">Task data. This MUST be a sub-task of uploadData's task data.</param>
      /// <param name="piecemealParts">List of piece load modules.</param>
      /// <param name="piecemealScales">List of load modules pieces scales parallel to piecemealParts.</param>
      /// <returns>Upload result where true indicates successful uploading.</returns>
      private ResultInfo UploadPiecemeal(UploadData uploadData, DpiUploadDataOptions options,
        LongTaskData taskData, List<IDpiLoadModuleData> piecemealParts, List<uint> piecemealScales)
      {
        // piecemealScales must parallel piecemealParts one-to-one for the same reason.
        IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(piecemealScales);

        for (int i = 0; i < piecemealParts.Count; ++i)
        {
          // Cancellation is checked before each part starts, so no new part begins after a cancel.
          if (taskData.ProgressTask.Cancel)
          {
            return ResultInfo.GetCanceledResult();
          }

          LongTaskData taskDataCopy = new LongTaskData(subTasks[i], taskData);

          ResultInfo result;
          try
          {
            result = piecemealParts[i].UploadPiecemeal(taskDataCopy, options, uploadData.Priority);
            // The sub-task is marked complete only when the part returns without throwing, whether
            // or not it reports success.
            taskDataCopy.ProgressTask.UpdateCompletion(1.0, null);
          }
          catch (Exception ex)
          {
            // An exception from a part ends the loop and is returned as a result rather than
            // propagated.
            return new ExceptionResult(ex);
          }
          if (!result.IsSuccess)
          {
            return result;
          }
        }

        return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Performs the upload action.
      /// </summary>
      /// <param name="uploadData">Upload data.</param>
      /// <returns>Response message.</returns>
      private ResponseMessage PerformUpload(UploadData uploadData)
      {
        ResponseMessage responseData = new ResponseMessage(
          uploadData.TaskData.UserToken,  ResultInfo.GetSuccessResult(), DateTime.UtcNow);

        try
        {
          ResultInfo result;
          uint? crc = null, postUploadCrc = null;
          Guid? adc = null, postUploadAdc = null;

          //
          // Read CRC and ADC
          //
          uploadData.TaskData.ProgressTask.UpdateCompletion(
            string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UploadDeviceInfo, Owner.DeviceDescription));

          result = UploadCrcAdc(uploadData, out crc, out adc);

          // Cancellation is tested before the step's result so that a cancel is reported as
          // cancelled even if the step also failed. The same order is used after every later step.
          if (uploadData.TaskData.ProgressTask.Cancel)
          {
            responseData.ResultInfo = ResultInfo.GetCanceledResult();
            return responseData;
          }

          if (!result.IsSuccess)
          {
            responseData.ResultInfo = result;
            return responseData;
          }

          IDpiConfigClass configClass = m_owner.Owner.Data_GetValue<IDpiConfigClass>();

          //
          // Determine what algorithm we use to read. The default algorithm is a serial configuration read unless piecemeal
          // is forced by the device or requested by the options
          //
          DpiUploadDataOptions uploadSelection = DpiUploadDataOptions.None;
          bool performSerialConfigRead = false;
          bool performPiecemeal = false;

          // Serial block reading is used only when the config class is supported and neither the
          // device's upload options nor the caller force piecemeal. Otherwise configuration data
          // is read part by part instead.
          if (configClass.IsSupported &&
            !EnumHelper.IsBitSetUInt32(Owner.DeviceInfo.UploadXmlOptions, DpiXmlLoadOptions.ForcePiecemeal) &&
            !EnumHelper.IsBitSetUInt32(uploadData.Options, DpiUploadOptions.Piecemeal))
          {
            performSerialConfigRead = true;
          }
          else
          {
            performPiecemeal = true;
            uploadSelection |= DpiUploadDataOptions.ConfigData;
          }

          //
          // Determine if we need to read non-configuration data
          //
          if (EnumHelper.IsBitSetUInt32(uploadData.Options, DpiUploadOptions.IncludeNonConfig))
          {
            performPiecemeal = true;
            uploadSelection |= DpiUploadDataOptions.NonConfigData;
          }

          //
          // Read all of the load modules
          //
          List<IDpiLoadModuleData> piecemealParts;
          m_owner.Owner.Data_GetAllOfInterface(out piecemealParts);

          List<IDpiExtraConfigLoadModuleData> extraLoad;
          m_owner.Owner.Data_GetAllOfInterface(out extraLoad);

          uint serialLoadScale = 0;
          uint piecemealScaleSum = 0;
          List<uint> piecemealScales = new List<uint>();
          uint extraScaleSum = 0;
          List<uint> extraScales = new List<uint>();

          //
          // Read the data block counter if we're going to serial read configuration
          //
          if (performSerialConfigRead)
          {
            ResponseMessage<KindredData<ushort>> blockCounterMessage =
              configClass.Instances[0].NumberOfBlocks.SynchronousRead(uploadData.Priority);

            if (uploadData.TaskData.ProgressTask.Cancel)
            {
              responseData.ResultInfo = ResultInfo.GetCanceledResult();
              return responseData;
            }

            if (!blockCounterMessage.ResultInfo.IsSuccess)
            {
              responseData.ResultInfo = blockCounterMessage.ResultInfo;
              return responseData;
            }

            //
            // For serial loading, the scale is the block count plus a fixed extra amount
            //
            serialLoadScale = blockCounterMessage.ResponseData.Value_Data + 3u;
          }

          //
          // Break-down each piecemeal load scale
          //
          if (performPiecemeal)
          {
            // Each part's weight covers only the data kinds selected. A part with neither ratio
            // selected gets weight 0.
            foreach (IDpiLoadModuleData part in piecemealParts)
            {
              uint scale = 0;
              if (EnumHelper.IsBitSetUInt32(uploadSelection, DpiUploadDataOptions.ConfigData))
              {
                scale += part.UploadConfigLoadRatio;
              }
              if (EnumHelper.IsBitSetUInt32(uploadSelection, DpiUploadDataOptions.NonConfigData))
              {
                scale += part.NonConfigLoadRatio;
              }

              piecemealScales.Add(scale);
              piecemealScaleSum += scale;
            }
          }

          //
          // Other load modules must deal with break-down internally
          //
          foreach (IDpiExtraConfigLoadModuleData part in extraLoad)
          {
            // Extra modules report their own weight, which costs a device read. That read can fail
            // or be cancelled before any body data is read.
            ResponseMessage<uint> extraLoadRatioMessage = part.GetUploadExtraConfigLoadRatio(
              uploadData.TaskData, uploadData.Priority);

            if (uploadData.TaskData.ProgressTask.Cancel)
            {
              responseData.ResultInfo = ResultInfo.GetCanceledResult();
              return responseData;
            }

            if (!extraLoadRatioMessage.ResultInfo.IsSuccess)
            {
              responseData.ResultInfo = extraLoadRatioMessage.ResultInfo;
              return responseData;
            }
            extraScales.Add(extraLoadRatioMessage.ResponseData);
            extraScaleSum += extraLoadRatioMessage.ResponseData;
          }

          //
          // Break the progress-task into the main sub-tasks. Serial loading doesn't need a chunk of progress-tasks
          // because a single read takes care of the whole body. We do however need a scale for that body.
          //
          IList<ProgressTask> tasks = uploadData.TaskData.ProgressTask.CreateSubTasks(
            new uint[] 
            { 
              serialLoadScale, 
              piecemealScaleSum, 
              extraScaleSum, 
            });

          //
          // Serial configuration upload
          //
          ResponseMessage<DpiConfigParsedData> serialResponseData = null;
          if (performSerialConfigRead)
          {
            serialResponseData = UploadConfig(configClass.Instances[0], uploadData, 
              new LongTaskData(tasks[0], uploadData.TaskData));

            if (uploadData.TaskData.ProgressTask.Cancel)
            {
              responseData.ResultInfo = ResultInfo.GetCanceledResult();
              return responseData;
            }
            if (!serialResponseData.ResultInfo.IsSuccess)
            {
              responseData.ResultInfo = serialResponseData.ResultInfo;
              return responseData;
            }
          }

          //
          // Upload the piecemeal body followed by extra data
          //
          if (performPiecemeal)
          {
            result = UploadPiecemeal(uploadData, uploadSelection, new LongTaskData(tasks[1], uploadData.TaskData), 
              piecemealParts, piecemealScales);

            if (uploadData.TaskData.ProgressTask.Cancel)
            {
              responseData.ResultInfo = ResultInfo.GetCanceledResult();
              return responseData;
            }
            if (!result.IsSuccess)
            {
              responseData.ResultInfo = result;
              return responseData;
            }
          }

          // Extra data is always uploaded, even when neither body phase ran. It receives null
          // parsed data when no serial configuration read happened.
          result = UploadExtra(uploadData, RefEqualityExtensions.IsNull(serialResponseData) ? null : serialResponseData.ResponseData,
            new LongTaskData(tasks[2], uploadData.TaskData), extraLoad, extraScales);

          if (uploadData.TaskData.ProgressTask.Cancel)
          {
            responseData.ResultInfo = ResultInfo.GetCanceledResult();
            return responseData;
          }
          if (!result.IsSuccess)
          {
            responseData.ResultInfo = result;
            return responseData;
          }

          // Read the post upload CRC and ADC
          result = UploadCrcAdc(uploadData, out postUploadCrc, out postUploadAdc);
          if (uploadData.TaskData.ProgressTask.Cancel)
          {
            responseData.ResultInfo = ResultInfo.GetCanceledResult();
            return responseData;
          }
          if (!result.IsSuccess)
          {
            responseData.ResultInfo = result;
            return responseData;
          }

          //
          // Invalidate the checksum if the CRC changed during the upload
          //
          if (crc.HasValue && crc != postUploadCrc)
          {
            DpiNvsCrcValue crcVal = (DpiNvsCrcValue)m_owner.DeviceInfo.NvsCrc;
            crcVal.SetInvalidChecksum();
          }

          // Everything looks good, so push to the base-cache
          if (!object.ReferenceEquals(Owner.BaseCache, null) &&
            EnumHelper.IsBitSetUInt32(uploadData.Options, DpiUploadOptions.PushToBaseCache))
          {
                        Owner.Owner.PushConfigDataToBaseCache(LoadConfigOptions.Alias);
          }

          return responseData;
        }
        catch (Exception ex)
        {
          // Any unexpected exception is logged with the port number and turned into the response
          // result, so the caller never sees it thrown.
          if (logger.IsErrorEnabled)
          {
            logger.Error("Unexpected exception: Uploading port " + m_owner.Port.Number, ex);
          }
          responseData.ResultInfo = new ExceptionResult(ex);
          return responseData;
        }
        finally
        {
          // Runs on every exit path, including cancel and exception. LastRead moves only on
          // success, so a failed or cancelled upload keeps the previous time stamp.
          if (responseData.ResultInfo.IsSuccess)
          {
            LastRead = new KindredData(responseData.ReceiveTimeStamp, string.Empty);
          }

          // The callback is always invoked exactly once here, whatever the outcome. The
          // synchronous path passes a null callback and gets the result from the return value
          // instead.
          if (!RefEqualityExtensions.IsNull(uploadData.Callback))
          {
            uploadData.Callback(responseData);
          }
        }
      }
      #endregion
    }
    #endregion
  }
}
