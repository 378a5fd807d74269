/*
 * Two helpers for the device-info module of a port. The first reads one component's serial number
 * through the owning module's translator and wraps the raw value with its receive time. The second
 * downloads the module's configuration, either on the calling thread or on another thread via
 * ThreadInvoker. A download assembles the config data, writes it piece by piece or as blocks, runs
 * every extra config item in turn, then rereads the NVS checksum. Any callback is invoked exactly
 * once, from a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.StdDrive.DPI;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Comm;
using BRIROTO.StdDrive.DPI.Comm.Message;
using BRIROTO.Comm.Message;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.GUI_Control;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
	/// <summary>
	/// Reads the serial number of one component instance of the owning device.
	/// </summary>
	internal class DpiSerialNumValue : BasicReadableValue<UInt32>, IDpiSerialNumValue
	{
		private DpiDeviceInfoInstance m_owner;
		private bool m_isSupported;

		public DpiSerialNumValue(DpiDeviceInfoInstance owner)
			: base(owner.m_owner)
		{
			m_owner = owner;
			// Support is fixed when the value is constructed from the device support bits at that
			// moment; later changes to those bits are not seen.
			m_isSupported = m_owner.Owner.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.DeviceSerialNumber);
		}

		/// <summary>
		/// The caller's token and callback are packed into an UpdateToken so ReadCallback can
		/// recover both when the translator answers.
		/// </summary>
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<UInt32>> callback)
		{
			m_owner.m_owner.Translator.ReadComponentSerialNumber(
					m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.ComponentInstance, new UpdateToken<UInt32>(userToken, callback), priority,
					ReadCallback);
		}

		private void ReadCallback(ResponseMessage<UInt32> response)
		{
			UpdateToken<UInt32> token = (UpdateToken<UInt32>)response.UserToken;
			ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
		}

		#region IDpiSerialNumValue Members

		public IDpiDeviceInfoInstance Owner
		{
			get { return m_owner; }
		}

		public bool IsSupported
		{
			get { return m_isSupported; }
		}

		public string GetPrintedValue(decimal value)
		{
			return value.ToString();
		}

		#endregion

		#region IGraphableInteger Members

		public DataUsage DataUsage
		{
			get { return DataUsage.Status; }
		}

		//! Implements IGraphableInteger
		public IReadableValue ReadSource
		{
			get { return this; }
		}

		#endregion

		#region BasicReadableValue members

		protected override KindredData<UInt32> GetFullData(UInt32 data, DateTime timeStamp)
		{
			return new KindredData<UInt32>(timeStamp, data, data.ToString(), data);
		}

		/// <summary>
		/// On success the value is stamped with the receive time; on failure the error header names
		/// the port number and component instance.
		/// </summary>
		private ResponseMessage<KindredData<UInt32>> InterpretRead(object userToken, ResponseMessage<UInt32> response)
		{
			ResponseMessage<KindredData<UInt32>> result = new ResponseMessage<KindredData<UInt32>>(response);
			result.UserToken = userToken;
			if (response.ResultInfo.IsSuccess)
			{
				result.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			}
			else
			{
				result.ResultInfo.ErrorMessage.Header = String.Format(Properties.Resources.CantGetComponentSerialNum_Header,
					m_owner.m_owner.Port.Number, m_owner.ComponentInstance);
				
			}
			return result;
		}

		#endregion
	}

	/// <summary>
	/// Writes the owning module's configuration to the device.
	/// </summary>
	internal class DpiDownloadPort : IDpiDownloadPort
	{
		private class DownloadData
		{
			public LongTaskData TaskData;
			public Response Callback;
			public DpiDownloadOptions Options;
			public MessagePriority Priority;
		}
		private DpiDeviceInfoClass m_owner;

		public DpiDownloadPort(DpiDeviceInfoClass owner)
		{
			m_owner = owner;
		}

		#region IDpiDownloadPort Members

		public IDpiDeviceInfoClass Owner
		{
			get { return m_owner; }
		}

		/// <summary>
		/// When the write is refused, TestWrite has already posted the failure to the callback and
		/// nothing else happens; otherwise PerformDownload runs on another thread and reports
		/// through the callback.
		/// </summary>
		public void BeginWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority, Response callback)
		{
			if(TestWrite(taskData.UserToken, callback).IsSuccess)
			{
				DownloadData downloadData = new DownloadData() { Callback = callback, TaskData = taskData, Options = options, Priority = priority };
				ThreadInvoker.BeginInvoke( new Func<DownloadData, ResponseMessage>(PerformDownload), downloadData);
			}

		}

		/// <summary>
		/// A null callback keeps TestWrite from posting, so a refusal is returned directly as a
		/// response message instead.
		/// </summary>
		public ResponseMessage SynchronousWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority)
		{
			var result = TestWrite(taskData.UserToken, null);
			if (result.IsSuccess)
			{
				DownloadData downloadData = new DownloadData() { Callback = null, TaskData = taskData, Options = options, Priority = priority };
				return PerformDownload(downloadData);
			}
			else
				return new ResponseMessage(null, result, DateTime.UtcNow);
		}

		#endregion

		private CanWorkResult TestWrite(object userToken, Response callback)
		{
			CanWorkResult result = CanWrite();
			if(!result.IsSuccess && callback != null)
			{
				ThreadInvoker.BeginInvoke(callback, new ResponseMessage(userToken, result, DateTime.UtcNow));
			}
			return result;

		}

		/// <summary>
		/// An offline refusal is replaced with the common offline-download error; any other result
		/// passes through.
		/// </summary>
		private CanWorkResult CanWrite()
		{
			var canWork = m_owner.CanWrite();
			if (canWork.CanWork == CanWork.Offline)
				return new CanWorkResult(CommonStrings.OfflineDownloadError());
			return canWork;
		}

		/// <summary>
		/// Execute the download operation as many separate messages.
		/// </summary>
		/// <param name="downloadData">Download parameters.</param>
		/// <param name="downloadPieces">Download data.</param>
		/// <param name="taskData">Progress indicator information.</param>
		/// <returns>True if successful.</returns>
		private ResultInfo DownloadPiecemeal(DownloadData downloadData, List<DpiConfigDataPiece> downloadPieces, LongTaskData taskData)
		{
			for (int i = 0; i < downloadPieces.Count; i++ )
			{
				// Progress is reported before each piece as i/Count with that piece's own text;
				// the first failing piece stops the loop.
				downloadData.TaskData.ProgressTask.UpdateCompletion(i / (double)downloadPieces.Count, downloadPieces[i].WriteProgressText);
				var writeResult = taskData.TryTask(WritePiece, downloadPieces[i], downloadData.Priority).ResultInfo;
				if (!writeResult.IsSuccess)
					return writeResult;
			}
			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Execute the download operation as one piecemeal message.
		/// </summary>
		/// <param name="piece">Message data.</param>
		/// <param name="priority">Message priority.</param>
		/// <returns>Message response.</returns>
		private ResponseMessage WritePiece(DpiConfigDataPiece piece, MessagePriority priority)
		{
			DpiMessage message = new DpiMessage()
			{
				ClassNumber = piece.Location.ClassNumber,
				InstanceNumber = piece.Location.InstanceNumber,
				AttributeNumber = piece.Location.AttributeNumber,
				Path = DpiCommTranslator.MessagePath(Owner.Port.Number, Owner.IsVirtualDevice),
				Priority = priority,
				ServiceData =  piece.Data.ToArray(),
				ServiceType = DpiService.BlockWrite
			};

			var sendMessageResponse = Owner.Node.SendGeneric(message);

			// A piece with its own write callback interprets the response itself; otherwise the
			// base DPI interpreter is used and the piece's header, causes and solutions are added
			// to any error.
			if (piece.WriteCallback.IsNotNull())
				return new ResponseMessage(null, piece.WriteCallback(piece, sendMessageResponse), sendMessageResponse.ReceiveTimeStamp);

			int index = 0;
			var result = DpiCommTranslator.InterpretBaseDpi<bool>(sendMessageResponse, null, 0, ref index, Owner.Connection);
			if(!result.ResultInfo.IsSuccess)
			{
				result.ResultInfo.ErrorMessage.Header = piece.WriteErrorHeader;
				result.ResultInfo.ErrorMessage.Causes.AddRange(piece.ErrorText.Causes);
				result.ResultInfo.ErrorMessage.Solutions.AddRange(piece.ErrorText.Solutions);
			}
			return result;
			 
		}

		/// <summary>
		/// Execute the actual download procedure.  This may be done either on the UI thread or on another thread..
		/// </summary>
		/// <param name="downloadData">Download parameters.</param>
		/// <returns>Download result.</returns>
		private ResponseMessage PerformDownload(DownloadData downloadData)
		{
			ResponseMessage result = new ResponseMessage(downloadData.TaskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);

			try
			{
				downloadData.TaskData.ProgressTask.UpdateCompletion(String.Format(Properties.Resources.DownloadDeviceInfo, Owner.DeviceDescription));

				var config = m_owner.Owner.Data_GetValue<IDpiConfigClass>();

				List<IDpiExtraConfigLoadModuleData> extraConfigItems;
				m_owner.Owner.Data_GetAllOfInterface(out extraConfigItems);

				// Piecemeal writing is chosen when config is unsupported, the download XML options
				// force it, fast download is not supported, or the caller asks for it.
				bool downloadPiecemeal = false;
				if (!config.IsSupported
					|| Owner.DeviceInfo.DownloadXmlOptions.IsBitSetUInt32(DpiXmlLoadOptions.ForcePiecemeal)
					|| !config.Descriptor.IsBitSetUInt32(DpiConfigClassDescriptor.SupportsFastDownload)
					|| downloadData.Options.IsBitSetUInt32(DpiDownloadOptions.Piecemeal))
				{
					downloadPiecemeal = true;
				}


				// Download piecemeal here if we need to
				List<DpiConfigDataPiece> downloadPieces;
				ResponseMessage<DpiConfigBlockData> dataResult = config.ConfigHelper.TryAssembleCurrentModule(string.Empty, downloadData.TaskData, out downloadPieces);
				if (!dataResult.ResultInfo.IsSuccess)
				{
					result.ResultInfo = dataResult.ResultInfo;
					return result;
				}

				// Divide up remaining progress pie
				List<uint> progressFractions = new List<uint>();
				if (downloadPiecemeal)
					progressFractions.Add((uint)downloadPieces.Count);
				else
					progressFractions.Add((uint)dataResult.ResponseData.Blocks.Count);
				uint extraLoadTotal = 0;
				List<uint> extraLoadFractions = new List<uint>();
				foreach (var extraConfig in extraConfigItems)
				{
					uint portion = extraConfig.DownloadExtraConfigLoadRatio;
					extraLoadTotal += portion;
					extraLoadFractions.Add(portion);
				}
				progressFractions.Add(extraLoadTotal);
				var configTasks = downloadData.TaskData.ProgressTask.CreateSubTasks(progressFractions);

				// Perform the WriteModule.
				// If the reset before write bit is set, it needs to be done here
				if (Owner.DownloadXmlOptions.IsBitSetUInt32(DpiXmlLoadOptions.ResetInIndividualMessage))
				{
					var parameter = this.Owner.Owner.Data_GetValue<IDpiParameterClass>();
					var resetPiece = parameter.GetResetToDefaults();
					downloadData.TaskData.ProgressTask.UpdateCompletion(resetPiece.WriteProgressText);
					downloadData.TaskData.TryTask(WritePiece, resetPiece, downloadData.Priority);
				}

				ResultInfo downloadResult;
				if (downloadPiecemeal)
				{
					downloadResult = DownloadPiecemeal(downloadData, downloadPieces, new LongTaskData(configTasks[0], downloadData.TaskData));
				}
				else
				{
					downloadResult = config.Instances[0].ConfigLoad.SynchronousWrite(dataResult.ResponseData, configTasks[0], downloadData.Priority).ResultInfo;
				}

				if (downloadData.TaskData.ProgressTask.Cancel)
				{
					result.ResultInfo = ResultInfo.GetCanceledResult();
					return result;
				}

				if (!downloadResult.IsSuccess)
				{
					result.ResultInfo = downloadResult;
					return result;
				}

				var extraLoadData = new LongTaskData(configTasks[1], downloadData.TaskData);
				var subTasks = configTasks[1].CreateSubTasks(extraLoadFractions);
				for (int i = 0; i < extraConfigItems.Count; i++)
				{
					downloadResult = extraConfigItems[i].DownloadExtraConfigData(new LongTaskData(subTasks[i], extraLoadData), downloadData.Priority);
					if (extraLoadData.ProgressTask.Cancel)
					{
						result.ResultInfo = ResultInfo.GetCanceledResult();
						return result;
					}

					if (!downloadResult.IsSuccess)
					{
						result.ResultInfo = downloadResult;
						return result;
					}
				}

				// Runs after every other write so the stored checksum matches what the device now
				// holds.
				if (m_owner.NvsCrc.IsSupported)
				{
					// When all else is loaded, READ the single current NVS crc value and restore it so it doesn't
					// get re-saved.
					downloadResult = downloadData.TaskData.TryTask(() => m_owner.NvsCrc.SynchronousRead(downloadData.Priority)).ResultInfo;
					if (downloadData.TaskData.ProgressTask.Cancel)
					{
						result.ResultInfo = ResultInfo.GetCanceledResult();
						return result;
					}

					if (!downloadResult.IsSuccess)
					{
						result.ResultInfo = downloadResult;
						return result;
					}
				}

				return result;
			}
			catch (Exception x)
			{
				//We have completely unexpected exception. This is bad since if we wanted to handle whatever could happen, we would catch that.
				//Since we didn't, it's most likely a bug or misconfiguration.
				if (DpiDeviceInfoClass.logger.IsErrorEnabled)
				{
					DpiDeviceInfoClass.logger.Error("Unexpected exception: Downloading port "+m_owner.Port.Number.ToString(), x);
				}

				result.ResultInfo = new ExceptionResult(x);
				return result;
			}
			finally
			{
				// Runs on success, error, cancel and exception paths alike, so an asynchronous
				// caller always hears back.
				if(downloadData.Callback != null)
				{
					downloadData.Callback(result);
				}
			}
		}
	}
	
}
