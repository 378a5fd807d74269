/*
 * Represents one instance of a configuration class within its owning DpiConfigClass. It holds
 * value objects for error count, config load, name and block count, and each of them is built with
 * a reference back to this instance. The descriptor is set either directly or by reading it from
 * the device through the owner's Translator and Port. ClearLoadedData and SetLoadedData push
 * stored data into the value objects, stamped with the given UTC time.
 */
using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
	internal class DpiConfigInstance : IDpiConfigInstance
	{
		#region members
		/// <summary>
		/// Initialize() uses the owner to reach the Translator, the port number and the
		/// virtual-device flag.
		/// </summary>
		internal DpiConfigClass m_owner;

		private DpiErrorCountValue m_errorCount;
		private DpiConfigLoadValue m_configLoad;
		private DpiNameValue m_name;
		private DpiNumberBlocksValue m_numBlocks;
		#endregion

		#region accessors
		public IDpiConfigClass Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}
		#endregion

		#region construction
		public DpiConfigInstance(DpiConfigClass owner, ushort instance)
		{
			m_owner = owner;
			this.Instance = instance;

			m_errorCount = new DpiErrorCountValue(this);
			m_configLoad = new DpiConfigLoadValue(this);
            m_name = new DpiNameValue(this);
			m_numBlocks = new DpiNumberBlocksValue(this);
		}
		#endregion

		#region methods
		/// <summary>
		/// Sets the descriptor without talking to the device, for example from stored definition
		/// data.
		/// </summary>
		public void Initialize(DpiConfigInstanceDescriptor instDesc)
	    {
	        Descriptor = instDesc;
	    }
		/// <summary>
		/// The descriptor is taken from the response even when the read failed, so callers must
		/// check the returned ResultInfo before trusting Descriptor.
		/// </summary>
		public ResultInfo Initialize()
		{
			ResponseMessage<DpiConfigInstanceDescriptor> configurationDescriptor = m_owner.Translator.ReadConfigurationDescriptor(
				m_owner.Port.Number, m_owner.IsVirtualDevice, this.Instance);

			this.Descriptor = configurationDescriptor.ResponseData;
			return configurationDescriptor.ResultInfo;
		}
		#endregion

		#region IDpiConfigInstance Members

		public IDpiErrorCountValue ErrorCount
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_errorCount; }
		}
		public IDpiConfigLoadValue ConfigLoad
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_configLoad; }
		}
		public ushort Instance { get; private set; }
        public DpiConfigInstanceDescriptor Descriptor { get; private set; }

        public IDpiNameValue Name
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_name; }
		}

		public IDpiNumberBlocksValue NumberOfBlocks
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_numBlocks; }
		}
		#endregion

		/// <summary>
		/// Resets the block count to 0 and the name to Resources.Empty, and clears the config load.
		/// The error count is left untouched.
		/// </summary>
		internal void ClearLoadedData(DateTime utcTimeStamp)
		{
			m_numBlocks.SetLastRead(0, utcTimeStamp);
			m_name.SetLastRead(Resources.Empty, utcTimeStamp);
			m_configLoad.ClearData(utcTimeStamp);
		}

		/// <summary>
		/// With null data, nothing changes. Otherwise the block count is the number of stored
		/// blocks, and the config load takes the whole block list.
		/// </summary>
		internal void SetLoadedData(DpiConfigInstanceConfigData data, DateTime utcTimeStamp)
		{
			if (data.IsNotNull())
			{
				m_numBlocks.SetLastRead((ushort)data.Data.Blocks.Count, utcTimeStamp);
				m_configLoad.SetLastRead(data.Data, utcTimeStamp);
				if (data.Name.IsNotNull())
				{
					m_name.SetLastRead(data.Name, utcTimeStamp);
				}
				else
				{
					// With no stored name, the name is taken from header block one of the parsed
					// data or, for a full multi-port device, of its first sub-store; if parsing
					// fails, the name is left unchanged.
					ResponseMessage<DpiConfigParsedData> responseMessage = DpiConfigParsedData.TryParseDataBlocks(data.Data, 0,
					                                                                       data.Data.Blocks.Count, false);
					// A successful parse with its own header block one takes precedence over the
					// first sub-store's header.
					if (responseMessage.ResultInfo.IsSuccess && responseMessage.ResponseData.HeaderBlock1.IsNotNull())
					{
						m_name.SetLastRead(responseMessage.ResponseData.HeaderBlock1.Name, utcTimeStamp);
					}
					else if (responseMessage.ResultInfo.IsSuccess && responseMessage.ResponseData.SubDataStores.Count > 0 && responseMessage.ResponseData.SubDataStores[0].HeaderBlock1.IsNotNull())
					{
						m_name.SetLastRead(responseMessage.ResponseData.SubDataStores[0].HeaderBlock1.Name, utcTimeStamp);
					}
				}
			}
		}
	}
}
