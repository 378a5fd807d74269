/*
 * Collects the numeric codes a CIP messaging layer works with: service request codes, general and
 * extended error codes, link error codes, payload framing sizes, transfer packet types, a send
 * timeout and port type numbers. They are held as constants on a sealed class that keeps no state.
 * One static helper builds a hexadecimal device key from identity values. A flags enum, read
 * through an extension class, splits the identity status word into its configured bit, its fault
 * bits and its extended device status field. Callers read the values directly, and no call order
 * is needed.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface
{
	#region CIP Standard
	[Serializable]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public sealed class CIPStandard
	{
		#region CIP Services
		public const int CIPSVC_GETATTRALL_REQ			= 0x01;
		public const int CIPSVC_SETATTRALL_REQ			= 0x02;
		public const int CIPSVC_RESET_REQ				= 0x05;
		public const int CIPSVC_START_REQ				= 0x06;
		public const int CIPSVC_STOP_REQ				= 0x07;
		public const int CIPSVC_CREATE_REQ				= 0x08;
		public const int CIPSVC_DELETE_REQ				= 0x09;
		public const int CIPSVC_APPLY_REQ				= 0x0D;
		public const int CIPSVC_GETATTRIBUTE_REQ		= 0x0E;
		public const int CIPSVC_SETATTRIBUTE_REQ		= 0x10;
		public const int CIPSVC_FINDNEXTOBJ_REQ			= 0x11;
		public const int CIPSVC_ERRRSP_REQ				= 0x14;
		public const int CIPSVC_RESTORE_REQ				= 0x15;
		public const int CIPSVC_SAVE_REQ				= 0x16;
		public const int CIPSVC_NOOP_REQ				= 0x17;
		public const int CIPSVC_GETMEMBER_REQ			= 0x18;
		public const int CIPSVC_SETMEMBER_REQ			= 0x19;
		public const int CIPSVC_INSERT_REQ				= 0x1A;
		public const int CIPSVC_REMOVE_REQ				= 0x1B;
		public const int CIPSVC_INITIATEUPLOAD			= 0x4B;
		public const int CIPSVC_INITIATEDOWNLOAD		= 0x4C;
		public const int CIPSVC_UPLOADTRANSFER			= 0x4F;
		public const int CIPSVC_DOWNLOADTRANSFER		= 0x50;
		#endregion

		#region CIP Services
		/// <summary>
		/// Typed ushort, unlike the int service codes above, so it fits where an attribute number
		/// is a UInt16, such as the attribute held by CIPServiceCommandBase.
		/// </summary>
		public const ushort CIPSVC_INVALID_ATRIBUTE		= 0xFFFF;
		#endregion

		#region CIP Errors
		public const int CIPERR_SUCCESS					= 0x00;
		public const int CIPERR_RESOURCE_UNAVAILABLE	= 0x02;
		public const int CIPERR_PATH_SEGMENT			= 0x04;
		public const int CIPERR_PATH_DESTINATION		= 0x05;
		public const int CIPERR_SVC_NOT_SUPPORTED		= 0x08;
		public const int CIPERR_INV_ATTR_VALUE			= 0x09;
		public const int CIPERR_ATTR_NOT_SETTABLE		= 0x0E;
		public const int CIPERR_PRIVILEGE_VIOLATION		= 0x0F;
		public const int CIPERR_REPLY_TOO_LARGE			= 0x11;
		public const int CIPERR_NOT_ENOUGH_DATA			= 0x13;
		public const int CIPERR_ATTR_NOT_SUPPORTED      = 0x14;
		public const int CIPERR_TOO_MUCH_DATA			= 0x15;
		public const int CIPERR_OBJ_DOES_NOT_EXIST      = 0x16;
		public const int CIPERR_NO_ATTR_DATA			= 0x18;
		public const int CIPERR_STORE_OPERATION_FAILED	= 0x19;
		public const int CIPERR_INVALID_PARAM			= 0x20;
		/// <summary>
		/// Listed last although its value, 0x0B, falls between 0x09 and 0x0E; the order inside the
		/// region has no effect on the values.
		/// </summary>
		public const int CIPERR_ALREADY_IN_REQ_VALUE	= 0x0B;
		#endregion

		#region CIP Extended Errors
		public const byte CIPEXERR_DEFAULT				= 0x00;
		#endregion

		#region CIP Error Data Response Offsets
		public const int CIPEXERR_RESPONSE_DATA_OFFSET	= 0x00;
		#endregion

		#region LinX Errors
		public const int LINXERR_TIMEOUT				= 0x12;
		public const int LINXERR_CONN_LOST				= 0x91;
		#endregion

		#region CIP Payloads Indices
		public const int PAYLOAD_PREAMBLE_LEN			= 2;
		public const int PAYLOAD_CHECKSUM_LEN			= 2;
		/// <summary>
		/// Written as a literal equal to preamble 2 plus checksum 2, so changing either of those
		/// lengths does not change this one.
		/// </summary>
		public const int PAYLOAD_OVERHEAD_LEN			= 4;

		public const int PAYLOAD_INITUPLOAD_LEN			= 5;
		public const int PAYLOAD_INITDOWNLOAD_LEN		= 7;
		public const int PAYLOAD_DOWNLOADTRANSFER_LEN	= 1;

		/// <summary>
		/// The five packet types are distinct values, not bits to combine: FIRST (0x00) OR LAST
		/// (0x02) gives 0x02, which reads as LAST alone, so a transfer that fits in one packet uses
		/// its own code, 0x04.
		/// </summary>
		public const byte TRANSFER_TYPE_FIRST_PACKET	   = 0x00;
		public const byte TRANSFER_TYPE_MIDDLE_PACKET	   = 0x01;
		public const byte TRANSFER_TYPE_LAST_PACKET		   = 0x02;
		public const byte TRANSFER_TYPE_ABORT			   = 0x03;
		public const byte TRANSFER_TYPE_FIRST_AND_LASTPACKET = 0x04;

		public const int MAX_PAYLOAD_LEN				= 128;
		/// <summary>
		/// Derived as 128 - 4 = 124 bytes of object data per payload, and it follows
		/// MAX_PAYLOAD_LEN and PAYLOAD_OVERHEAD_LEN if either changes.
		/// </summary>
		public const int MAX_OBJDATA_LEN				= MAX_PAYLOAD_LEN - PAYLOAD_OVERHEAD_LEN;
		#endregion

		#region CIP Communications
		public const uint DEFAULT_SEND_MESSAGE_TIMEOUT	= 15000;
		#endregion

		#region Device KeyFormat
		public static string GenerateDeviceKey(ushort vendorID, ushort prodType, ushort prodCode, ushort majorRev)
		{
			// Concatenates the four values as uppercase hex with no separators, for example 1,
			// 0x0C, 0x2A, 3 gives "0001000C002A03". Each ushort fits in X4's four digits, but X2
			// only sets a minimum width, so a majorRev above 0xFF adds digits and lengthens the
			// key beyond 14 characters.
			return String.Format("{0:X4}{1:X4}{2:X4}{3:X2}", vendorID, prodType, prodCode, majorRev);
		}
		#endregion

		#region Port Types
		/// <summary>
		/// Port numbers fall into two runs, 0 to 13 and 100 to 107, with nothing defined between
		/// them.
		/// </summary>
		public sealed class CIPPortTypes
		{
			public const int End_Node = 0;
			public const int ICP = 1;
			public const int ControlNet = 2;
			public const int ControlNet_Redundant = 3;
			public const int Ethernet_TCPIP = 4;
			public const int DeviceNet = 5;
			public const int Remote_IO_Scanner_1771 = 6;
			public const int Remote_IO_Adapter_1771 = 7;
			public const int Data_Highway_Plus_ = 8;
			public const int RS_232_422_DF1_Point_to_Point_Full_Duplex = 9;
			public const int RS_232_422_DF1_Master_Half_Duplex = 10;
			public const int RS_232_422_DF1_Slave_Half_Duplex = 11;
			public const int RS_232_422_User = 12;	// User defined protocol, may be any of the above, or something completely different.
			public const int Backup_Communication = 13;

			public const int Virtual_Backplane = 100;
			public const int DH = 101;
			public const int DH485 = 102;
			public const int CompactBus = 103;
			public const int DPI_SCANport = 104;
			public const int DF1_Radio_Modem_Protocol = 105;
			public const int HART_Network = 106;
			public const int USB_Port = 107;
		}
		#endregion

		/// <summary>
		/// Bits 0 and 2 are single flags and bits 8 to 11 are fault flags. Bits 4 to 7 instead hold
		/// one 4-bit number, so the Eds values are field contents rather than flags.
		/// EdsSelfTestOrUnknown is 0, and masking with it is always 0. Compare the EDS() result
		/// with == instead, as 0x0064 &amp; EdsMask gives 0x0060, which equals EdsIORun.
		/// </summary>
		[Flags]
		public enum CIPIdentityStatus : ushort
		{
			Owned                       = ( 1 << 0 ),
			Configured                  = ( 1 << 2 ),
			ExtendedDeviceStatusMask    = ( 0x0F << 4 ),
			EdsMask                     = ExtendedDeviceStatusMask,
			EdsSelfTestOrUnknown        = ( 0x00 << 4 ),
			EdsFirmwareUpdating         = ( 0x01 << 4 ),
			EdsFaultedIO                = ( 0x02 << 4 ),
			EdsNoIO                     = ( 0x03 << 4 ),
			EdsBadNonVolatileConfiguration = ( 0x04 << 4 ),
			EdsMajorFault               = ( 0x05 << 4 ),
			EdsIORun                    = ( 0x06 << 4 ),
			EdsIOIdle                   = ( 0x07 << 4 ),
			MinorRecoverableFault       = ( 1 << 8 ),
			MinorUnrecoverableFault     = ( 1 << 9 ),
			MajorRecoverableFault       = ( 1 << 10 ),
			MajorUnrecoverableFault     = ( 1 << 11 ),
			MinorFaultMask              = (MinorRecoverableFault |
					                       MinorUnrecoverableFault),
			MajorFaultMask              = (MajorRecoverableFault |
					                       MajorUnrecoverableFault),
			RecoverableFaultMask        = (MajorRecoverableFault |
					                       MinorRecoverableFault),
			UnrecoverableFaultMask      = (MinorUnrecoverableFault |
					                       MajorUnrecoverableFault),
			AnyFaultMask                = (MinorRecoverableFault   |
					                       MinorUnrecoverableFault |
					                       MajorRecoverableFault   |
					                       MajorUnrecoverableFault),
			/// <summary>
			/// Default equals Configured, 0x0004, with no owner, no fault bits and an extended
			/// status of 0.
			/// </summary>
			Default                     = Configured,
			ReservedBits                = ((1<<1) | (1<<3) | (1<<12) | (1<<13) | (1<<14) | (1<<15)),
		}

	}
	#endregion

	#region extension
	/// <summary>
	/// Each predicate ANDs the status with one bit or mask and returns true if any resulting bit is
	/// set. For 0x0300, both minor fault bits are set, so IsFaulted, HasMinorFault,
	/// HasRecoverableFault and HasUnrecoverableFault are true and HasMajorFault is false.
	/// </summary>
	public static class CIPIdentityStatusExtensions
	{
		public static bool IsConfigured( this CIPStandard.CIPIdentityStatus status )
		{
			return 0 != ( status & CIPStandard.CIPIdentityStatus.Configured );
		}

		public static bool IsFaulted( this CIPStandard.CIPIdentityStatus status )
		{
			return 0 != ( status & CIPStandard.CIPIdentityStatus.AnyFaultMask );
		}


		public static bool HasMajorFault( this CIPStandard.CIPIdentityStatus status )
		{
			return 0 != ( status & CIPStandard.CIPIdentityStatus.MajorFaultMask );
		}

		public static bool HasMinorFault( this CIPStandard.CIPIdentityStatus status )
		{
			return 0 != ( status & CIPStandard.CIPIdentityStatus.MinorFaultMask );
		}

		public static bool HasRecoverableFault( this CIPStandard.CIPIdentityStatus status )
		{
			return 0 != ( status & CIPStandard.CIPIdentityStatus.RecoverableFaultMask);
		}

		public static bool HasUnrecoverableFault( this CIPStandard.CIPIdentityStatus status )
		{
			return 0 != ( status & CIPStandard.CIPIdentityStatus.UnrecoverableFaultMask );
		}

		/// <summary>
		/// Returns the field still shifted into bits 4 to 7, not as a number 0 to 7, so the result
		/// compares directly with the Eds members.
		/// </summary>
		public static CIPStandard.CIPIdentityStatus EDS(
			this CIPStandard.CIPIdentityStatus status )
		{
			return ( status & CIPStandard.CIPIdentityStatus.EdsMask );
		}
	}
	#endregion
}
