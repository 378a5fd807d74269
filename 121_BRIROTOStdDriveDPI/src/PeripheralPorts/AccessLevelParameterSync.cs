/*
 * Keeps an access-level parameter and the owner's access level in step, in both directions. Init
 * subscribes a DirectUpdate to the parameter's internal value. Each update from that source is
 * pushed into the owner through UpdateAccessLevel. UpdateParameterForAccessLevel writes an
 * incoming access-level value back into the parameter. A shared flag stops one direction while the
 * other runs, and timestamp checks drop any value that is not newer than the side it would
 * replace.
 */
using System;
using System.Linq;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
	internal class AccessLevelParameterSync
	{

		private DpiPeripheralPortClass m_owner;
		private IDpiParameterInstance m_parameter;
		private Response<byte> m_callback;
		/// <summary>
		/// Set while either sync direction runs, so a sync started during another one is canceled
		/// instead of nesting.
		/// </summary>
		private bool m_synchronizing;
		private DirectUpdate m_update = new DirectUpdate();
		private IDpiPeripheralPortInstance m_exInstance;

		public AccessLevelParameterSync()
		{
		}

		public void Init(DpiPeripheralPortClass owner, IDpiParameterInstance accessLevelParameter, Response<byte> callback)
		{

			m_owner = owner;
			m_parameter = accessLevelParameter;
			m_callback = callback;

			// Only the first port instance's AccessLevel timestamp is checked; with no ports this
			// stays null and parameter-to-access-level syncs are canceled.
			m_exInstance = owner.PeripheralPorts.Values.FirstOrDefault();

			m_update.CallbackData = CallbackData.AfterConnected;
			m_update.Items.Add(accessLevelParameter.InternalValue);
			m_update.Update += Parameter_Update;

		}


		private void Parameter_Update(object sender, EventArgs<DirectUpdateInfo> e)
		{

			if (e.Value.DataSource.RefEquals(m_parameter.InternalValue))
				UpdateAccessLevelForParameter((KindredData<DpiParameterData>)e.Value.Data);

		}

		public ResultInfo UpdateParameterForAccessLevel(KindredData<byte> langValue)
		{

			if (m_parameter.IsNull())
				return ResultInfo.GetCanceledResult();

			if (m_synchronizing)
				return ResultInfo.GetCanceledResult();

			m_synchronizing = true;

			try {

				DateTime paramDataLastRead = m_parameter.InternalValue.LastRead.UtcTimeStamp;

				// Equal timestamps also cancel, so a value stamped at the parameter's last read
				// time is not written.
				if (langValue.UtcTimeStamp <= paramDataLastRead)
					return ResultInfo.GetCanceledResult();

				uint value = langValue.Value_Data;

				return m_parameter.InternalValue.SynchronousWrite(DpiParameterData.Create(value, m_parameter.Descriptor), MessagePriority.User).ResultInfo;

			} finally {
				m_synchronizing = false;
			}
		}



		private ResultInfo UpdateAccessLevelForParameter(KindredData<DpiParameterData> paramValue)
		{

			if (m_synchronizing || m_exInstance.IsNull())
				return ResultInfo.GetCanceledResult();

			m_synchronizing = true;

			try {

				DateTime thisDataLastRead = m_exInstance.AccessLevel.LastRead.UtcTimeStamp;

				// DateTime.MinValue means the access level was never read, so any parameter value
				// passes then.
				if (paramValue.UtcTimeStamp <= thisDataLastRead && thisDataLastRead != DateTime.MinValue)
					return ResultInfo.GetCanceledResult();



				// The byte cast keeps only the low 8 bits of the parameter value, e.g. 0x105
				// becomes 0x05.
				m_owner.UpdateAccessLevel(new ResponseMessage<byte>((byte)paramValue.Value_Data.GetUIntToWrite(), paramValue.UtcTimeStamp));

				return ResultInfo.GetSuccessResult();

			} finally {
				m_synchronizing = false;
			}

		}


		/// <summary>
		/// Seeds the access level from the parameter's last read value, under the same guard and
		/// timestamp rules.
		/// </summary>
		public void InitFromParameter()
		{
			UpdateAccessLevelForParameter(m_parameter.InternalValue.LastRead);
		}

	}
}
