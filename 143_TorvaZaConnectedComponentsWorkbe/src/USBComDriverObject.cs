namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
	using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
	using TorvaZa.ConnectedComponentsWorkbench.Utilities;

	/// <summary>
	/// USB Driver Object Attributes class for Display in Details form.
	/// </summary>
	[Serializable]
	[TypeVersion("1.0")]
	public class USBComDriverObject : CIPObject
	{
		/// <summary>
		/// Defaults shown before any reply is parsed: logical address 0xFF, ready, enabled, full
		/// speed, slave mode, with zeroed counters and no diagnostic bytes.
		/// </summary>
		public USBComDriverObject()
			: base(826, 1)
		{
			this.LogicalAddress = 0xFF;
			this.State = eState.Ready;
			this.Suspend = false;
			this.Status = eStatus.Enabled;
			this.BusSpeed = eBus_Speed.Full_Speed;
			this.OTGSupport = false;
			this.Mode = eMode.Slave_Mode;

			// The interface counter length starts at 24, the only value FromPacket accepts, so a
			// fresh object compares equal to a parsed one on this field.
			this.m_stCIPInterfaceCounters.Length = eCIPIntf_Len._default;
			this.m_stCIPInterfaceCounters.Rx_Good_Counter = 0;
			this.m_stCIPInterfaceCounters.Rx_Bad_Counter = 0;
			this.m_stCIPInterfaceCounters.Rx_Dropped_Counter = 0;
			this.m_stCIPInterfaceCounters.Tx_Good_Counter = 0;
			this.m_stCIPInterfaceCounters.Tx_Retry_Counter = 0;
			this.m_stCIPInterfaceCounters.Tx_Dropped_Counter = 0;

			this.m_stUSBMediaCounnters.Type = eUSBMedia_cnt_Type.Undefined;
			this.m_stUSBMediaCounnters.Length = 0;
			this.m_stUSBMediaCounnters.DiagnosticCounters = null;
		}
		[TypeConverter(typeof(HexTypeConverter))]
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public byte LogicalAddress { get; set; }
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public eState State { get; set; }
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public bool Suspend { get; set; }
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public eStatus Status { get; set; }
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public eBus_Speed BusSpeed { get; set; }
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public bool OTGSupport { get; set; }
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[ReadOnly(true)]
		public eMode Mode { get; set; }

		public enum eState : byte
		{
			Iinitializing = 0,
			Fault,
			Initialized,
			Configured,
			Ready,
			// Added for 136: the names its callers read for the states above.
			configured = Configured,
			initialized = Initialized,
			initializing = Iinitializing,
			ready = Ready,
		}
		public enum eStatus : byte
		{
			Enabled = 0,
			Disabled = 1,
			// Added for 136 (names its callers read): the state the USB page writes for a port the user disabled.
			UserDisabled = Disabled,
			enabled = Enabled,
			disabled = Disabled,
		}
		public enum eBus_Speed : byte
		{
			Low_Speed = 0,
			Full_Speed = 1,
			High_Speed = 2
		}
		public enum eMode : byte
		{
			Slave_Mode = 0,
			Host_Mode = 1,
			// Added for 136: the names its callers read for the modes above.
			Slave = Slave_Mode,
			Host = Host_Mode,
		}
		[Serializable]
		[ReadOnly(true)]
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		public struct _CIPInterfaceCounters
		{
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			public eCIPIntf_Len Length { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			[TypeConverter(typeof(HexTypeConverter))]
			public UInt32 Rx_Good_Counter { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			[TypeConverter(typeof(HexTypeConverter))]
			public UInt32 Rx_Bad_Counter { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			[TypeConverter(typeof(HexTypeConverter))]
			public UInt32 Rx_Dropped_Counter { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			[TypeConverter(typeof(HexTypeConverter))]
			public UInt32 Tx_Good_Counter { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			[TypeConverter(typeof(HexTypeConverter))]
			public UInt32 Tx_Retry_Counter { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			[TypeConverter(typeof(HexTypeConverter))]
			public UInt32 Tx_Dropped_Counter { get; set; }

		};

		public enum eCIPIntf_Len : byte
		{
			_default = 24
		};

		[ReadOnly(true)]
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public _CIPInterfaceCounters CIPInterfaceCounters
		{
			get
			{
				return this.m_stCIPInterfaceCounters;
			}
		}

		public enum eUSBMedia_cnt_Type : UInt16
		{
			Undefined = 0,
			Intel_IXP465 = 1
		};

		[Serializable]
		public struct _USB_Media_Counters
		{
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			public eUSBMedia_cnt_Type Type { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			public UInt16 Length { get; set; }
			[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
			[ReadOnly(true)]
			public byte[] DiagnosticCounters { get; set; }
		};

		[ReadOnly(true)]
		[Category(CIPObjectConstants.CATEGORY_USBDRIVER)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public _USB_Media_Counters USBMediaCounters
		{
			get
			{
				return this.m_stUSBMediaCounnters;
			}
		}
		public _CIPInterfaceCounters m_stCIPInterfaceCounters;
		public _USB_Media_Counters m_stUSBMediaCounnters;

		/// <summary>
		/// Gets the Guid
		/// </summary>
		/// <returns>guid value</returns>
		public override Guid GetGuid()
		{
			return SuperTDBConstants.GUID_USB;
		}

		/// <summary>
		/// Gets the upload download info.
		/// </summary>
		/// <param name="uploadDownloadType">upload download type</param>
		/// <returns>upload and download info</returns>
		public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
		{
			// Upload always uses a Get. Download is offered only on firmware newer than R7, and
			// only when an object of this class and instance is already in the device; otherwise
			// null means no transfer.
			if (uploadDownloadType == eUploadDownload.Upload)
			{
				return new UploadDownloadInfo(
					eUploadDownload.Upload,
					new List<Guid> { SuperTDBConstants.GUID_Get },
					21);
			}
			else if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev > PPICDConstants.R7_MAJORVERSION
				&& uploadDownloadType == eUploadDownload.Download)
			{
				USBComDriverObject usbComDriverObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_USB, this.CIPInstance()) as USBComDriverObject;
				if (usbComDriverObject != null)
				{
					return new UploadDownloadInfo(
					eUploadDownload.Download,
					new List<Guid> { SuperTDBConstants.GUID_Set },
					21);
				}
				
			}

			return null;
		}

		/// <summary>
		/// This will parse the raw byte array nd create a a CIP Object with all the details.
		/// The corresponding class can defined attributes based on the requirements.
		/// </summary>
		/// <param name="cmd">Get service command raw as received</param>
		/// <param name="data">Data part of the reply packet.</param>
		public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
		{
			/// defensive code: check if data has the mandatory number of variables.
			if (data != null && data.Count() < (int)eRawMemberSize.SIZE)
			{
				throw new IndexOutOfRangeException();
			}

			// Every single-byte field is read at its fixed offset; a byte outside an enum's range
			// is cast without a check and shows as a bare number.
			this.LogicalAddress = data[(int)eRawArrayIndex.LogicalAddress];
			this.State = (eState)data[(int)eRawArrayIndex.State];
			this.Suspend = data[(int)eRawArrayIndex.Suspend] == 0 ? false : true;
			this.Status = (eStatus)data[(int)eRawArrayIndex.Status];
			this.BusSpeed = (eBus_Speed)data[(int)eRawArrayIndex.BusSpeed];
			this.OTGSupport = data[(int)eRawArrayIndex.OTGSupport] == 0 ? false : true;
			this.Mode = (eMode)data[(int)eRawArrayIndex.Mode];

			// The embedded counter length must be exactly 24, otherwise the reply is rejected
			// before any counter is read.
			this.m_stCIPInterfaceCounters.Length = (eCIPIntf_Len)data[(int)eRawArrayIndex.Length];
			if (this.m_stCIPInterfaceCounters.Length != eCIPIntf_Len._default)
			{
				throw new ArgumentOutOfRangeException();
			}

			// BitConverter reads in the machine's byte order, so each counter is taken as four
			// bytes at its offset, low byte first on the usual platform.
			this.m_stCIPInterfaceCounters.Rx_Good_Counter = BitConverter.ToUInt32(data, (int)eRawArrayIndex.Rx_Good_Counter);
			this.m_stCIPInterfaceCounters.Rx_Bad_Counter = BitConverter.ToUInt32(data, (int)eRawArrayIndex.Rx_Bad_Counter);
			this.m_stCIPInterfaceCounters.Rx_Dropped_Counter = BitConverter.ToUInt32(data, (int)eRawArrayIndex.Rx_Dropped_Counter);
			this.m_stCIPInterfaceCounters.Tx_Good_Counter = BitConverter.ToUInt32(data, (int)eRawArrayIndex.Tx_Good_Counter);
			this.m_stCIPInterfaceCounters.Tx_Retry_Counter = BitConverter.ToUInt32(data, (int)eRawArrayIndex.Tx_Retry_Counter);
			this.m_stCIPInterfaceCounters.Tx_Dropped_Counter = BitConverter.ToUInt32(data, (int)eRawArrayIndex.Tx_Dropped_Counter);

			// The media type and the length of the diagnostic block are two-byte values read in
			// the same byte order as the counters.
			this.m_stUSBMediaCounnters.Type = (eUSBMedia_cnt_Type)BitConverter.ToUInt16(data, (int)eRawArrayIndex.Type);
			this.m_stUSBMediaCounnters.Length = BitConverter.ToUInt16(data, (int)eRawArrayIndex.Length46);
			// With a zero length the diagnostic array is left as it was, so an object that parsed
			// an earlier reply keeps its old bytes.
			if (this.m_stUSBMediaCounnters.Length > 0)
			{
				// The reply must end exactly where the diagnostic block ends; for example a length
				// of 10 needs DiagnosticCounters + 10 bytes in total.
				if (data.Count() == ((int)eRawArrayIndex.DiagnosticCounters + this.m_stUSBMediaCounnters.Length))
				{
					this.m_stUSBMediaCounnters.DiagnosticCounters = new byte[this.m_stUSBMediaCounnters.Length];
					Array.Copy(data, (int)eRawArrayIndex.DiagnosticCounters, this.m_stUSBMediaCounnters.DiagnosticCounters, 0, this.m_stUSBMediaCounnters.Length);
				}
				else
				{
					// On a length mismatch the media length and buffer are cleared before
					// throwing, but the fields already read above keep their new values.
					this.m_stUSBMediaCounnters.Length = 0;
					this.m_stUSBMediaCounnters.DiagnosticCounters = null;
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Conversion of USBComDriverObject data to raw data is not supported.
		/// </summary>
		/// <param name="cmd">Set service command raw </param>
		/// <returns>raw data</returns>
		public override byte[] ToPacket(ICIPServiceCommand cmd)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Creates the Set service command using the Action clciked by user
		/// And the CIP current values.
		/// This function detects whcih kinf of Action was clicked and gets a list of services
		/// to be performed.
		/// If new actions are added this needs to be updated.
		/// </summary>
		/// <param name="action">Action clicked by user</param>
		/// <returns>List of services to accomplish it.</returns>
		public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
		{
			// Only a Set action is handled here; every other action falls back to the base
			// conversion.
			if (action == SuperTDBConstants.GUID_Set)
			{
				return this.SetToServiceConversion();
			}
			else
			{
				return base.ActionToServiceConversion(action);
			}
		}

		/// <summary>
		/// This is used by the generic get_attribute_single service and to create
		/// a set service command to save any change to attributes under USBComDriver if any.
		/// </summary>
		/// <returns>List of services to be performed.</returns>
		private List<ICIPServiceCommand> SetToServiceConversion()
		{
			// Only Status is written back; all other attributes are read-only reply values.
			List<ICIPServiceCommand> cmdList = new List<ICIPServiceCommand>();

			/// set Status
			byte[] data = new byte[(int)eRawMemberSize.Status];
			data[0] = (byte)this.Status;
			cmdList.Add(SetAttributeSingle(this.Instance, (byte)eRawMemberIndex.Status, data));

			return cmdList;
		}

		/// <summary>
		/// Get hash code
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// determine whether the specified object is equal to the current object
		/// </summary>
		/// <param name="obj">The specified object</param>
		/// <returns>
		/// true if the specified object is equal to the current object;
		/// otherwise, false.
		/// </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#", Justification = "object cannot be null here since it is called only from compare.")]
		public override bool Equals(Object obj)
		{
			/// If parameter is the same instance return true.
			if (Object.ReferenceEquals(this, obj))
			{
				return true;
			}
			else
			{

				/// If parameter cannot be cast to USBComDriverObject return false.
				USBComDriverObject u = obj as USBComDriverObject;
				if (u == null)
				{
					return false;
				}

				/// Return true if all the items match. 
				else
				{
					// Equality compares the base state, the scalar fields and the interface
					// counters; the media counters are not compared.
					return base.Equals(obj)
						&& this.LogicalAddress == u.LogicalAddress
						&& this.State == u.State
						&& this.Suspend == u.Suspend
						&& this.Status == u.Status
						&& this.BusSpeed == u.BusSpeed
						&& this.OTGSupport == u.OTGSupport
						&& this.Mode == u.Mode
						&& this.CIPInterfaceCounters.Length == u.CIPInterfaceCounters.Length
						&& this.CIPInterfaceCounters.Rx_Good_Counter == u.CIPInterfaceCounters.Rx_Good_Counter
						&& this.CIPInterfaceCounters.Rx_Bad_Counter == u.CIPInterfaceCounters.Rx_Bad_Counter
						&& this.CIPInterfaceCounters.Rx_Dropped_Counter == u.CIPInterfaceCounters.Rx_Dropped_Counter
						&& this.CIPInterfaceCounters.Tx_Good_Counter == u.CIPInterfaceCounters.Tx_Good_Counter
						&& this.CIPInterfaceCounters.Tx_Retry_Counter == u.CIPInterfaceCounters.Tx_Retry_Counter
						&& this.CIPInterfaceCounters.Tx_Dropped_Counter == u.CIPInterfaceCounters.Tx_Dropped_Counter;
				}
			}
		}
	}
}
