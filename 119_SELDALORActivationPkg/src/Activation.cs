/*
 * Wraps the native license-checkout library in FTAStub.dll for managed callers. A caller fills a
 * CheckoutRecord with feature name, version, lock type, finder flags and an optional callback,
 * then passes it to CheckoutLicense. CheckoutLicense asks GetFlexAPIVersion whether the info-style
 * entry point is present and routes to the synced or unsynced path. Each path writes the status,
 * serial, license type and job handle back into the record. All native work goes through the
 * static, replaceable IFlx and FTALoader objects, which every instance and static method shares. A
 * job handle from a successful checkout is later passed to CheckinLicense, GetErrorString,
 * GetErrorInfo or GetFeatureInfoEx, and GetFlexErrorString and GetCustomerErrorString turn numeric
 * status codes into resource text.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SELDALOR.ActivationPkg
{
	/// <summary>
	/// Wrapper for FlexAPI.
	/// </summary>
	public class Activation : IDisposable
	{
		// Import FlexLM wrapper functions from FTAStub.

		#region DllImports

        // Added for PG231002.0.0 - start
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutLicenseNET") ]
        internal static extern Int32 Flex_CheckOutLicenseNET( out IntPtr hJobs, string szFeature, string szFeatureVersion, out Int32 SerialNumber, Int32 LockNew, FLEX_EXITCALL_CALLBACK_STD pFxn, out Int32 LicenseType, Int32 nSuppressFinder, Int32 nSystemType ) ;

        /// <summary>
        /// Info-style checkout: it returns only the status code and writes feature details, license
        /// type and job handle into the pInfo struct passed by ref, rather than through separate
        /// out parameters.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutLicenseInfoNET") ]
        internal static extern Int32 Flex_CheckOutLicenseInfoNET( string szFeature, string szFeatureVersion, Int32 LockNew, FLEX_EXITCALL_CALLBACK_STD pFxn, Int32 nSuppressFinder, Int32 nSystemType, ref ActivationFeatureInfo pInfo) ;

        /// <summary>
        /// Returns the native API version as an unsigned value.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetAPIVersion") ]
        internal static extern uint Flex_GetAPIVersion() ;

		// Added for PG231002.0.0 - end

        [ DllImport( "FTAStub.dll", EntryPoint="IsPersonalized") ]
		internal static extern Int32 IsPersonalized();

        /// <summary>
        /// The personalized checkout pairs differ only in the callback delegate type; both fill the
        /// PersData block passed by ref as well as the usual outputs.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutPers") ]
		internal static extern Int32 Flex_CheckOutPers( out IntPtr hJobs, string szFeature, string szFeatureVersion, out Int32 SerialNumber, Int32 LockNew, FLEX_EXITCALL_CALLBACK pFxn, out Int32 LicenseType, Int32 nSuppressFinder, Int32 nSystemType, ref PersData pPersInfo);

        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutPersNET") ]
		internal static extern Int32 Flex_CheckOutPersNET( out IntPtr hJobs, string szFeature, string szFeatureVersion, out Int32 SerialNumber, Int32 LockNew, FLEX_EXITCALL_CALLBACK_STD pFxn, out Int32 LicenseType, Int32 nSuppressFinder, Int32 nSystemType, ref PersData pPersInfo);

        /// <summary>
        /// Personalized info-style checkout: fills both the ActivationFeatureInfo and the PersData
        /// passed by ref, and returns the status code.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutPersInfo") ]
		internal static extern Int32 Flex_CheckOutPersInfo( string szFeature, string szFeatureVersion, Int32 LockNew, FLEX_EXITCALL_CALLBACK pFxn, Int32 nSuppressFinder, Int32 nSystemType, ref ActivationFeatureInfo pInfo, ref PersData pPersInfo);

        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutPersInfoNET") ]
		internal static extern Int32 Flex_CheckOutPersInfoNET( string szFeature, string szFeatureVersion, Int32 LockNew, FLEX_EXITCALL_CALLBACK_STD pFxn, Int32 nSuppressFinder, Int32 nSystemType, ref ActivationFeatureInfo pInfo, ref PersData pPersInfo);

		////////////////////////////////////////////////////////////////////////////////////
		// Grace Period APIs.
		[ DllImport( "FTAStub.dll", EntryPoint = "Flex_GraceRegHwnd" ) ]
		internal static extern Int32 Flex_GraceRegHwnd( IntPtr hwnd ) ;

        ////////////////////////////////////////////////////////////////////////////////////

        [ DllImport( "FTAStub.dll", EntryPoint="Flex_Unload" ) ]
        internal static extern Int32 Flex_Unload() ;

		/// <summary>
		/// Clears every recorded grace period in the native library and returns its status code.
		/// </summary>
		[ DllImport( "FTAStub.dll", EntryPoint="Flex_GraceClearAllGracePeriods" ) ]
		internal static extern Int32 Flex_GraceClearAllGracePeriods() ;

        /// <summary>
        /// Older checkout form, with no system-type argument and the plain callback delegate.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckOutLicense" ) ]
        internal static extern Int32 Flex_CheckOutLicense( out IntPtr hJobs, string szFeature, string szFeatureVersion, out Int32 SerialNumber, Int32 LockNew, FLEX_EXITCALL_CALLBACK pFxn, out Int32 LicenseType, Int32 nSuppressFinder) ;

        /// <summary>
        /// fKeepConnection is an Int32 flag; CheckinLicense passes 1.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_CheckInLicense" ) ]
        internal static extern void Flex_CheckInLicense( IntPtr hJob, string szFeature, Int32 fKeepConnection) ;

        /// <summary>
        /// Returns the search list as a pointer to native memory through the out parameter, not as
        /// a managed string.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetSearchList" ) ]
        internal static extern Int32 Flex_GetSearchList( out IntPtr szSearchList) ;

        /// <summary>
        /// Returns a native pointer; fSearchAll is passed as an Int32 flag.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetFeatureList" ) ]
        internal static extern IntPtr Flex_GetFeatureList( IntPtr hJob, Int32 fSearchAll) ;

        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetFeatureInfo" ) ]
        internal static extern Int32 Flex_GetFeatureInfo( IntPtr hJob, string szFeature, IntPtr pFeatInfo, IntPtr pVendorcode) ;

        /// <summary>
        /// dwBufLen goes in as the buffer size and comes back changed. GetFeatureInfoEx first calls
        /// with a null buffer to learn how many bytes to allocate.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetFeatureInfoEx" ) ]
        internal static extern Int32 Flex_GetFeatureInfoEx( IntPtr hJob, string szFeature, IntPtr pFeatInfo, ref Int32 dwBufLen) ;

        /// <summary>
        /// Returns a pointer to a native ANSI string, which GetErrorString reads with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetErrorString" ) ]
        internal static extern IntPtr Flex_GetErrorString( IntPtr hJob ) ;

        /// <summary>
        /// Returns a pointer to a native error block that GetErrorInfo copies into LM_ERR_INFO.
        /// </summary>
        [ DllImport( "FTAStub.dll", EntryPoint="Flex_GetErrorInfo" ) ]
        internal static extern IntPtr Flex_GetErrorInfo( IntPtr hJob ) ;

		#endregion // DllImports

		#region Constants, Enumerations and Structures

		////////////////////////////////////////////////////////////////////////////////////////////////////
		//
		#region Constants (internal)

		private const int MAX_FEATURE_LEN = 30 ;
		/// <summary>
		/// These lengths exclude the terminating null. The marshaled fields add 1 when sizing their
		/// fixed buffers, so DATE_LEN 11 gives a 12-character date field.
		/// </summary>
		private const int DATE_LEN = 11 ;
		private const int MAX_VER_LEN = 10 ;
		private const int MAX_SERIAL_LEN = 64 ;

		////////////////////////////////////////////////////////////////////////////////////
		// Vendorcode.
		private const int LM_PUBKEYS = 3 ;
		/// <summary>
		/// Array sizes for the VENDORCODE and LM_VENDORCODE_PUBKEYINFO layouts below.
		/// </summary>
		private const int LM_MAXPUBKEYSIZ = 40 ;
		private const int LM_MAX_BEH_VER = 4 ;
		private const int LM_MAXSIGNS = 4 ;

		#endregion
		//
		////////////////////////////////////////////////////////////////////////////////////////////////////

		#region FLEX_ERRS

		// Flex error codes.
		public enum FLEX_ERRS
		{
			/// <summary>
			/// Values match the native return codes one for one, so raw Int32 results are cast
			/// straight to this enum. 0 is success. 1 (FLEX_DEMO) counts as a successful checkout
			/// only in CheckoutLicenseSyncd.
			/// </summary>
			FLEX_OK					= 0,
			FLEX_DEMO			    = 1,
			FLEX_CHECKOUT_ERR	    = 2,
			FLEX_UNSPEC_ERR		    = 3, 
			FLEX_NEWJOB_ERR  	    = 4, 
			FLEX_BAD_ARG		    = 5, 
			FLEX_NO_JOB			    = 6, 
			FLEX_LOG_FAIL		    = 7, 
			FLEX_NO_NAME		    = 8, 
			FLEX_NO_LICFILE		    = 9, 
			FLEX_NO_SERVER		    = 10, 
			FLEX_MAX_USERS		    = 11, 
			FLEX_NO_FEATURE		    = 12, 
			FLEX_HOST_ERR		    = 13, 
			FLEX_EXPIRED		    = 14, 
			FLEX_SERVERLINES	    = 15, 
			FLEX_BADHOST		    = 16, 
			FLEX_CANTCONNECT		= 17, 
			FLEX_NOSERVSUPP		    = 18, 
			FLEX_SERVBUSY		    = 19, 
			FLEX_OLDVER			    = 20, 
			FLEX_TOOMANY		    = 21, 
			FLEX_NO_ETHER		    = 22,   
			FLEX_NO_READLIC		    = 23, 
			FLEX_TOOEARLY		    = 24, 
			FLEX_CLOCKBAD		    = 25, 
			FLEX_FEAT_EXCLUDE		= 26,
			FLEX_FEAT_NOTINCLUDE	= 27, 
			FLEX_NOSERVRESP		    = 28, 
			FLEX_BADCHECKSUM		= 29,
			FLEX_NONETWORK		    = 30, 
			FLEX_NONETOBORROW   	= 31, 
			FLEX_NOBORROWSUPP		= 32, 
			FLEX_SERVOLDVER		    = 33, 
			FLEX_USER_BASED		    = 34,
			FLEX_MAXLIMIT		    = 35, 
			FLEX_BADSYSDATE		    = 36, 
			FLEX_SERVER_REMOVED	    = 37,
			FLEX_HOSTDOWN		    = 38, 
			FLEX_VENDOR_DOWN		= 39, 
			FLEX_RESVFOROTHERS		= 40,
			FLEX_BORROW_TOOLONG		= 41,
			FLEX_NODONGLE		    = 42, 
			FLEX_SERVER_MAXED_OUT	= 43, 
			FLEX_TSOK_ERR		    = 44, 
			FLEX_NODONGLEDRIVER		= 45, 
			FLEX_BORROW_EXPIRED		= 46, 
			FLEX_BADCODE		    = 47, 
			FLEX_REG_ERR			= 48,
			FLEX_NO_DIAG			= 49,
			FLEX_NO_EVENT			= 50,
			FLEX_ATTR_ERR			= 51,
			FLEX_NO_GOLD_MASTER		= 52,
			FLEX_NO_PERS			= 53,
			FLEX_PERS_ONLY			= 54,
			FLEX_UNPERS				= 55,
			FLEX_GRACE_EXPIRED		= 56,
			FLEX_NO_GRACE_REC		= 57,
			FLEX_GRACE_EXISTS		= 58,
			FLEX_NO_FILE			= 59,
			FLEX_FILE_ERR			= 60,
			FLEX_ENCRYPT_ERR		= 61,
			FLEX_NO_GUI				= 62,
			FLEX_GRACE_EVENT_ERR	= 63,
			FLEX_NO_DISPLAYNAME		= 64,
			FLEX_GRACE_INIT_ERR		= 65,
            /// <summary>
            /// The highest code with its own text in GetFlexErrorString. A raw value outside 0..66
            /// still casts to this enum, but it falls through to the default message.
            /// </summary>
            FLEX_NOT_INITIALIZED    = 66
		} ;

		#endregion	// FLEX_ERRS

		#region FLEX_LICENSE_TYPE

		// flags returned via FlexCheckout output pointer
		[ Flags() ]
		public enum FLEX_LICENSE_TYPE
		{
			/// <summary>
			/// Bit flags that combine. For example, FLEX_TYPE_NORMAL|FLEX_TYPE_PERS is 129.
			/// IsWattlock and IsGracePeriod each test a single bit with a mask.
			/// </summary>
			FLEX_TYPE_NORMAL		= 1,
			FLEX_TYPE_DEMO			= 2,
			FLEX_TYPE_NODELOCK		= 4,
			FLEX_TYPE_FLOATING		= 8,
			FLEX_TYPE_WATTLOCK		= 16,
			FLEX_TYPE_UNPROT		= 32,
			FLEX_TYPE_GOLDMASTER    = 64,
			FLEX_TYPE_PERS          = 128,
			FLEX_TYPE_GRACE_ACT		= 256,
			FLEX_TYPE_GRACE_EXPIRED	= 512
		} ;

		#endregion	// FLEX_LICENSE_TYPE

		#region FLEX_LOCK_TYPE

		public enum FLEX_LOCK_TYPE
		{
			/// <summary>
			/// Cast to Int32 and passed as the LockNew argument of the checkout calls;
			/// CheckoutRecord defaults to FLEX_DUP_HOST (0).
			/// </summary>
			FLEX_DUP_HOST		= 0,
			FLEX_DUP_USER		= 1,
			FLEX_DUP_HOSTUSER	= 2,
			FLEX_DUP_NONE		= 3,
			FLEX_DUP_SITE		= 4
		} ;

		#endregion // FLEX_LOCK_TYPE

		#region FLEX_SYS_TYPE

		public enum FLEX_SYS_TYPE
		{
			/// <summary>
			/// Cast to Int32 and passed as nSystemType; CheckoutRecord defaults to FLEXLM_ONLY (1).
			/// </summary>
			WATTLOCK_FLEX	= 0,
			FLEXLM_ONLY		= 1,
			WATTLOCK_ONLY	= 2,
            FLEX_WATTLOCK   = 3
		} ;

		#endregion // FLEX_SYS_TYPE

		#region SUPPRESS_FINDER

		// Allow client to control the cosmetics of the license search window.
		[ Flags() ]
		public enum SUPPRESS_FINDER
		{
			/// <summary>
			/// Flags are ORed and passed as nSuppressFinder. CheckoutRecord's default is
			/// FLEX_SUPPRESS_FINDER|FLEX_INTERACTIVE_MODE, which is 3. FLEX_DISPLAY_FINDER is 0, so
			/// it only means that no other bit is set.
			/// </summary>
			FLEX_DISPLAY_FINDER			            = 0,
			FLEX_SUPPRESS_FINDER		            = 1,
			FLEX_INTERACTIVE_MODE		            = 2,
			FLEX_NON_INTERACTIVE_MODE	            = 4,
			FLEX_ENABLE_GRACE_PERIOD	            = 8,
			FLEX_ENABLE_GRACE_NO_GUI    	        = 16,
			FLEX_GRACE_KEEP_PERIODIC_CHECKOUT       = 32,
			FLEX_GRACE_NO_CLEAR_PERIODIC_CHECKOUT   = 64
	    } ;

		#endregion // SUPPRESS_FINDER

		#region FeatureInfo

		// Added for PG231002.0.0 - start
		[ StructLayout( LayoutKind.Sequential, Pack=1 ) ]
		public struct FeatureInfo
		{
			/// <summary>
			/// Pack=1 and the fixed ByValTStr sizes must match the native record byte for byte,
			/// because GetFeatureInfoEx walks a native array of these records in Marshal.SizeOf
			/// steps.
			/// </summary>
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_FEATURE_LEN+1 ) ]
			public string		feature ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=DATE_LEN+1 ) ]
			public string		expiry_date ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=DATE_LEN+1 ) ]
			public string		start_date ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_VER_LEN+1 ) ]
			public string		version ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_SERIAL_LEN+1 ) ]
			public string		serial ;
			/// <summary>
			/// With Pack=1, the Int32 counters follow the strings directly, with no alignment
			/// padding.
			/// </summary>
			public Int32		num_lic ;
			public Int32		user_cnt ;
			public Int32		total_in_use ;
			public Int32		demo;
			public Int32		float_in_use ;
			public Int32		dup ;
			public Int32		borrowed ;
		} ;

		// This function returns a deep copy of the src strucutre.
		public static FeatureInfo Copy( FeatureInfo src )
		{
			// Copies every field one by one. The strings are immutable, so sharing the references
			// still leaves the two values independent.
			FeatureInfo dest = new FeatureInfo() ;

			dest.borrowed = src.borrowed ;
			dest.demo = src.demo ;
			dest.dup = src.dup ;
			dest.expiry_date = src.expiry_date ;
			dest.feature = src.feature ;
			dest.float_in_use = src.float_in_use ;
			dest.num_lic = src.num_lic ;
			dest.serial = src.serial ;
			dest.start_date = src.start_date ;
			dest.total_in_use = src.total_in_use ;
			dest.user_cnt = src.user_cnt ;
			dest.version = src.version ;

			return dest ;
		}

		// This is a special class used ot demarhsall data returned from FlexLM for
		// personalization.
		[ StructLayout( LayoutKind.Sequential, Pack=1 ) ]
		public struct PersData
		{
			/// <summary>
			/// Text limits for the personalization buffers. Each buffer below adds 1 for the null,
			/// except uchProdName, which uses MAX_NAME_LEN exactly.
			/// </summary>
			private const int MAX_TEXT_LEN		= 10240 ;
			private const int MAX_NAME_LEN		= 64 ;
			private const int MAX_ADDRESS_LEN	= 256 ;
			private const int MAX_PRODINFO_LEN	= 2048 ;

			/// <summary>
			/// The fields must stay in this order with these sizes, since the whole struct is
			/// passed by ref to the native personalized checkouts.
			/// </summary>
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_NAME_LEN+1 ) ]
			public string	uchCoName ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_ADDRESS_LEN+1 ) ]
			public string	uchCoAddress ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_NAME_LEN+1 ) ]
			public string	uchCoRegUser ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_NAME_LEN+1 ) ]
			public string	uchCoPhone ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_TEXT_LEN+1 ) ]
			public string	uchText ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_NAME_LEN+1 ) ]
			public string	uchSerial ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_PRODINFO_LEN+1 ) ]
			public string	uchProdInfo ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=DATE_LEN+1 ) ]
			public string	uchExpiryDate ;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_NAME_LEN ) ]
			public string	uchProdName ;

			/// <summary>
			/// Empties the seven string fields before the struct goes to native code; uchExpiryDate
			/// and uchProdName are left as they are, null for a new struct.
			/// </summary>
			public void Init()
			{
				uchCoName		= String.Empty ;
				uchCoAddress	= String.Empty ;
				uchCoRegUser	= String.Empty ;
				uchCoPhone		= String.Empty ;
				uchText			= String.Empty ;
				uchSerial		= String.Empty ;
				uchProdInfo		= String.Empty ;
			}

			/// <summary>
			/// Copies the same seven fields that Init sets; this instance's uchExpiryDate and
			/// uchProdName keep their own values.
			/// </summary>
			public void Copy( PersData s )
			{
				uchCoName	= s.uchCoName ;
				uchCoAddress = s.uchCoAddress ;
				uchCoRegUser = s.uchCoRegUser ;
				uchCoPhone = s.uchCoPhone ;
				uchText = s.uchText ;
				uchSerial = s.uchSerial ;
				uchProdInfo = s.uchProdInfo ;
			}
		}

		// This function returns a deep copy of the src structure.		
		public static PersData Copy( PersData src )
		{
			// Unlike the instance Copy, this one also carries uchExpiryDate and uchProdName, so
			// CheckoutRecord.Copy uses this form to duplicate all nine fields.
			PersData dest = new PersData() ;
			dest.uchCoAddress = src.uchCoAddress ;
			dest.uchCoName = src.uchCoName ;
			dest.uchCoPhone = src.uchCoPhone ;
			dest.uchCoRegUser = src.uchCoRegUser ;
			dest.uchExpiryDate = src.uchExpiryDate ;
			dest.uchProdInfo = src.uchProdInfo ;
			dest.uchProdName = src.uchProdName ;
			dest.uchSerial = src.uchSerial ;
			dest.uchText = src.uchText ;

			return dest ;
		}

		// Extension that will allow us to replace the ActivationFeatureInfo we're
		// currently getting from PersInfo/InfoEx.  This will nearly triple the 
		// amount of information from the checkoutinfo call.
		[ StructLayout( LayoutKind.Sequential, Pack=1 ) ]
		public struct ActivationFeatureInfo
		{
			/// <summary>
			/// Private copies of the outer lengths plus extra limits for the fields below. The
			/// field order and sizes must match what the native info-style checkouts write through
			/// the ref parameter.
			/// </summary>
			private const int MAX_FEATURE_LEN = 30;
			private const int DATE_LEN = 11;
			private const int MAX_VER_LEN = 10;
			private const int MAX_SERIAL_LEN = 64;
			private const int MAX_NAME_LEN = 64;
			private const int MAX_DRIVE_LEN = 3;
			private const int MAX_PATH_LEN = 260;
			private const int MAX_SERVER_NAME_LEN = 1024;

			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_FEATURE_LEN+1 ) ]
			public string		feature;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=DATE_LEN+1 ) ]
			public string		expiry_date;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=DATE_LEN+1 ) ]
			public string		start_date;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_VER_LEN+1 ) ]
			public string		version;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_SERIAL_LEN+1 ) ]
			public string		serial;
			/// <summary>
			/// product_name uses MAX_NAME_LEN with no extra null slot, like uchProdName in
			/// PersData.
			/// </summary>
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_NAME_LEN ) ]
			public string		product_name;

			/// <summary>
			/// Usage counters, laid out right after the strings because of Pack=1.
			/// </summary>
			public Int32		num_lic;
			public Int32		user_cnt;
			public Int32		total_in_use;
			public Int32		demo;
			public Int32		float_in_use;
			public Int32		dup;
			public Int32		borrowed;

			/// <summary>
			/// Raw FLEX_LICENSE_TYPE bits; the synced checkouts cast this into
			/// CheckoutRecord.LicenseType.
			/// </summary>
			public Int32		licenseType;

			/// <summary>
			/// Native job handle; the synced checkouts copy it into CheckoutRecord.pJob, from where
			/// it goes to CheckinLicense.
			/// </summary>
			internal IntPtr		job;

			/// <summary>
			/// drive gets 4 characters and server gets 1025, each counting the terminating null.
			/// </summary>
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_DRIVE_LEN+1 ) ]
			public string		drive;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_SERVER_NAME_LEN+1 ) ]
			public string		server;
			
			/// <summary>
			/// The bool argument is not read. This constructor gives empty strings and a zero job
			/// instead of the null strings of a default ActivationFeatureInfo.
			/// </summary>
			public ActivationFeatureInfo( bool reset )
			{
				feature = String.Empty;
				expiry_date = String.Empty;
				start_date = String.Empty;
				version = String.Empty;
				serial = String.Empty;
				product_name = String.Empty;
				drive = String.Empty;
				server = String.Empty;

				num_lic = user_cnt = total_in_use = demo = float_in_use = dup = borrowed = licenseType = 0;
				job = IntPtr.Zero;
			}

			/// <summary>
			/// Sets the same values as the constructor, so one record can be cleared and reused
			/// before another checkout.
			/// </summary>
			public void Reset()
			{
				feature = String.Empty;
				expiry_date = String.Empty;
				start_date = String.Empty;
				version = String.Empty;
				serial = String.Empty;
				product_name = String.Empty;
				drive = String.Empty;
				server = String.Empty;

				num_lic = user_cnt = total_in_use = demo = float_in_use = dup = borrowed = licenseType = 0;
				job = IntPtr.Zero;
			}

			/// <summary>
			/// Overwrites every field of this instance from s. The job handle is copied as the same
			/// pointer, so both structs refer to one native job.
			/// </summary>
			public void Copy( ActivationFeatureInfo s )
			{
				feature = s.feature;
				expiry_date = s.expiry_date;
				start_date = s.start_date;
				version = s.version;
				serial = s.serial;
				drive = s.drive;
				server = s.server;
				product_name = s.product_name;

				num_lic = s.num_lic;
				user_cnt = s.user_cnt;
				total_in_use = s.total_in_use;
				demo = s.demo;
				float_in_use = s.float_in_use;
				dup = s.dup;
				borrowed = s.borrowed;
				licenseType = s.licenseType;

				job = s.job;
			}
		}

		// Copy for FeatureInfo, for upwards compatibility.
		public static void Copy( ref FeatureInfo dst, ActivationFeatureInfo src )
		{
			// Copies only the twelve fields FeatureInfo has; product_name, licenseType, job, drive
			// and server are dropped.
			dst.borrowed		= src.borrowed ;
			dst.demo			= src.demo ;
			dst.dup				= src.dup ;
			dst.expiry_date		= src.expiry_date ;
			dst.feature			= src.feature ;
			dst.float_in_use	= src.float_in_use ;
			dst.num_lic			= src.num_lic ;
			dst.serial			= src.serial ;
			dst.start_date		= src.start_date ;
			dst.total_in_use	= src.total_in_use ;
			dst.user_cnt		= src.user_cnt ;
			dst.version			= src.version ;
		}

		// Returns a deep copy of src.
		public static ActivationFeatureInfo Copy( ActivationFeatureInfo src )
		{
			// Starts from the empty-string constructor and then overwrites all seventeen fields,
			// so nothing of the starting values survives.
			ActivationFeatureInfo dest = new ActivationFeatureInfo( true ) ;

			dest.borrowed = src.borrowed ;
			dest.demo = src.demo ;
			dest.dup = src.dup ;
			dest.expiry_date = src.expiry_date ;
			dest.feature = src.feature ;
			dest.float_in_use = src.float_in_use ;
			dest.num_lic = src.num_lic ;
			dest.serial = src.serial ;
			dest.product_name = src.product_name ;
			dest.start_date = src.start_date ;
			dest.total_in_use = src.total_in_use ;
			dest.user_cnt = src.user_cnt ;
			dest.version = src.version ;
			dest.licenseType = src.licenseType ;
			dest.drive = src.drive ;
			// The handle value is shared, not duplicated, so both structs name the same native
			// job.
			dest.job = src.job ;
			dest.server = src.server ;

			return dest ;
		}

		#endregion // FeatureInfo

		#region Callbacks
		// Defined for convienance.
		public delegate Int32 FLEX_EXITCALL_CALLBACK( String szFeature ) ;
		/// <summary>
		/// Both delegates have the same signature. The _STD type is what CheckoutRecord.pFxn holds
		/// and what the NET entry points take; the plain type pairs with the older imports.
		/// </summary>
		public delegate Int32 FLEX_EXITCALL_CALLBACK_STD( String szFeature ) ;

		#endregion // Callbacks
		#endregion //Constants, Enumerations and Structures

		#region Structures (private or non-exposed)

		////////////////////////////////////////////////////////////////////////////////////////////////////
		//
		#region Structures (internal)

		// Used to track checkouts through this class.  CheckoutRecords (CO_RECs) are used in place of
		// separate params.  This makes passing information across the Managed/Unmanaged interface 
		// easier and consolidates declaration to a single point.
		public class CheckoutRecord
		{
			/// <summary>
			/// The serial is stored as text. On the unsynced paths it is the decimal form of the
			/// native integer; on the synced paths it is copied from afi.serial.
			/// </summary>
			public String				SerialNumber ;
			public FLEX_LICENSE_TYPE	LicenseType ;
			public FLEX_ERRS			FlexError ;
			public String				ErrorMsg ;		// Only valid or set if FlexError != FLEX_OK

			// These fields are sent on the checkout, remaining are return values.
			internal IntPtr				pJob ;
			/// <summary>
			/// Input fields: these four plus pFxn, SystemSearchType and nSuppressFinder are read by
			/// every checkout path and are not changed by it.
			/// </summary>
			public String				FeatureName ;
			public String				FeatureVersion ;
			public FLEX_LOCK_TYPE		LockType ;
			/// <summary>
			/// May stay null, as set by Reset. When set, the delegate object must stay referenced
			/// for as long as native code can call it.
			/// </summary>
			public FLEX_EXITCALL_CALLBACK_STD
										pFxn ;
			public FLEX_SYS_TYPE		SystemSearchType ;
			public SUPPRESS_FINDER		nSuppressFinder ;

			// both checked out are not nessecarily the same thing...
			public Boolean				CheckedOut ;	// Set after checkout.
			/// <summary>
			/// Only the info-style checkouts set or clear this. The unsynced paths never touch it,
			/// so there it keeps its earlier value.
			/// </summary>
			public Boolean				Synchronized ;	// Set after checkout.

			// Added for PG231002.0.0.
			public ActivationFeatureInfo
										afi ; // used INSTEAD of struct FeatureInfo
			/// <summary>
			/// Only filled by the personalized checkouts; other paths leave it as Reset built it.
			/// </summary>
			public PersData				personalizationInfo ;



			/// <summary>
			/// Every new record starts in the Reset state, so a caller only needs to set the inputs
			/// that differ from the defaults.
			/// </summary>
			public CheckoutRecord()
			{
				Reset() ;
			}

			/// <summary>
			/// Reset returns every field to its default. FeatureVersion becomes "1.0", and
			/// IsActivationInstalled overwrites it with its own argument.
			/// </summary>
			public void Reset()
			{
				SerialNumber			= String.Empty ;
				LicenseType				= 0;
				FlexError				= FLEX_ERRS.FLEX_OK ;
				ErrorMsg				= String.Empty ;

				pJob					= IntPtr.Zero ;
				FeatureName				= String.Empty ;
				FeatureVersion			= "1.0" ;
				LockType				= FLEX_LOCK_TYPE.FLEX_DUP_HOST ;
				pFxn					= null ;
				SystemSearchType		= FLEX_SYS_TYPE.FLEXLM_ONLY ;
				CheckedOut				= false ;
				Synchronized			= false ;
				nSuppressFinder			= SUPPRESS_FINDER.FLEX_SUPPRESS_FINDER | SUPPRESS_FINDER.FLEX_INTERACTIVE_MODE ;

				// afi is built with empty strings and then Reset again; both steps leave empty
				// strings and a zero job.
				afi						= new ActivationFeatureInfo( true ) ;
				afi.Reset() ;
				personalizationInfo		= new PersData() ;
				personalizationInfo.Init() ;
			}

			/// <summary>
			/// Builds a fresh record and copies each field. pJob, afi.job and pFxn end up shared
			/// between source and copy, while afi and personalizationInfo are copied through the
			/// static Copy overloads.
			/// </summary>
			public static CheckoutRecord Copy( CheckoutRecord src )
			{
				CheckoutRecord dest = new CheckoutRecord() ;

				dest.SerialNumber		= src.SerialNumber ;
				dest.LicenseType		= src.LicenseType ;
				dest.FlexError			= src.FlexError ;
				dest.ErrorMsg			= src.ErrorMsg ;
				dest.pJob				= src.pJob ;
				dest.FeatureName		= src.FeatureName ;
				dest.FeatureVersion		= src.FeatureVersion ;
				dest.LockType			= src.LockType ;
				dest.pFxn				= src.pFxn ;
				dest.SystemSearchType	= src.SystemSearchType ;
				dest.CheckedOut			= src.CheckedOut ;
				dest.Synchronized		= src.Synchronized ;
				dest.nSuppressFinder	= src.nSuppressFinder ;

				dest.afi				= Activation.Copy( src.afi ) ;
				dest.personalizationInfo = Activation.Copy( src.personalizationInfo ) ;

				return dest ;
			}
		}
		//
		////////////////////////////////////////////////////////////////////////////////////////////////////


		////////////////////////////////////////////////////////////////////////////////////
		// Vendorcode.
		[ StructLayout( LayoutKind.Sequential ) ]
		public class LM_HANDLE
		{
			/// <summary>
			/// Sequential layout, so the field order matters if an instance is ever marshaled.
			/// </summary>
			public int type;
		}

		[ StructLayout( LayoutKind.Sequential ) ]
		public class LM_VENDORCODE_PUBKEYINFO
		{
			/// <summary>
			/// Array sizes come from the vendorcode constants: pubkeysize has LM_PUBKEYS (3) slots;
			/// pubkey starts null.
			/// </summary>
			public int		[]pubkeysize = new int[LM_PUBKEYS];
			public string	[]pubkey;
			internal IntPtr	fptr;
			public int		strength;
			public int		sign_level;
		}

		[ StructLayout( LayoutKind.Sequential ) ]
		public class VENDORCODE
		{
			/// <summary>
			/// Arrays are created with fixed lengths from the constants: 2 data words, LM_MAXSIGNS
			/// (4) keys and 2 crokeys.
			/// </summary>
			public short								type;
			public ulong								[]data = new ulong[2];
			public ulong								[]keys = new ulong[LM_MAXSIGNS];
			public short								flexlm_version;
			public short								flexlm_revision;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=2 ) ]
			public string								flexlm_patch;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=LM_MAX_BEH_VER + 1 ) ]
			public string								behavior_ver;
			public ulong								[]crokeys = new ulong[2];
			public int									signs;
			public int									strength;
			public int									sign_level;
			/// <summary>
			/// Holds LM_MAXSIGNS (4) slots, each null until assigned.
			/// </summary>
			public LM_VENDORCODE_PUBKEYINFO				[]pubkeyinfo = new LM_VENDORCODE_PUBKEYINFO[LM_MAXSIGNS];
		}
		//
		////////////////////////////////////////////////////////////////////////////////////

		[ StructLayout( LayoutKind.Sequential ) ]
		public class LM_ERR_INFO
		{
			/// <summary>
			/// Filled in place by Marshal.PtrToStructure in GetErrorInfo, so the field order must
			/// match the native error block.
			/// </summary>
			public int maj_errno;
			public int min_errno;
			public int sys_errno;
			public string[] lic_files;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst=MAX_FEATURE_LEN + 1 ) ]
			public string feature;
			public string[] context;
		}

		#endregion // Structures (internal)
		//
		////////////////////////////////////////////////////////////////////////////////////////////////////

		#endregion // Structures (private or non-exposed)

		#region Constructors and Destructors

		Guid ID = Guid.NewGuid() ;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Activation() 
		{
		}

		/// <summary>
		/// SuppressFinalize is called first, so after an explicit Dispose the finalizer does not
		/// call Unload again.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize( this ) ;
			Dispose( true ) ;
		}

		/// <summary>
		/// Finalizer path: calls Dispose(false), which still runs Unload.
		/// </summary>
		~Activation()
		{
			// Called if nobody bothered to call dispose.
			Dispose( false ) ;
		}

		/// <summary>
		/// disposing is not read. Both the explicit and the finalizer paths call Unload, which goes
		/// through the static IFlx that every instance shares.
		/// </summary>
		protected virtual void Dispose( bool disposing ) 
		{
			#region User Code
			// Any exception from Unload is swallowed, since an exception escaping a finalizer
			// would end the process.
			try
			{
				// frees any activation related memory.
				Unload() ;
			}
			catch ( Exception )
			{
				// It's not safe to let exceptions propagate from this.
				return ;
			}
			#endregion
		}

		#endregion // Constructors and Destructors

		#region Properties and Property Helpers

		#region Properties (protected)

		/// <summary>
		/// Each chained assignment sets a local and the field at once. user_cnt starts at 0 and
		/// each later counter copies the one before, so all seven counters are 0. The strings chain
		/// the same way from string.Empty, while start_date is never set and stays null.
		/// </summary>
		private static FeatureInfo DefaultFeatureInfo
		{
			get 
			{
				String expiry_date,
					serial,
					feature,
					version ;

				int num_lic,
					user_cnt,
					total_in_use,
					demo,
					float_in_use,
					dup,
					borrowed ;

				return new FeatureInfo
					{
						user_cnt		= user_cnt		= 0,
						total_in_use	= total_in_use	= user_cnt,
						num_lic			= num_lic		= total_in_use,
						float_in_use	= float_in_use	= num_lic,
						dup				= dup			= float_in_use,
						demo			= demo			= dup,
						borrowed		= borrowed		= demo,
						version			= version		= string.Empty,
						serial			= serial		= version,
						feature			= feature		= serial,
						expiry_date		= expiry_date	= feature
					} ;
			}
		}

		// Wrapper objects used by the static members.
        private static IFlexLM _flexLM = new FlexLM();
        /// <summary>
        /// Static, so every Activation instance and static call shares this loader and the native
        /// wrapper above.
        /// </summary>
        private static IFTALoader ftaLoader = new FTALoader();

		// Accessors for wrapper objects.
		public static IFlexLM IFlx
		{
			// Every static method reads the wrapper through this property, so assigning a new
			// object redirects all later native calls.
			get { return _flexLM; }
			// No null check here; a null wrapper makes later calls fail inside each method's own
			// try block.
			set { _flexLM = value; }
		}

		public static IFTALoader FTALoader
		{
			// FTAInit checks this for null and then reports ActivationCreateFTAFailedCaption.
			get { return ftaLoader; }
			// FTAInit hands out whatever object is stored here at the time it runs.
			set { ftaLoader = value; }
		}
 
		#endregion Properties (protected)

		#endregion // Properties and Property Helpers

		#region Public Methods

		// Returns true if it's anwyhere from FLEX_OK to FLEX_DEMO
		public static Boolean IsActivationInstalled( String featureName, string featureVersion )
		{
			// Stays false unless the checkout succeeds. Any exception, including one wrapped by
			// CheckoutLicense, ends up in the empty catch and yields false.
			Boolean installed = false ;

			try
			{
				CheckoutRecord checkoutRec = new CheckoutRecord() ;

				checkoutRec.FeatureName		= featureName ;
				checkoutRec.FeatureVersion	= featureVersion ;

				// On the synced path a FLEX_DEMO result also counts as installed; on the unsynced
				// path only FLEX_OK does.
				Boolean checkedOut = CheckoutLicense( ref checkoutRec ) ;
				if ( checkedOut )
				{
					installed = true ;

					// The license is checked straight back in with keep-connection 1, so the probe
					// leaves nothing checked out. If the check-in throws, the catch still returns
					// true, because installed was set first.
					Activation.CheckinLicense( checkoutRec.pJob, featureName ) ;
				}
			}
			catch ( Exception )
			{
			}
			return installed ;
		}

		#region CheckinLicense
		/// <summary>
		/// ErrorMsg is returned empty in every case, and any exception from the check-in is
		/// discarded.
		/// </summary>
		[ Obsolete( "Use the form that throws an exception on an error.", false ) ]
		public static void CheckinLicense( IntPtr pJob, String sFeature, Int32 fKeepConnection, out String ErrorMsg )
		{
			ErrorMsg = string.Empty ;
			try
			{
				IFlx.Flex_CheckInLicense( pJob, sFeature, fKeepConnection ) ;
			}
			catch ( Exception )
			{
				// Ignore it.
				return ;
			}
		}

		/// <summary>
		/// Always keeps the connection (fKeepConnection = 1). Any failure is rethrown with the
		/// feature name in the message and the original exception as the inner one.
		/// </summary>
		public static void CheckinLicense( IntPtr pJob, String feature )
		{
			try
			{
				IFlx.Flex_CheckInLicense( pJob, feature, 1 ) ;
			}
			catch ( Exception ex )
			{
				throw new Exception( string.Format( "Unable to checkin feature {0}.", feature ), ex ) ;
			}
		}
		#endregion // CheckinLicense

		#region CheckoutLicense
		/// <summary>
		/// A nonzero API version selects the info-style call. 0, which GetFlexAPIVersion also
		/// returns when the native call throws, selects the older out-parameter call.
		/// </summary>
		public static Boolean CheckoutLicense( ref CheckoutRecord info )
		{
			if ( Activation.SupportsActivationCheckoutInfo() )
			{
				return CheckoutLicenseSyncd( ref info ) ;
			}
			else
			{
				return CheckoutLicenseUnsyncd( ref info ) ;
			}
		}

		private static Boolean CheckoutLicenseUnsyncd( ref CheckoutRecord info )
		{
			try
			{
				Int32 flexRet = ( Int32 ) FLEX_ERRS.FLEX_CHECKOUT_ERR ;
				Int32 licenseType = 0 ;
				Int32 serialNo = 0 ;

				// pJob is written straight into the record through the out argument, and the enums
				// are cast to Int32 to match the native signature.
				flexRet = Activation.IFlx.Flex_CheckOutLicenseNET( out info.pJob, 
															info.FeatureName, 
															info.FeatureVersion,
															out serialNo,
															( Int32 ) info.LockType,
															info.pFxn,
															out licenseType,
															( Int32 ) info.nSuppressFinder,
															( Int32 ) info.SystemSearchType ) ;
				// Here only FLEX_OK counts as checked out. A FLEX_DEMO result sets CheckedOut to
				// false even though FlexError becomes 1.
				info.CheckedOut = ( flexRet == ( Int32 ) FLEX_ERRS.FLEX_OK ) ;
				// The native serial is an integer, so SerialNumber becomes its decimal text; 12345
				// becomes "12345".
				info.SerialNumber = serialNo.ToString() ;
				info.LicenseType = ( FLEX_LICENSE_TYPE ) licenseType ;
				info.FlexError = ( FLEX_ERRS ) flexRet ;
				// ErrorMsg is only replaced on failure. On success it keeps its earlier value,
				// which is empty after Reset.
				if ( info.FlexError != FLEX_ERRS.FLEX_OK )
				{
					info.ErrorMsg = GetFlexErrorString( info.FlexError ) ;
				}

				return info.CheckedOut ;
			}
			catch ( Exception flexException )
			{
				// Exceptions from the native call or from marshaling are wrapped and rethrown. A
				// nonzero status is not an exception: it comes back through the return value and
				// FlexError.
				throw new Exception( string.Format( "Error checking out license for {0}.", info.FeatureName ), flexException ) ;
			}
		}

		private static Boolean CheckoutLicenseSyncd( ref CheckoutRecord info )
		{
			try
			{
				// Writes feature details straight into info.afi. The status is cast to FLEX_ERRS
				// with no range check.
				info.FlexError = ( FLEX_ERRS ) Activation.IFlx.Flex_CheckOutLicenseInfoNET( 
																			info.FeatureName, 
																			info.FeatureVersion,
																			( Int32 ) info.LockType,
																			info.pFxn,
																			( Int32 ) info.nSuppressFinder,
																			( Int32 ) info.SystemSearchType,
																			ref info.afi) ;
				switch ( info.FlexError )
				{
					case FLEX_ERRS.FLEX_OK:
					// FLEX_DEMO is handled like FLEX_OK here, so a demo license counts as checked
					// out.
					case FLEX_ERRS.FLEX_DEMO:
						info.CheckedOut = true ;
						info.Synchronized = true ;
						info.LicenseType = ( FLEX_LICENSE_TYPE ) info.afi.licenseType ;
						// The job handle and serial come from the info struct instead of out
						// parameters.
						info.pJob = info.afi.job ;
						info.SerialNumber = info.afi.serial ;
						break ;
					// On failure, pJob and SerialNumber keep their earlier values, and the message
					// is looked up from the status code.
					default:
						info.CheckedOut = false ;
						info.Synchronized = false ;
						info.ErrorMsg = GetFlexErrorString( info.FlexError ) ;
						break ;
				}
				return info.CheckedOut ;
			}
			catch ( Exception ex )
			{
				throw new Exception( string.Format( "Error checking out license for {0}.", info.FeatureName ), ex ) ;
			}
		}

		/// <summary>
		/// Throws NotSupportedException when the API version is below 0x05020001, and the catch
		/// below wraps it. An API that is not available reports version 0, so it fails this test
		/// too.
		/// </summary>
		public static Boolean CheckoutPersonalizedLicenseUnsyncd( ref CheckoutRecord info )
		{
			try
			{
				Int32 flexVersion = GetFlexAPIVersion() ;
				// 0x05020001 is the value the message calls v5.2.0.1. A reported 0x05010000 is
				// smaller and is rejected.
				if ( flexVersion < 0x05020001 )
				{
					throw new NotSupportedException( "Personalized checkout not supported.  Must use v5.2.0.1 or greater of the activation dll.") ; 
				}

				Int32 flexRet = ( Int32 ) FLEX_ERRS.FLEX_CHECKOUT_ERR ;
				Int32 licenseType = 0 ;
				Int32 serialNo = 0 ;

				// Same call shape as the unsynced license checkout, plus info.personalizationInfo,
				// which the native side fills through ref.
				flexRet = Activation.IFlx.Flex_CheckOutPersNET( out info.pJob, 
															info.FeatureName, 
															info.FeatureVersion,
															out serialNo,
															( Int32 ) info.LockType,
															info.pFxn,
															out licenseType,
															( Int32 ) info.nSuppressFinder,
															( Int32 ) info.SystemSearchType,
															ref info.personalizationInfo) ;
				// Only FLEX_OK sets CheckedOut. The serial and license type are stored whatever
				// the result.
				info.CheckedOut = ( flexRet == ( Int32 ) FLEX_ERRS.FLEX_OK ) ;
				info.SerialNumber = serialNo.ToString() ;
				info.LicenseType = ( FLEX_LICENSE_TYPE ) licenseType ;
				info.FlexError = ( FLEX_ERRS ) flexRet ;
				if ( info.FlexError != FLEX_ERRS.FLEX_OK )
				{
					info.ErrorMsg = GetFlexErrorString( info.FlexError ) ;
				}

				return info.CheckedOut ;
			}
			catch ( Exception flexException )
			{
				// Wraps both the version-gate NotSupportedException and any native failure in one
				// exception that names the feature.
				throw new Exception( string.Format( "Error checking out license for {0}.", info.FeatureName ), flexException ) ;
			}
		}

        // Added for PG231002.0.0 - start 
		public static bool FTAInit( out Object loader, IWin32Window window, out String errMsg )
		{
			// loader is set only on success. Each failure path returns false with loader null and
			// errMsg taken from the resources.
			errMsg = String.Empty ;

			if ( FTALoader != null )
			{
				// The ActivationRes unique-ID and product-ID parameters and the owner window are
				// passed to Init; the result code decides the outcome.
				eFTAAppInit errRet = FTALoader.Init( ActivationRes.ActivationCCWUniqueIDParameter, 
					ActivationRes.ActivationCCWProductIDParameter, 
					null, true, window, null ) ;
				if ( errRet == eFTAAppInit.Success )
				{
					loader = FTALoader ;
				}
				else
				{
					// A fallback message is set first, so a result code not listed in the switch
					// still produces text. CreateEventFail maps to the same text.
					errMsg = ActivationRes.ActivationCreateThreadSynFailedCaption ;

					switch ( errRet )
					{
						case eFTAAppInit.CreateEventFail:
							errMsg = ActivationRes.ActivationCreateThreadSynFailedCaption ;
							break ;
						case eFTAAppInit.CreateThreadFail:
							errMsg = ActivationRes.ActivationCreateBackGroundFailedCaption ;
							break ;
						case eFTAAppInit.LoadLibraryFail:
							errMsg = ActivationRes.ActivationLoadLibraryFailCaption ;
							break ;
						case eFTAAppInit.InitFail:
							errMsg = ActivationRes.ActivationInitFailCaption ;
							break ;
						case eFTAAppInit.PathFail:
							errMsg = ActivationRes.ActivationPathFailCaption ;
							break ;
						case eFTAAppInit.LoadCommonFail:
							errMsg = ActivationRes.ActivationLoadCommonFailCaption ;
							break ;
					}
					// Any result other than Success ends here, with no loader handed out.
					loader = null ;
					return false ;
				}
			}
			else
			{
				// Reached only when the static FTALoader property has been set to null.
				errMsg = ActivationRes.ActivationCreateFTAFailedCaption ;
				loader = null ;
				return false ;
			}

			// Reached only after Init returned Success, with loader holding the shared FTALoader.
			return true ;
		}
		// Added for PG231002.0.0 - end

		public static Boolean SetOwnerWindow( Object loader, IWin32Window window )
		{
			// Returns false when either argument is null or when loader is not an FTALoader. The
			// loader returned by FTAInit is the expected argument.
			if ( ( loader != null ) && ( window != null ) )
			{
				// as yields null instead of throwing for any other type, which leads to the false
				// return below.
				FTALoader activeFTALoader = loader as FTALoader ;
				if ( activeFTALoader != null )
				{
					activeFTALoader.SetOwnerHwnd( window ) ;
				}
				else
				{
					// Error creating FTALoader.
					return false ;
				}
			}
			else
			{
				return false ;
			}

			return true ;
		}

		/// <summary>
		/// Null or non-FTALoader arguments are ignored. FTAInit hands out the shared static loader
		/// itself, so this disposes the same object that later FTAInit calls would return.
		/// </summary>
		public static void FTADispose( Object loader )
		{
			if ( loader != null )
			{
				FTALoader activeFTALoader = loader as FTALoader ;
				if ( activeFTALoader != null )
				{
					activeFTALoader.Dispose() ;
				}
			}
		}

		/// <summary>
		/// Same version gate as the unsynced personalized form. Unlike CheckoutLicenseSyncd, only
		/// FLEX_OK counts as checked out here; FLEX_DEMO goes to the failure branch.
		/// </summary>
		public static Boolean CheckoutPersonalizedLicenseSyncd( ref CheckoutRecord info )
		{
			Boolean retVal = false ;

			try
			{
				Int32 flexVersion = GetFlexAPIVersion() ;
				if ( flexVersion < 0x05020001 )
				{
					throw new NotSupportedException( "Personalized checkout not supported.  Must use v5.2.0.1 or greater of the activation dll.") ; 
				}

				// Fills info.afi and info.personalizationInfo through ref in a single native call.
				info.FlexError = ( FLEX_ERRS ) Activation.IFlx.Flex_CheckOutPersInfoNET( 
																		info.FeatureName, 
																		info.FeatureVersion,
																		( Int32 ) info.LockType,
																		info.pFxn,
																		( Int32 ) info.nSuppressFinder,
																		( Int32 ) info.SystemSearchType,
																		ref info.afi,
																		ref info.personalizationInfo) ;
				switch ( info.FlexError )
				{
					case FLEX_ERRS.FLEX_OK:
						info.CheckedOut = true ;
						info.Synchronized = true ;
						info.LicenseType = ( FLEX_LICENSE_TYPE ) info.afi.licenseType ;
						// The job and serial come from afi, as in the non-personalized synced
						// path.
						info.pJob = info.afi.job ;
						info.SerialNumber = info.afi.serial ;
						break ;
					default:
						// On failure, pJob and SerialNumber keep their earlier values; only the
						// flags and ErrorMsg change.
						info.CheckedOut = false ;
						info.Synchronized = false ;
						info.ErrorMsg = GetFlexErrorString( info.FlexError ) ;
						break ;
				}
				// retVal is only reached on the normal path; exceptions leave through the wrapping
				// throw below.
				retVal = info.CheckedOut ;
			}
			catch ( Exception ex )
			{
				throw new Exception( string.Format( "Error checking out license for {0}.", info.FeatureName ), ex ) ;
			}

			return retVal ;
		}

		/// <summary>
		/// Any nonzero version, however old, counts as support for the info-style checkout.
		/// </summary>
		private static Boolean SupportsActivationCheckoutInfo()
		{
			Int32 flexVersion = GetFlexAPIVersion() ;
			return flexVersion != 0 ;
		}

		public static Int32 GetFlexAPIVersion()
		{
			try
			{
				// The uint result is cast unchecked. A value above Int32.MaxValue wraps negative:
				// 0x80000000 becomes -2147483648, which would also fail the personalized version
				// gate.
				return ( Int32 ) Activation.IFlx.Flex_GetAPIVersion();
			}
			catch ( Exception )
			{
				// Handles the case when FlexLM isn't installed.
			}

			// 0 stands for "not available"; SupportsActivationCheckoutInfo and the personalized
			// version gates all rely on that.
			return 0 ;
		}


		#region Unload
		/// <summary>
		/// Returns the wrapper's status unchanged; Dispose ignores it.
		/// </summary>
		public FLEX_ERRS Unload()
		{
			FLEX_ERRS retVal = IFlx.Unload() ;

			return retVal ;
		}
		#endregion // Unload
		#endregion // CheckoutLicense

		// Added for PG231002.0.0.
		#region Grace Period Functions

		#region GracePeriod_RegisterMainWindow
		public void GracePeriod_RegisterMainWindow( System.IntPtr hwnd )
		{
			// The status is not checked, so a failed registration is silent to the caller.
			Int32 retVal = IFlx.Flex_GraceRegHwnd( hwnd ) ;
		}
		#endregion GracePeriod_RegisterMainWindow

		#region GracePeriod_ClearAllGracePeriods
		public void GracePeriod_ClearAllGracePeriods()
		{
			// Ignore real error, this is informational only.
			Int32 retVal = IFlx.Flex_GraceClearAllGracePeriods() ;
		}
		#endregion GracePeriod_ClearAllGracePeriods
		
		#endregion Grace Period Functions

		// Added for PG231002.0.0.
		#region Utility Functions
		public static Boolean IsPersonalizedActivationDLL()
		{
			// The wrapper's IsPersonalized returns a Boolean here, unlike the Int32 DllImport of
			// the same name.
			return Activation.IFlx.IsPersonalized() ;
		}

		public static Boolean IsWattlock( FLEX_LICENSE_TYPE type )
		{
			// Masks one bit, so other flags do not matter: 16|1 = 17 tests true, and 1 alone tests
			// false.
			return ( type & Activation.FLEX_LICENSE_TYPE.FLEX_TYPE_WATTLOCK ) == Activation.FLEX_LICENSE_TYPE.FLEX_TYPE_WATTLOCK ;
		}

		public static Boolean IsGracePeriod( FLEX_LICENSE_TYPE type )
		{
			// Only the FLEX_TYPE_GRACE_ACT bit (256) is tested; FLEX_TYPE_GRACE_EXPIRED (512) on
			// its own gives false.
			return ( type & Activation.FLEX_LICENSE_TYPE.FLEX_TYPE_GRACE_ACT ) == Activation.FLEX_LICENSE_TYPE.FLEX_TYPE_GRACE_ACT ;
		}
		#endregion


		/// <summary>
		/// Returns an empty string when the pointer is zero or the call throws. The native string
		/// is read as ANSI and is not freed here.
		/// </summary>
		public static String GetErrorString( IntPtr pJob )
		{
			String errString = String.Empty ;
			try
			{
				IntPtr p = IFlx.Flex_GetErrorString( pJob ) ;
				if ( p != IntPtr.Zero )
				{
					errString = Marshal.PtrToStringAnsi( p ) ;
				}
			}
			catch ( Exception )
			{
				// Ignore it for now.
				return errString ;
			}
			return errString ;
		}


		/// <summary>
		/// Failures are swallowed. The caller gets the new LM_ERR_INFO with whatever fields were
		/// filled before any failure, and null only if creating it throws.
		/// </summary>
		public static LM_ERR_INFO GetErrorInfo( IntPtr pJob )
		{
			LM_ERR_INFO errInfo = null ;
			try
			{
				errInfo = new LM_ERR_INFO() ;
				IntPtr p = IFlx.Flex_GetErrorInfo( pJob ) ;
				Marshal.PtrToStructure( p, errInfo ) ;
			}
			catch ( Exception )
			{
				// Ignore it for now.
			}
			return errInfo ;
		}


		#region GetFeatureInfoEx
		/// <summary>
		/// Two-call pattern: first ask with a null buffer so the native side reports the needed
		/// byte count in nbytes, then allocate that many bytes and call again. FLEX_BAD_ARG from
		/// the first call signals that a size was returned. Any other first result is returned as
		/// is, with infos left empty.
		/// </summary>
		public static FLEX_ERRS GetFeatureInfoEx( IntPtr pJob, String szFeature, out FeatureInfo[] infos )
		{
			FLEX_ERRS FlexRet = FLEX_ERRS.FLEX_OK ;
			IntPtr pCustInfo = IntPtr.Zero ;
			IntPtr[] getPtr = new IntPtr[ 0 ] ;
			Int32 nbytes = 0 ;
			infos = new FeatureInfo[ 0 ] ;
			try
			{
				FlexRet = ( FLEX_ERRS ) IFlx.Flex_GetFeatureInfoEx( pJob, szFeature, IntPtr.Zero, ref nbytes ) ;
				if ( FlexRet == FLEX_ERRS.FLEX_BAD_ARG )
				{
					// A size of 0 means there is nothing to list, and it is reported as
					// FLEX_NO_FEATURE.
					if ( nbytes == 0 )
						return FLEX_ERRS.FLEX_NO_FEATURE ;

					// The CoTaskMem block is freed in finally, even if later marshaling throws.
					pCustInfo = Marshal.AllocCoTaskMem( nbytes ) ;

					// get all features' information
					int bufLen = nbytes;
					// bufLen receives the byte count actually written, and the second call's
					// status becomes the return value.
					FlexRet = ( FLEX_ERRS ) IFlx.Flex_GetFeatureInfoEx( pJob, szFeature, pCustInfo, ref bufLen ) ;

					// break it down
					Int32 nfeats = bufLen / Marshal.SizeOf( typeof( FeatureInfo ) ) ;
					// With ANSI strings and Pack=1 one record is 31+12+12+11+65+7*4 = 159 bytes. A
					// bufLen of 477 gives nfeats 3, and integer division drops any trailing
					// partial record.
					getPtr = new IntPtr[ nfeats ] ;
					Int32 u ;
					Int32 marshalOffset ;

					u = 0 ;
					infos = new FeatureInfo[ nfeats ] ;
					for ( marshalOffset = 0; marshalOffset < nfeats; marshalOffset ++ )
					{
						// Offsets step by one record size: 0, 159 and 318 for three records. Each
						// address is kept in getPtr for DestroyStructure in finally.
						getPtr[ marshalOffset ] = new IntPtr( pCustInfo.ToInt32() + u ) ;
						infos[ marshalOffset ] = ( FeatureInfo ) Marshal.PtrToStructure( new IntPtr( pCustInfo.ToInt32() + u ), typeof( FeatureInfo ) ) ;
						u += Marshal.SizeOf( typeof( FeatureInfo ) ) ;
					}
				}
			}
			catch ( Exception ex )
			{
				// Any allocation or marshaling failure becomes one wrapped exception; the finally
				// block still releases memory.
				throw new Exception( "Catastrophic failure while getting feature information.", ex ) ;
			}
			finally
			{
				// Each recorded address is passed to DestroyStructure before the block itself is
				// freed. The buffer is freed only if it was allocated, so an early return skips
				// both steps safely.
				foreach ( IntPtr marshalOffset in getPtr )
				{
					Marshal.DestroyStructure( marshalOffset, typeof( FeatureInfo ) ) ;
				}
				if ( pCustInfo != IntPtr.Zero )
				{
					Marshal.FreeCoTaskMem( pCustInfo ) ;
				}
			}
			return FlexRet ;
		}
		#endregion // GetFeatureInfoEx

		#region GetCustomerErrorString

		/// <summary>
		/// The listed codes map to the generic ActivationFlexDefalutErrorMessage instead of their
		/// own text. Every other code, including FLEX_OK, FLEX_DEMO and FLEX_EXPIRED, gets the same
		/// text GetFlexErrorString gives.
		/// </summary>
		public static String GetCustomerErrorString( FLEX_ERRS FlexError )
		{
			String retVal = String.Empty ;
			switch ( FlexError )
			{
				case FLEX_ERRS.FLEX_NEWJOB_ERR:
				case FLEX_ERRS.FLEX_BAD_ARG:
				case FLEX_ERRS.FLEX_NO_JOB:
				case FLEX_ERRS.FLEX_LOG_FAIL:
				case FLEX_ERRS.FLEX_NO_NAME:
				case FLEX_ERRS.FLEX_HOST_ERR:
				case FLEX_ERRS.FLEX_SERVERLINES:
				case FLEX_ERRS.FLEX_NO_ETHER:
				case FLEX_ERRS.FLEX_FEAT_EXCLUDE:
				case FLEX_ERRS.FLEX_FEAT_NOTINCLUDE:
				case FLEX_ERRS.FLEX_SERVOLDVER:
				case FLEX_ERRS.FLEX_SERVER_REMOVED:
				case FLEX_ERRS.FLEX_VENDOR_DOWN:
				case FLEX_ERRS.FLEX_SERVER_MAXED_OUT:
				case FLEX_ERRS.FLEX_TSOK_ERR:
				case FLEX_ERRS.FLEX_REG_ERR:
				case FLEX_ERRS.FLEX_NO_DIAG:
				case FLEX_ERRS.FLEX_NO_EVENT:
				case FLEX_ERRS.FLEX_ATTR_ERR:
				case FLEX_ERRS.FLEX_NO_PERS:
				case FLEX_ERRS.FLEX_PERS_ONLY:
				case FLEX_ERRS.FLEX_UNPERS:
				case FLEX_ERRS.FLEX_NO_GRACE_REC:
				case FLEX_ERRS.FLEX_GRACE_EXISTS:
				case FLEX_ERRS.FLEX_NO_FILE:
				case FLEX_ERRS.FLEX_FILE_ERR:
				case FLEX_ERRS.FLEX_ENCRYPT_ERR:
				case FLEX_ERRS.FLEX_NO_GUI:
				case FLEX_ERRS.FLEX_GRACE_EVENT_ERR:
					retVal = ActivationRes.ActivationFlexDefalutErrorMessage ;
					break ;
				default:
					// Values outside the enum reach this branch and get GetFlexErrorString's
					// default message.
					retVal = GetFlexErrorString(FlexError) ;
					break ;
			}

			return retVal ;
		}

		/// <summary>
		/// Starts with the generic default, so any value outside the enum still returns text; a raw
		/// code of 99 cast to FLEX_ERRS, for example, gets the default message.
		/// </summary>
		public static String GetFlexErrorString( FLEX_ERRS FlexError )
		{
			String ret = ActivationRes.ActivationFlexDefalutErrorMessage ;

			switch ( FlexError )
			{
				case FLEX_ERRS.FLEX_OK:
					ret = ActivationRes.ActivationFlexOKMessage ;
					break;
				case FLEX_ERRS.FLEX_DEMO:
					ret = ActivationRes.ActivationFlexDemoMessage ;
					break;
				case FLEX_ERRS.FLEX_CHECKOUT_ERR:
					ret = ActivationRes.ActivationFlexCheckOutErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_UNSPEC_ERR:
					ret = ActivationRes.ActivationFlexUnspecErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NEWJOB_ERR:
					ret = ActivationRes.ActivationFlexNewJobErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BAD_ARG:
					// Each case maps one code to one resource string, and the resource names are
					// used as they stand.
					ret = ActivationRes.ActivationFlexBadAgeErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_JOB:
					ret = ActivationRes.ActivationFlexNoJobErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_LOG_FAIL:
					ret = ActivationRes.ActivationFlexLogFailErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_NAME:
					ret = ActivationRes.ActivationFlexNoNameErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_LICFILE:
					ret = ActivationRes.ActivationFlexNoLicfileErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_SERVER:
					ret = ActivationRes.ActivationFlexNoServerErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_MAX_USERS:
					ret = ActivationRes.ActivationFlexMaxUserErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_FEATURE:
					ret = ActivationRes.ActivationFlexNoFeatureErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_HOST_ERR:                                                                    
					ret = ActivationRes.ActivationFlexHostErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_EXPIRED:
					ret = ActivationRes.ActivationFlexExpiredErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_SERVERLINES:
					ret = ActivationRes.ActivationFlexServerLinesErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BADHOST:                                                        
					ret = ActivationRes.ActivationFlexBadHostErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_CANTCONNECT:
					ret = ActivationRes.ActivationFlexCanNotConnectErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NOSERVSUPP:
					ret = ActivationRes.ActivationFlexNoServSuppErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_SERVBUSY:
					ret = ActivationRes.ActivationFlexServBusyErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_OLDVER:
					ret = ActivationRes.ActivationFlexOldVerErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_TOOMANY:
					ret = ActivationRes.ActivationFlexTooManyErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_ETHER:
					ret = ActivationRes.ActivationFlexNoEtherErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_READLIC:
					ret = ActivationRes.ActivationFlexNoReadLICErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_TOOEARLY:  
					ret = ActivationRes.ActivationFlexTooEarlyErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_CLOCKBAD:
					ret = ActivationRes.ActivationFlexClockBadErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_FEAT_EXCLUDE:
					ret = ActivationRes.ActivationFlexEatExcludeErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_FEAT_NOTINCLUDE:
					ret = ActivationRes.ActivationFlexNotIncludeErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NOSERVRESP:
					ret = ActivationRes.ActivationFlexNoServRespErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BADCHECKSUM:
					ret = ActivationRes.ActivationFlexBadCheckSumErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NONETWORK:
					ret = ActivationRes.ActivationFlexNoNetworkErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NONETOBORROW:
					ret = ActivationRes.ActivationFlexNoNetoBorrowErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NOBORROWSUPP:
					ret = ActivationRes.ActivationFlexNoBorrowSuppErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_SERVOLDVER:
					ret = ActivationRes.ActivationFlexServOlderErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_USER_BASED:
					ret = ActivationRes.ActivationFlexUserBasedErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_MAXLIMIT:
					ret = ActivationRes.ActivationFlexMaxLimitErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BADSYSDATE:
					ret = ActivationRes.ActivationFlexBadSysdateErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_SERVER_REMOVED:
					ret = ActivationRes.ActivationFlexServerRemovedErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_HOSTDOWN:
					ret = ActivationRes.ActivationFlexHostDownErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_VENDOR_DOWN:
					ret = ActivationRes.ActivationFlexVendorDownErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_RESVFOROTHERS:
					ret = ActivationRes.ActivationFlexResvForOthersErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BORROW_TOOLONG:
					ret = ActivationRes.ActivationFlexBorrowTooLongErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NODONGLE:
					ret = ActivationRes.ActivationFlexNoDongleErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_SERVER_MAXED_OUT:
					ret = ActivationRes.ActivationFlexServerMaxedOutErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_TSOK_ERR:
					ret = ActivationRes.ActivationFlexTsOKErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NODONGLEDRIVER:
					ret = ActivationRes.ActivationFlexNoDongleDriverErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BORROW_EXPIRED:
					ret = ActivationRes.ActivationFlexBorrowExpiredErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_BADCODE:
					ret = ActivationRes.ActivationFlexBadCodeErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_REG_ERR:
					ret = ActivationRes.ActivationFlexRegErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_DIAG:
					ret = ActivationRes.ActivationFlexNoDiagErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_EVENT:
					ret = ActivationRes.ActivationFlexNoEventErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_ATTR_ERR:
					ret = ActivationRes.ActivationFlexAttrErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_GOLD_MASTER:
					ret = ActivationRes.ActivationFlexNoGoldMasterErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_PERS:
					ret = ActivationRes.ActivationFlexNoPersErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_PERS_ONLY:
					ret = ActivationRes.ActivationFlexPersOnlyErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_UNPERS:
					ret = ActivationRes.ActivationFlexUnpersErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_GRACE_EXPIRED:
					ret = ActivationRes.ActivationFlexGraceExpiredErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_GRACE_REC:
					ret = ActivationRes.ActivationFlexNoGraceRecErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_GRACE_EXISTS:
					ret = ActivationRes.ActivationFlexGraceExistsErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_FILE:
					ret = ActivationRes.ActivationFlexNoFileErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_FILE_ERR:
					ret = ActivationRes.ActivationFlexFileErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_ENCRYPT_ERR:
					ret = ActivationRes.ActivationFlexEncryptErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_GUI:
					ret = ActivationRes.ActivationFlexNoGuiErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_GRACE_EVENT_ERR:
					ret = ActivationRes.ActivationFlexGraceEventErrorMessage ;
					break;
				case FLEX_ERRS.FLEX_NO_DISPLAYNAME:
					// The last three codes use caption resources rather than ErrorMessage
					// resources.
					ret = ActivationRes.ActivationNoGracePeriodNameCaption ;
					break;
				case FLEX_ERRS.FLEX_GRACE_INIT_ERR:
					ret = ActivationRes.ActivationGracePeriodInitFailedCaption ;
					break;
				case FLEX_ERRS.FLEX_NOT_INITIALIZED:
					ret = ActivationRes.ActivationFTAInitFailedCaption ;
					break ;
			}

			// Never null as long as the resource properties return text, since ret starts from a
			// resource and is only replaced by another.
			return ret ;
		}
		#endregion // GetCustomerErrorString

		#endregion // Public Methods

	}
} 
