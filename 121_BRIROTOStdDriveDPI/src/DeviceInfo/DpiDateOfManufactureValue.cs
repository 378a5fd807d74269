/*
 * Reads the drive's date of manufacture through the owner's Translator and packs it into one
 * number so it can be printed again later. A read follows the wrapped-token chain: AsyncRead, then
 * ReadCallback, then InterpretRead, then ReadHandled. GetFullData encodes day, month and year into
 * a decimal, and GetPrintedValue reverses that encoding. Initialize sets support from the owner's
 * standard support bits, and CanRead refuses reads until the feature is reported.
 */
using System;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    internal class DpiDateOfManufactureValue : BasicReadableValue<DateTime>, IDpiDateOfManufactureValue
    {
        DpiDeviceInfoClass m_owner = null;
        
        /// <summary>
        /// False until Initialize finds the manufacture-data bit set in the owner's support bits.
        /// </summary>
        bool m_isSupported = false;

        public DpiDateOfManufactureValue(DpiDeviceInfoClass owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public void Initialize()
        {
            m_isSupported = EnumHelper.IsBitSetUInt64(m_owner.SupportBits.ConstantOptions, DpiProductSupportOptions.ManufactureDataAccessObj);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DateTime>> callback)
        {
            m_owner.Translator.ReadDateOfManufacture(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DateTime>(userToken, callback), priority,
                new Response<DateTime>(ReadCallback));
        }

        private void ReadCallback(ResponseMessage<DateTime> response)
        {
            UpdateToken<DateTime> userToken = (UpdateToken<DateTime>)response.UserToken;
            ReadHandled(InterpretRead(userToken.UserToken, response), userToken.Callback);
        }

        public IDpiDeviceInfoClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// True if the functionality is supported
        /// </summary>
        public bool IsSupported
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_isSupported; }

        }

        /// <summary>
        /// Reverses GetFullData: bits 0 to 7 hold the day, bits 8 to 15 the month and bits 16 to 31
        /// the year, so 66051 splits into day 3, month 2, year 1. A value whose fields do not form
        /// a real date makes the DateTime constructor throw. The text follows the current culture's
        /// short date format.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public string GetPrintedValue(decimal value)
        {
            int day = (int)((long)value & 0xFF);
            int month = (int)(((long)value >> 8) & 0xFF);
            int year = (int)(((long)value >> 16) & 0xFFFF);
            DateTime dateTime = new DateTime(year, month, day);
            return dateTime.ToShortDateString();
        }

        public DataUsage DataUsage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return DataUsage.Document; }
        }

        public IReadableValue ReadSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this; }
        }

        /// <summary>
        /// Support is checked before the base rules, so an unsupported drive gets the date-specific
        /// message.
        /// </summary>
        public override CanWorkResult CanRead()
        {
            if (!IsSupported)
            {
                return new CanWorkResult(new ResultInfoErrorText(Resources.NotSupported_Header,
                    Resources.DateOfMnfctrNotSupport_Msg));
            }
            return base.CanRead();
        }

        protected override KindredData<DateTime> GetFullData(DateTime data, DateTime timeStamp)
        {
            // The encoding is day plus month shifted left 8 plus year shifted left 16, so day 3,
            // month 2, year 1 gives 3 + 512 + 65536 = 66051. Day and month always fit in 8 bits,
            // so the three fields never overlap.
            decimal encodedData = (data.Day + (data.Month << 8) + (data.Year << 16));
            return new KindredData<DateTime>(timeStamp, data, data.ToShortDateString(), encodedData);
        }

        /// <summary>
        /// On failure ResponseData stays unset and the error header carries the port number; on
        /// success the date is packed by GetFullData.
        /// </summary>
        private ResponseMessage<KindredData<DateTime>> InterpretRead(object userToken, ResponseMessage<DateTime> response)
        {
            ResponseMessage<KindredData<DateTime>> retVal = new ResponseMessage<KindredData<DateTime>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                retVal.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetDateOfManufacture_Header, m_owner.Port.Number);
            }
            return retVal;
        }

    }
}
