using BRIROTO.BasicObjects;
using BRIROTO.BasicObjects.XmlData.Files;
using BRIROTO.DataModel;
using ElnoVan;
using System;
using System.Diagnostics;

namespace BRIROTO.StdDrive.DPI
{
	// -------------------------------------------------------------------------
	/// <summary>
	/// Base class for DDB (or DDF) file translators
	/// </summary>
	[DebuggerStepThrough]
	public abstract class DdbTranslator : Translator
	{
		// ---------------------------------------------------------------------
		private IDdbFileConnection m_connection;

		/// <summary>
		/// DDB file instance
		/// </summary>
		protected IDdbFileConnection DdbFileConnection
		{
			get { return m_connection; }
		}


		/// <summary>
		/// Version0 is the "not yet read" value. The getter below replaces it once, and later calls
		/// return the cached value.
		/// </summary>
		private Version m_dataSourceVersion = Math2.Version0;
		/// <summary>
		/// Gets the version of a data source that the DDB file works with.
		/// Used to verify the state of DDB.
		/// </summary>
		public override Version DataSourceVersion
		{
			get
			{
				if (m_dataSourceVersion == Math2.Version0)
				{
					byte portNumber = 0;
					DpiModuleData module = Owner as DpiModuleData;

					// Port 255 is the default when the connection asks for port correction, but a
					// module owner's own port number, set just below, takes precedence over it.
					if (m_connection.NeedsToCorrectPort)
					{
						portNumber = 255;
					}

					if (module.IsNotNull())
						portNumber = module.Port.Number;

					// If the parse fails, the version stays at Version0 and the default that
					// follows applies.
					ResponseMessage<IDdbPortInfo> portInfo =
						m_connection.ParseDdbPort(portNumber);

					if (portInfo.ResultInfo.IsSuccess)
						m_dataSourceVersion = new Version(0, portInfo.ResponseData.PortStorageVersionInfo.StorageVersion);
					// If the file stores version 0, or parsing failed, the result becomes 0.1. The
					// getter therefore never returns Version0, so the parse runs only once.
					if (m_dataSourceVersion == Math2.Version0)
						m_dataSourceVersion = new Version(0, 1); // Default to version 0.1
				}
				return m_dataSourceVersion;
			}
		}

		/// <summary>
		/// Called after the connection and source properties have been set.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// The connection is cast here, after base initialization sets Connection; if it is not
			// a DDB connection, m_connection stays null.
			m_connection = Connection as IDdbFileConnection;
		}

		/// <summary>
		/// Parse DDB for the specified port.
		/// </summary>
		/// <param name="portNumber">The port number to parse for.</param>
		/// <param name="virtualPort">True to check for a virtual port.</param>
		/// <param name="useVirtual">Reference to indicate if the virtual port should be used.</param>
		/// <returns>The parsed port information if successful.</returns>
		protected ResponseMessage<IDdbPortInfo> ParseDdbPort(byte portNumber, bool virtualPort, out bool useVirtual)
		{
			useVirtual = false;

			ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);

			if (!portInfo.ResultInfo.IsSuccess)
				return portInfo;

			// Objects are read virtually only when the caller asks for it and the port supports
			// both real and virtual objects.
			if (virtualPort)
			{
				useVirtual = EnumHelper.IsBitSetUInt64(portInfo.ResponseData.ExtendedSupportBits, DpiProductExtendedSupportOptions.RealObjects) &&
							 EnumHelper.IsBitSetUInt64(portInfo.ResponseData.ExtendedSupportBits, DpiProductExtendedSupportOptions.VirtualObjects);
			}

			return portInfo;
		}
	}
}
