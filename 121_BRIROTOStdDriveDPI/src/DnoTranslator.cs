/*
 * Base translator that keeps its connection as an IDnoFileConnection and reports the data source
 * version from port 0's DDB storage info. If that read fails, the version falls back to
 * Math2.Version0.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.BasicObjects.Extensions;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
	[System.Diagnostics.DebuggerStepThrough]
	public abstract class DnoTranslator : DataModel.Translator
	{
		private Version m_dataSourceVersion = Math2.Version0;
		private IDnoFileConnection m_connection;

		protected IDnoFileConnection DnoFileConnection
		{
			get { return m_connection; }
		}
		public override Version DataSourceVersion
		{
			get { return m_dataSourceVersion; }
		}


		protected override void Initialize()
		{
			base.Initialize();

			m_connection = (Connection as IDnoFileConnection);

			ResponseMessage<IDdbPortInfo> portResponse = m_connection.ParseDdbPort(0);
			if (portResponse.ResultInfo.IsSuccess == true)
			{
				// StorageVersion becomes the minor part, so a value of 5 gives Version 0.5.
				this.m_dataSourceVersion = new Version(0, portResponse.ResponseData.PortStorageVersionInfo.StorageVersion);
			}
		}
	}
}
