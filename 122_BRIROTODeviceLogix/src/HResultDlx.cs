namespace BRIROTO.DeviceLogix
{
    using ElnoVan;

    /// <summary>
    /// This class contains the supported HRESULT constants that can be returned from the DeviceLogix plugin.
    /// </summary>
    public static class HResultDlx
    {
        #region Upload & Download
        /// <summary>
        /// No DLX capabilities.
        /// </summary>
        public const HResult E_NO_DLXCAPABILITIES = (HResult)unchecked((int)0x80040003);
        #endregion Upload & Download

        /// <summary>
        /// DLX data can not be parsed because it is not known if it is error free or not.
        /// </summary>
        public const HResult S_DLXDATA_UNVERIFIED = (HResult)(0x00040001);

        /// <summary>
        /// The DownLoad is aborted due to the device State.
        /// </summary>
        public const HResult S_ABORTDOWNLOAD_DUETODEVICESTATE = (HResult)(0x00040002);

        /// <summary>
        /// Cannot parse DLX Data and data is not know to be error free.
        /// </summary>
        public const HResult E_DLXDATA_UNVERIFIED = (HResult)unchecked((int)0x80040002);

        /// <summary>
        /// File version mismatch.
        /// </summary>
        public const HResult E_VERSION_MISMATCH = (HResult)unchecked((int)0x80040001);

        /// <summary>
        /// DLX data is invalid.
        /// </summary>
        public const HResult E_DLXDATA_INVALID = (HResult)unchecked((int)0x80040002);

        /// <summary>
        /// Cannot enable DLX logic.
        /// </summary>
        public const HResult E_LOGIC_ENABLE = (HResult)unchecked((int)0x80040001);

        /// <summary>
        /// Error enabling DLX logic.
        /// </summary>
        public const HResult E_LOGIC_ENABLE_FAIL = (HResult)unchecked((int)0x80040003); 

        /// <summary>
        /// Error loading comm driver.
        /// </summary>
        public const HResult E_CB_DRV_LOAD_ERR = (HResult)unchecked((int)0x8004000A);
        
        /// <summary>
        /// Connect Object cannot build O--T path.
        /// </summary>
        public const HResult E_CB_CANNOT_BUILD_PROD_ID = (HResult)unchecked((int)0x8004000B);

        /// <summary>
        /// Connect Object cannot build T--O path.
        /// </summary>
        public const HResult E_CB_CANNOT_BUILD_CONS_ID = (HResult)unchecked((int)0x8004000C);

        /// <summary>
        /// Connect object attempting to use invalid time.
        /// </summary>
        public const HResult E_CB_INVALID_INHIBIT_TIME = (HResult)unchecked((int)0x8004000D);

        /// <summary>
        /// Error in packing and routing a connection establishment request.
        /// </summary>
        public const HResult E_CB_TX_BUFF_ERR = (HResult)unchecked((int)0x8004000E);

        /// <summary>
        /// Cannot obtain mutex on send queue for class 1 packet.
        /// </summary>
        public const HResult E_CB_TX_MUTEX_ERR = (HResult)unchecked((int)0x8004000F);

        /// <summary>
        /// Connect object timed out establishing connection with slave device.
        /// </summary>
        public const HResult E_CB_EXP_CONNECT_TIMEOUT = (HResult)unchecked((int)0x80040012);

        /// <summary>
        /// Error establishing connection with slave device connect object.
        /// </summary>
        public const HResult E_E_CB_EXP_CONNECT_ERROR = (HResult)unchecked((int)0x80040013);

        /// <summary>
        /// Connect object timed out waiting for slave module to respond to an explicit message request.
        /// </summary>
        public const HResult E_E_CB_EXP_REQ_TIMEOUT = (HResult)unchecked((int)0x80040014);

        /// <summary>
        /// Error waiting for slave device to respond to an explicit request.
        /// </summary>
        public const HResult E_E_CB_EXP_REQ_ERROR = (HResult)unchecked((int)0x80040015);

        /// <summary>
        /// Overflow occured in response buffer.
        /// </summary>
        public const HResult E_CB_RSP_BUFF_OVFLO = (HResult)unchecked((int)0x80040016);

        /// <summary>
        /// Requested object is not available or not existent.
        /// </summary>
        public const HResult E_CB_OBJECT_INACESSIBLE = (HResult)unchecked((int)0x80040018);

        /// <summary>
        /// ACK timeout ocurred while send fragmented data.
        /// </summary>
        public const HResult E_CB_FRAG_ACK_TIMEOUT = (HResult)unchecked((int)0x80040019);

        /// <summary>
        /// There is no active connection with slave device.
        /// </summary>
        public const HResult E_CB_NO_ACTIVE_MS_CNXN_WITH_SLAVE = (HResult)unchecked((int)0x8004001A);

        /// <summary>
        /// Invalid application class type object.
        /// </summary>
        public const HResult E_CB_INVALID_APP_CLASS_ID = (HResult)unchecked((int)0x8004001C);

        /// <summary>
        /// No data in TX buffer.
        /// </summary>
        public const HResult E_CB_IO_TX_NO_DATA_ERR = (HResult)unchecked((int)0x8004001E);

        /// <summary>
        /// No RX buffer available.
        /// </summary>
        public const HResult E_CB_NO_IO_RX_BUFF = (HResult)unchecked((int)0x80040020);

        /// <summary>
        /// General transaction error.
        /// </summary>
        public const HResult E_CB_IFACE_XACT_ERR = (HResult)unchecked((int)0x80040021);

        #region HIDC Errors
        /// <summary>  
        /// Timeout while waiting for a response.  Reload the DeviceLogix program and try again.
        /// </summary>
        public const HResult HIDC_DLX_COMM_TIMEOUT = (HResult)(0x0000F150);

        /// <summary>
        /// Lost communications after the initial address was established. Try again.
        /// </summary>
        public const HResult HIDC_DLX_LOST_COMM = (HResult)(0x0000F151);

        /// <summary>
        /// The program will not be sent to the device.
        /// </summary>
        public const HResult HIDC_DLX_DOWNLOAD_ABORT = (HResult)(0x0000F152);

        /// <summary>
        /// The device would not enable logic.
        /// </summary>
        public const HResult HIDC_DLX_ENABLE_FAIL = (HResult)(0x0000F153);

        /// <summary>
        /// The program will not be sent to the device.
        /// </summary>
        public const HResult HIDC_DLX_RUN_DOWNLOAD_ABORT = (HResult)(0x0000F154);

        /// <summary>
        /// The DeviceLogix program will not be uploaded from the device in its current state.
        /// </summary>
        public const HResult HIDC_DLX_UPLOAD_ABORT = (HResult)(0x0000F155);
        #endregion HIDC Errors

        #region DeviceLogix Errors
        /// <summary>  
        /// Timeout while waiting for a response.  Reload the DeviceLogix program and try again.
        /// </summary>
        public const HResult DLX_COMM_TIMEOUT = (HResult)(0x000003e8);

        /// <summary>
        /// Lost communications after the initial address was established. Try again.
        /// </summary>
        public const HResult DLX_LOST_COMM = (HResult)(0x000003e9);

        /// <summary>
        /// The device would not enable logic.
        /// </summary>
        public const HResult DLX_ENABLE_FAIL = (HResult)(0x000003ea);

        /// <summary>
        /// The program will not be sent to the device.
        /// </summary>
        public const HResult DLX_RUN_DOWNLOAD_ABORT = (HResult)(0x000003eb);

        /// <summary>
        /// The program will not be sent to the device.
        /// </summary>
        public const HResult DLX_DOWNLOAD_ABORT = (HResult)(0x000007d0);

        /// <summary>
        /// The DeviceLogix program will not be uploaded from the device in its current state.
        /// </summary>
        public const HResult DLX_UPLOAD_ABORT = (HResult)(0x000007d1);
        #endregion DeviceLogix Errors

        #region GetCapabilties Errors
        /// <summary>
        /// Could not get DLX capabilities.
        /// </summary>
        public const HResult E_GET_CAPABILITIES_ONLINE = (HResult)unchecked((int)0x80040004);

        /// <summary>
        /// BLOB was wrong length, or there was no BLOB.
        /// </summary>
        public const HResult E_GET_CAPABILITIES_BLOB = (HResult)unchecked((int)0x80040005);
        #endregion GetCapabilties Errors
    }
}
