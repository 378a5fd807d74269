/*
 * Gathers the network I/O view of a DPI module. InitializeDpi creates the reference, feedback,
 * device-active, command, status, control-bar and reference/feedback definition objects, fetches
 * the peripheral-port class from the owner, and initializes the objects that take an Initialize
 * call. It then reads SpeedReference and RunStatusMask from the XML load node. Afterwards,
 * UpdateLastRead stores received status and feedback and appends a changing-value record for each,
 * while UpdateLastWritten records the command word and reference just sent; both lock this
 * instance. CommonStatusTexts fills its lookup lazily from the connected module's diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="")]
	internal class DpiNetworkIo : DpiModuleData, IDpiNetworkIo
	{
		/// <summary>
		/// Passed to the base constructor to identify this kind of module data.
		/// </summary>
		internal const string IDpiNetworkIoGuid = "4E9FA647-C73A-40c3-BFC6-5A0A07935B99";
		private IDpiPeripheralPortClass m_peripheralPorts;
		private DpiReference m_reference;
		private DpiFeedback m_feedback;
		private DpiDeviceActive m_deviceActive;
		private DpiCommandBits m_commandBits;
		private DpiStatusBits m_statusBits;
		private DpiCommonStatusBits m_commonStatusBits;
		private SortedList<uint, IList<string>> _commonStatusTexts;
		/// <summary>
		/// Created once in the constructor over _commonStatusTexts, and it is what
		/// CommonStatusTexts returns.
		/// </summary>
		private ReadOnlyDictionary<uint, IList<string>> _roCommonStatusTexts;
		private DpiControlBar m_controlBar;
		private DpiUsedRefFdbkDef m_usedRefFdbkDef;
		private DpiDpiRefFdbkDef m_dpiRefFdbkDef;
		private DpiSiRefFdbkDef m_siRefFdbkDef;
		private static readonly ILog logger = LogManager.GetLogger(typeof(DpiNetworkIo));

		/// <summary>
		/// Stays 0 unless the load node holds a RunStatusMask element that parses.
		/// </summary>
		public uint RunStatusMask { get; private set; }

		public DpiNetworkIo()
			: base(new Guid(IDpiNetworkIoGuid))
		{
			_commonStatusTexts = new SortedList<uint, IList<string>>();
			_roCommonStatusTexts = new ReadOnlyDictionary<uint, IList<string>>(_commonStatusTexts);
		}

		protected override CacheableObject CloneWithoutData()
		{
			// The clone is a fresh instance with no sub-objects; these are created only by
			// InitializeDpi.
			return new DpiNetworkIo();
		}

		protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{
			// Reported as NotImplemented whatever happens below.
			didInitializeFrom = InitializeFrom.NotImplemented;
			try
			{
				m_reference = new DpiReference(this);
				m_feedback = new DpiFeedback(this);
				m_deviceActive = new DpiDeviceActive(this);
				m_commandBits = new DpiCommandBits(this);
				m_statusBits = new DpiStatusBits(this);
				m_commonStatusBits = new DpiCommonStatusBits(this);
				m_controlBar = new DpiControlBar(this);
				m_usedRefFdbkDef = new DpiUsedRefFdbkDef(this);
				m_dpiRefFdbkDef = new DpiDpiRefFdbkDef(this);
				m_siRefFdbkDef = new DpiSiRefFdbkDef(this);

				// Fetched before the Initialize calls, because the three reference/feedback
				// definitions are initialized with it.
				m_peripheralPorts = Owner.Data_GetValue<IDpiPeripheralPortClass>();

				m_commandBits.Initialize();
				m_reference.Initialize();
				m_usedRefFdbkDef.Initialize(m_peripheralPorts);
				m_dpiRefFdbkDef.Initialize(m_peripheralPorts);
				m_siRefFdbkDef.Initialize(m_peripheralPorts);
				m_feedback.Initialize();
                foreach (XmlNode node in loadNode.ChildNodes)
                {
                    // If several SpeedReference elements appear, the last one wins.
                    if (node.Name == "SpeedReference")
                    {
                        // Written as for the host I/O: the parameter, and the value it takes for each port.
                        SpeedReference = new DpiSpeedReference(node);
                    }
                    // Example: "0x1F" has its prefix removed (matched case-insensitively) and "1F"
                    // is parsed as hex, giving 31. "31" is parsed as decimal, also 31. Text such
                    // as "-1" or "abc" fails to parse and leaves the previous value.
                    if (node.Name == "RunStatusMask")
                    {
                        uint val;
                        if (node.InnerText.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                        {
                            if (UInt32.TryParse(node.InnerText.Substring(2), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
                            {
                                RunStatusMask = val;
                            }
                        }
                        else
                        {
                            if (UInt32.TryParse(node.InnerText, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                            {
                                RunStatusMask = val;
                            }
                        }
                    }
                }
			}
			finally
			{
				// Progress is marked complete even when an exception escapes; the exception still
				// propagates, so success is returned only on a normal exit.
				progressTask.UpdateCompletion(1, string.Empty);
			}
			return ResultInfo.GetSuccessResult();
		}

		internal void GetRefFdbkInformation(out ReferenceAndFeedbackInformation refFdbkInfo, out SIReferenceAndFeedbackInformation siRefFdbkInfo)
		{
			// Both outputs use an "as" cast on the same Value_Data, so whichever does not match
			// its runtime type is null, and both are null if neither matches.
			var data = m_usedRefFdbkDef.LastReadData;
			refFdbkInfo = data.Value_Data as ReferenceAndFeedbackInformation;
			siRefFdbkInfo = data.Value_Data as SIReferenceAndFeedbackInformation;
		}

		internal void UpdateLastRead(StatusFeedback data, DateTime timestamp, List<DataChangingDatum> read)
		{
			// Locking this instance keeps these updates and UpdateLastWritten from interleaving.
			lock (this)
			{
				// The status word feeds both the status bits and the device-active value.
				m_statusBits.UpdateLastRead(data.Status, timestamp);
				m_feedback.UpdateLastRead(data.Feedback, timestamp);
				m_deviceActive.UpdateLastRead(data.Status, timestamp);
				// Records are appended in a fixed order: status bits, internal feedback, scaled
				// feedback, device active, each with a success result.
				read.Add(new DataChangingDatum(m_statusBits.LastRead, m_statusBits, ResultInfo.GetSuccessResult()));
				read.Add(new DataChangingDatum(m_feedback.InternalValue.LastRead, m_feedback.InternalValue, ResultInfo.GetSuccessResult()));
				read.Add(new DataChangingDatum(m_feedback.ScaledValue.LastRead, m_feedback.ScaledValue, ResultInfo.GetSuccessResult()));
				read.Add(new DataChangingDatum(m_deviceActive.LastRead, m_deviceActive, ResultInfo.GetSuccessResult()));
			}
		}

		internal void UpdateLastWritten(CommandReference data)
		{
			lock (this)
			{
				// One timestamp is shared by the command and reference so they stay paired.
				var nowTime = DateTime.UtcNow;
				m_commandBits.UpdateLastWritten(data.Command.Value, nowTime);
				m_reference.UpdateLastWritten(data.Reference.Value, nowTime);
			}
		}

		public bool IsSupported
		{
			// Requires InitializeDpi to have run, since m_peripheralPorts is set there.
			get { return m_peripheralPorts.IsSupported; }
		}

		public IDpiStatusBits StatusBits
		{
			[DebuggerStepThrough]
			get { return m_statusBits; }
		}

		public IDpiCommonStatusBits CommonStatusBits
		{
			[DebuggerStepThrough]
			get { return m_commonStatusBits; }
		}

		public ReadOnlyDictionary<uint, IList<string>> CommonStatusTexts
		{
			get
			{
				IDpiDiagnosticClass diagClass;
				// Filled only while the table is empty and the connected module has a diagnostic
				// class; otherwise the empty table is returned and the attempt repeats on the next
				// call.
				if (_commonStatusTexts.Count == 0 && Node.ConnectedModule.IsNotNull() && Node.ConnectedModule.Data_TryGetValue<IDpiDiagnosticClass>(out diagClass))
				{
					foreach (var enumValue in (diagClass.Items[4] as IDpiBasicParameterItemBit).EnumValues)
					{
						// The enum key is a bit position turned into a mask: key 3 gives 8, and
						// key 31 gives 0x80000000 after the cast. The list holds the same text
						// twice.
						_commonStatusTexts.Add((uint)(1 << enumValue.Key), new List<string> { enumValue.Value, enumValue.Value });
					}
				}
				return _roCommonStatusTexts;
			}
		}

		public IDpiCommandBits CommandBits
		{
			[DebuggerStepThrough]
			get { return m_commandBits; }
		}

		public bool IsSI
		{
			get
			{
				// False without a node or a port for the connected module, and true only when that
				// port's Virtual is set.
				if (Object.ReferenceEquals(Node, null))
					return false;
				bool isMaster;
				var port = Node.GetPort(Node.ConnectedModule, out isMaster);
				if (Object.ReferenceEquals(port, null))
					return false;
				return port.Virtual != null;
			}
		}

		public IDpiDeviceActive DeviceActive
		{
			[DebuggerStepThrough]
			get { return m_deviceActive; }
		}

		public IDpiFeedback Feedback
		{
			[DebuggerStepThrough]
			get { return m_feedback; }
		}

		public IDpiReference Reference
		{
			[DebuggerStepThrough]
			get { return m_reference; }
		}

		public IDpiUsedRefFdbkDef RefFdbkDefinition
		{
			[DebuggerStepThrough]
			get { return m_usedRefFdbkDef; }
		}

		public IDpiDpiRefFdbkDef DpiRefFdbkDefinition
		{
			[DebuggerStepThrough]
			get { return m_dpiRefFdbkDef; }
		}

		public IDpiSiRefFdbkDef SiRefFdbkDefinition
		{
			[DebuggerStepThrough]
			get { return m_siRefFdbkDef; }
		}

		/// <summary>
		/// Remains null unless the load node has a SpeedReference element.
		/// </summary>
		public IDpiSpeedReference SpeedReference { get; private set; }

		public IDpiControlBar ControlBar
		{
			[DebuggerStepThrough]
			get { return m_controlBar; }
		}
	}
}
