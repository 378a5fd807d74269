/*
 * Loads datalink setups for drive communication modules from saved XML and turns them into link
 * tables. DpiSICommDatalinks reads four parameter numbers from its XML node and looks them up in
 * the owning module's parameter set. SetupDatalinks then builds sixteen numbered links from the
 * host module's parameters, using 1–16 as from-net links and 17–32 as to-net links.
 * DpiHostDatalinks reads Datalink child elements into DpiDatalink objects keyed by their marker
 * character, along with two boolean flags. Both initializers return success without reading
 * anything when the device reports boot mode, and both advance the progress task by one in a
 * finally block.
 */
using System.Collections.Generic;
using log4net;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel.Storage;
using BRIROTO.DeviceLogix;
using System.Xml;
using BRIROTO.Comm;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Datalinks
{
	/// <summary>
	/// This class represents the Comm Datalinks
	/// </summary>
	internal class DpiSICommDatalinks : DpiBasicCommDatalinks, IDpiSICommDatalinks
	{
		public DpiSICommDatalinks()
		{
		}

		/// <summary>
		/// Holds the parameter whose number comes from the "DLsToNetConfig" element. It stays null
		/// if that number is not in the owner's parameter set, and SetupDatalinks then skips the
		/// configured-count step.
		/// </summary>
		public IDpiParameterInstance DLsToNetConfig { get; private set; }

		public IDpiParameterInstance DLsToNetActual { get; private set; }

		public IDpiParameterInstance DLsFromNetConfig { get; private set; }

		public IDpiParameterInstance DLsFromNetActual { get; private set; }

		protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{
			// The out value has to be assigned on every path, including the boot-mode return just
			// below.
			didInitializeFrom = 0;

			try
			{
				// In boot mode the four link properties are never set, so SetupDatalinks is not
				// run and the link table is left untouched.
				if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode))
					return ResultInfo.GetSuccessResult();

				// These stay 0 when an element is missing, and ushort.TryParse also yields 0 for
				// unparsable text. A lookup then succeeds only if the parameter set happens to
				// hold key 0.
				ushort configToNetLinks = 0;
				ushort actualToNetLinks = 0;
				ushort configFromNetLinks = 0;
				ushort actualFromNetLinks = 0;

				foreach (XmlNode childNode in loadNode.ChildNodes)
				{
					switch (childNode.Name)
					{
						case "DLsFromNetConfig":
							ushort.TryParse(childNode.InnerText, out configFromNetLinks);
							break;
						case "DLsFromNetActual":
							ushort.TryParse(childNode.InnerText, out actualFromNetLinks);
							break;
						case "DLsToNetConfig":
							ushort.TryParse(childNode.InnerText, out configToNetLinks);
							break;
						case "DLsToNetActual":
							ushort.TryParse(childNode.InnerText, out actualToNetLinks);
							break;
					}
				}

				IDpiParameterClass parameters;

				// If the owner has no parameter class, the four properties keep whatever they
				// already held.
				if (Owner.Data_TryGetValue(out parameters))
				{
					if (parameters.Parameters.ContainsKey(configToNetLinks))
						DLsToNetConfig = parameters.Parameters[configToNetLinks];

					if (parameters.Parameters.ContainsKey(actualToNetLinks))
						DLsToNetActual = parameters.Parameters[actualToNetLinks];

					if (parameters.Parameters.ContainsKey(actualFromNetLinks))
						DLsFromNetActual = parameters.Parameters[actualFromNetLinks];

					if (parameters.Parameters.ContainsKey(configFromNetLinks))
						DLsFromNetConfig = parameters.Parameters[configFromNetLinks];
				}

				// This runs even when some lookups failed, because SetupDatalinks checks each pair
				// for null.
				SetupDatalinks();

				return ResultInfo.GetSuccessResult();
			}
			finally
			{
				// Completion is reported on every exit, including the boot-mode return and any
				// exception.
				progressTask.UpdateCompletion(1, string.Empty);
			}
		}

		/// <summary>
		/// Rebuilds m_datalinks from scratch. Each count is the larger of its from-net and to-net
		/// values. For example, from-config 4 and to-config 6 give ConfiguredLinks 6.
		/// </summary>
		public override ResultInfo SetupDatalinks()
		{
			var result = ResultInfo.GetSuccessResult();

			m_datalinks.Clear();
			m_basicConfiguration.ConfiguredLinks = 0;
			m_basicConfiguration.ActualLinks = 0;
			bool configTopValuesRead = false;

			if ((null != DLsFromNetConfig) &&
				(null != DLsToNetConfig))
			{
				// The byte casts keep only the low 8 bits, so a value of 300 is compared as 44.
				m_basicConfiguration.ConfiguredLinks =
					((byte)DLsFromNetConfig.InternalValue.LastRead.Value_Integer >
					(byte)DLsToNetConfig.InternalValue.LastRead.Value_Integer) ?
					(byte)DLsFromNetConfig.InternalValue.LastRead.Value_Integer :
					(byte)DLsToNetConfig.InternalValue.LastRead.Value_Integer;
				configTopValuesRead = true;
			}

			if ((null != DLsFromNetActual) &&
				(null != DLsToNetActual))
			{
				m_basicConfiguration.ActualLinks =
					((byte)DLsFromNetActual.InternalValue.LastRead.Value_Integer >
					(byte)DLsToNetActual.InternalValue.LastRead.Value_Integer) ?
					(byte)DLsFromNetActual.InternalValue.LastRead.Value_Integer :
					(byte)DLsToNetActual.InternalValue.LastRead.Value_Integer;
			}

			// Without a virtual host module the link table stays empty, and only the counts read
			// from the top-level parameters are set.
			Module hostModule = Port.Virtual;

			if (!object.ReferenceEquals(hostModule, null))
			{
				int activeDatalink = 0;
				var decoratedDatalinks = new Dictionary<int, ValuePair<string, DpiBasicCommDatalink>>();
				IDpiParameterClass parameters;

				if (hostModule.Data_TryGetValue(out parameters))
				{
					// Index i reads parameter i as the from-net link and parameter i+16 as the
					// to-net link, so i=3 reads parameters 3 and 19.
					for (ushort i = 1; i <= 16; i++)
					{
						IDpiParameterInstance fromNet;
						parameters.Parameters.TryGetValue(i, out fromNet);
						ushort j = i; 
						j += 16;
						IDpiParameterInstance toNet;
						parameters.Parameters.TryGetValue(j, out toNet);

						if (null != fromNet)
						{
							// A scaled value of 0 counts as no link. Any nonzero value sets
							// activeDatalink to i, so after the loop it holds the highest index
							// with a link.
							if (fromNet.ScaledValue.LastRead.Value_Integer == 0)
								// This link is defined in the drive, but may be blank in the host.
								fromNet = null;
							else
								activeDatalink = i;
						}

						if (null != toNet)
						{
							if (toNet.ScaledValue.LastRead.Value_Integer == 0)
								// This link is defined in the drive, but may be blank in the host.
								toNet = null;
							else
								activeDatalink = i;
						}

						// All sixteen entries are added even when both links are null. Such links
						// show DefaultDisabledText on both sides.
						decoratedDatalinks.Add(i, new ValuePair<string, DpiBasicCommDatalink>(i.ToString(), new DpiBasicCommDatalink()
						{
							Enabled =
										true,
							DatalinkID =
										i.ToString(),
							InID =
										Resources.FromNet,
							InLink =
										fromNet,
							InText =
										(null != fromNet) ? fromNet.ScaledValue.LastRead.Value_String : Resources.DefaultDisabledText,
							OutID =
										Resources.ToNet,
							OutLink =
										toNet,
							OutText =
										(null != toNet) ? toNet.ScaledValue.LastRead.Value_String : Resources.DefaultDisabledText
						}));
					}

					// Configured values read from the device take precedence. For example, if only
					// parameters 1, 2 and 18 are nonzero and no config parameters were found,
					// activeDatalink is 2, ConfiguredLinks becomes 2, and links 1–2 are enabled.
					if (configTopValuesRead)
					{
						activeDatalink = m_basicConfiguration.ConfiguredLinks;
					}
					else
					{
						m_basicConfiguration.ConfiguredLinks = (byte)activeDatalink;
					}

					foreach (KeyValuePair<int, ValuePair<string, DpiBasicCommDatalink>> pair in decoratedDatalinks)
					{
						pair.Value.Value2.Enabled = pair.Key <= activeDatalink;

						// Pads single digits with a zero so that keys for links 1–9 have the same
						// width as 10–16, giving keys such as "03" and "12".
						string key = (pair.Key >= 10) ? pair.Value.Value1 : "0" + pair.Value.Value1;
						m_datalinks.Add(key, pair.Value.Value2);
					}
				}
			}

			return result;
		}

		protected override CacheableObject CloneWithoutData()
		{
			return new DpiSICommDatalinks();
		}
	}

	/// <summary>
	/// This class represents the Host Datalinks
	/// </summary>
	internal class DpiHostDatalinks : DpiModuleData, IDpiHostDatalinks
	{
		internal const string IDpiHostDatalinksGuid = "15D8E480-7B05-498F-A041-15DF7E41454B";

		#region Fields
		/// <summary>
		/// Keyed by each datalink's marker character, as set from the first XML attribute.
		/// </summary>
		private Dictionary<char, IDpiDatalink> m_datalinks;
		#endregion

		public DpiHostDatalinks() : base(new System.Guid(IDpiHostDatalinksGuid))
		{
			m_datalinks = new Dictionary<char, IDpiDatalink>();
			IsSIHost = false;
			UseLink = false;
		}

		protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{
			didInitializeFrom = 0;

			try
			{
				if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode))
					return ResultInfo.GetSuccessResult();

				foreach (XmlNode childNode in loadNode.ChildNodes)
				{
					if (childNode.Name == Resources.Datalink)
					{
						IDpiDatalink dataLink = ParseXmlDatalinkInfo(childNode);

						if (!object.ReferenceEquals(dataLink, null))
						{
							// Dictionary.Add throws if two Datalink elements share a character.
							// Several elements with no parsable attribute would all keep the
							// default '\0' and collide in the same way.
							m_datalinks.Add(dataLink.Character, dataLink);
						}
					}
					else if (childNode.Name == "SIHost")
					{
						bool isSIHost = false;

						// Unparsable text leaves the flag at its previous value, which is false
						// from the constructor.
						if (bool.TryParse(childNode.InnerText, out isSIHost))
							IsSIHost = isSIHost;
					}
					else if (childNode.Name == "UseLink")
					{
						bool useLink = false;

						if (bool.TryParse(childNode.InnerText, out useLink))
							UseLink = useLink;

					}
				}

				return ResultInfo.GetSuccessResult();
			}
			finally
			{
				progressTask.UpdateCompletion(1, string.Empty);
			}
		}

		/// <summary>
		/// Reads the first attribute, whatever its name, as a single character; a value longer than
		/// one character leaves the default. Returns null only when the owner has no parameter
		/// class, and the caller skips null results.
		/// </summary>
		private DpiDatalink ParseXmlDatalinkInfo(XmlNode xmlData)
		{
			var retVal = new DpiDatalink();

			if (xmlData.Attributes.Count > 0)
			{
				char parsedData;

				if (char.TryParse(xmlData.Attributes[0].Value, out parsedData))
					retVal.Character = parsedData;
			}

			IDpiParameterClass parameters;

			if (!Owner.Data_TryGetValue(out parameters))
				return null;

			foreach (XmlNode childNode in xmlData.ChildNodes)
			{
				switch (childNode.Name)
				{
					case "In1":
						// `number` is declared in the first case and reused by the others, since
						// all cases share one scope. Each case assigns it with TryParse before
						// reading it. An unknown parameter number leaves that property null.
						ushort number;
						ushort.TryParse(childNode.InnerText, out number);

						if (parameters.Parameters.ContainsKey(number))
							retVal.In1 = parameters.Parameters[number];

						break;
					case "In2":
						ushort.TryParse(childNode.InnerText, out number);

						if (parameters.Parameters.ContainsKey(number))
							retVal.In2 = parameters.Parameters[number];

						break;
					case "Out1":
						ushort.TryParse(childNode.InnerText, out number);

						if (parameters.Parameters.ContainsKey(number))
							retVal.Out1 = parameters.Parameters[number];

						break;
					case "Out2":
						ushort.TryParse(childNode.InnerText, out number);

						if (parameters.Parameters.ContainsKey(number))
							retVal.Out2 = parameters.Parameters[number];

						break;
				}
			}

			return retVal;
		}

		protected override CacheableObject CloneWithoutData()
		{
			return new DpiHostDatalinks();
		}

		/// <summary>
		/// Returns the live dictionary, so callers see and share the same instance.
		/// </summary>
		public Dictionary<char, IDpiDatalink> DataLinks
		{
			get
			{
				return m_datalinks;
			}
		}

		/// <summary>
		/// Indicates whether the Scanport device is connected to an SI device
		/// </summary>
		public bool IsSIHost { get; private set; }

		/// <summary>
		/// Set only from a "UseLink" element whose text parses as a bool; otherwise it stays false.
		/// </summary>
		public bool UseLink { get; private set; }

		internal static readonly ILog logger = LogManager.GetLogger(typeof(DpiHostDatalinks));
	}

	/// <summary>
	/// Plain holder filled by DpiHostDatalinks.ParseXmlDatalinkInfo; its setters are internal to
	/// this assembly.
	/// </summary>
	internal class DpiDatalink : IDpiDatalink
	{
		/// <summary>
		/// The Paramter instance that holds the information about this Datalink Incoming data
		/// </summary>
		public IDpiParameterInstance In1 { get; internal set; }

		public IDpiParameterInstance In2 { get; internal set; }

		/// <summary>
		/// The Paramter instance that holds the information about this Datalink Outgoing data
		/// </summary>
		public IDpiParameterInstance Out1 { get; internal set; }

		public IDpiParameterInstance Out2 { get; internal set; }

		/// <summary>
		/// The character used to mark this datalink as I/0
		/// </summary>
		public char Character { get; internal set; }
	}
}
