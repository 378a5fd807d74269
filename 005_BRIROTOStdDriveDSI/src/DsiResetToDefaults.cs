using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	#region Internal - DsiResetToDefaults
	/// <summary>
	/// Resets a drive to factory defaults, online by resetting every config module's internal
	/// values, offline through the device info translator. LastWritten records when the last reset
	/// was started.
	/// </summary>
	internal class DsiResetToDefaults : IDsiResetToDefaults
	{
		DsiDeviceInfo m_owner;
		KindredData m_lastWritten;

		public DsiResetToDefaults(DsiDeviceInfo owner)
		{
			m_owner = owner;
			// DateTime.MinValue marks that no reset has been written yet.
			LastWritten = new KindredData(DateTime.MinValue, string.Empty);
		}

		#region IDSIResetToDefaults Members
		public IDsiDeviceInfo Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}

		/// <summary>
		/// Results always reach the caller through the callback: a failed TestWrite posts its own
		/// response, so the caller must not also expect a return value.
		/// </summary>
		public void BeginWrite(MessagePriority priority, object userToken, Response callback)
		{
			//see if we can do it
			CanWorkResult canWorkResult = TestWrite(userToken, callback);
			if (!canWorkResult.IsSuccess)
				return;

			//create the lastWritten value
			KindredData lastWritten = new KindredData(DateTime.UtcNow);
			// LastWritten is updated before the write is issued, so it changes even if the later
			// write fails.
			LastWritten = lastWritten;

			//if not Online, write to db
			if (canWorkResult.CanWork == CanWork.OfflineCanDo)
			{
				//since we are offline, new LastWritten value must be saved in Hardware DB
				//this is a DPI scratch pad location
				m_owner.DevInfoTranslator.ResetToDefaults(
					m_owner.Port,
					new WriteUserToken { UserToken = userToken, Callback = callback, LastWritten = lastWritten },
					priority,
					new Response(WriteCallback));
			}
			else
			{
				//else if online, we can just fire it here - call it Async
				ThreadInvoker.BeginInvoke(new Func<KindredData, object, Response, ResponseMessage>(InternalResetToDefaults), lastWritten, userToken, callback);
			}
		}

		/// <summary>
		/// Blocks the caller and returns the result directly; no callback is invoked on either
		/// path.
		/// </summary>
		public ResponseMessage SynchronousWrite(MessagePriority priority)
		{
			//see if we can do it
			CanWorkResult canWorkResult = TestWrite(null, null);
			if (!canWorkResult.IsSuccess)
				return new ResponseMessage(null, canWorkResult, DateTime.UtcNow);

			//create the lastWritten value
			KindredData lastWritten = new KindredData(DateTime.UtcNow);
			LastWritten = lastWritten;

			//if not Online, write to db
			if (canWorkResult.CanWork == CanWork.OfflineCanDo)
			{
				//since we are offline, new LastWritten value must be saved in Hardware DB
				//this is a DPI scratch pad location
				return m_owner.DevInfoTranslator.ResetToDefaults(m_owner.Port, priority);
			}
			else
			{
				//else if online, we can do it
				return InternalResetToDefaults(lastWritten, null, null);
			}
		}

		public KindredData LastWritten
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_lastWritten; }
			[System.Diagnostics.DebuggerStepThrough]
			set { lock (this) m_lastWritten = value; }
		}

		/// <summary>
		/// Holding the lock only covers starting the write; the offline translator call and the
		/// online thread both finish after the lock is released.
		/// </summary>
		public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
		{
			lock (this)
			{
				BeginWrite(priority, userToken, callback);
			}
		}

		public IEventSource EventSource
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}

		public IConnection Connection
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner.Node.Connection; }
		}

		#endregion

		#region Private - >> Async Handling <<
		/// <summary>
		/// Online reset: every config module is stamped with the same timestamp, so they all share
		/// one reset time.
		/// </summary>
		private ResponseMessage InternalResetToDefaults(KindredData lastWritten, object userToken, Response callback)
		{
			//get all config modules
			List<IConfigModuleData> configModules;
			m_owner.Owner.Data_GetAllOfInterface(out configModules);

			//fire ResetInternalValues on all config modules
			foreach (IConfigModuleData configModule in configModules)
			{
				configModule.ResetInternalValues(lastWritten.UtcTimeStamp);
			}

			//prepare the response
			ResponseMessage responseMessage = new ResponseMessage(
				userToken,
				ResultInfo.GetSuccessResult(),
				lastWritten.UtcTimeStamp);

			//call the callback now
			if (callback.IsNotNull())
				ThreadInvoker.BeginInvoke(callback, responseMessage);

			//also return it
			return responseMessage;
		}
		#endregion

		#region Private - >> Write Handling <<
		/// <summary>
		/// Carries the caller's token and callback through the translator call so WriteCallback can
		/// restore them.
		/// </summary>
		private class WriteUserToken
		{
			public object UserToken { get; set; }
			public Response Callback { get; set; }
			public KindredData LastWritten { get; set; }
		}
		private void WriteCallback(ResponseMessage response)
		{
			//fix the user token
			WriteUserToken writeUserToken = (WriteUserToken)response.UserToken;
			// The caller's own token is put back in the response before it is passed on.
			response.UserToken = writeUserToken.UserToken;

			//fix error message if applicable
			if (!response.ResultInfo.IsSuccess)
			{
				response.ResultInfo.ErrorMessage.Causes.Add(Properties.Resources.DpiErrorCauses_ObjectStateConflict_Running);
				response.ResultInfo.ErrorMessage.Causes.Add(Properties.Resources.DpiErrorCauses_ObjectStateConflict_DatalinksLocked);
				response.ResultInfo.ErrorMessage.Solutions.Add(Properties.Resources.DpiErrorSolutions_ObjectStateConflict_StopDevice);
				response.ResultInfo.ErrorMessage.Solutions.Add(Properties.Resources.DpiErrorSolutions_ObjectStateConflict_DisableIO);
			}

			//fire the response
			if (writeUserToken.Callback != null)
				writeUserToken.Callback(response);
		}
		/// <summary>
		/// The failure is reported through the callback here, so callers only return after a failed
		/// check.
		/// </summary>
		private CanWorkResult TestWrite(object userToken, Response callback)
		{
			CanWorkResult toReturn = m_owner.CanWrite();
			if (!toReturn.IsSuccess && callback.IsNotNull())
			{
				ThreadInvoker.BeginInvoke(callback, new ResponseMessage(userToken, toReturn, DateTime.UtcNow));
			}
			return toReturn;
		}
		#endregion
	}
	#endregion
}
