/*
 * Answers IDsiNodeTranslator queries from offline files instead of a live network, with CSF, DDB
 * and DNO variants. The CSF translator reads each port's header from the CSF file, converts the
 * DPI device id into a DsiId, and filters out ports whose database is not installed locally;
 * operations that need a live connection throw NotSupportedException. The DDB translator takes ids
 * and the port list from the parsed DDB file. It answers status, command reference and timeout
 * calls with success stubs, and generic messages with a needs-online error. DNO reuses the DDB
 * behaviour and changes only its clone type. Both file variants report no connected port (-1).
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Package;
using BRIROTO.DataModel.View;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    #region CSF

    public class DsiNodeCsfTranslator : CsfTranslator, IDsiNodeTranslator
    {
        /// <summary>
        /// Returns a new empty instance of the same concrete type, so cloning through the base
        /// class keeps the translator kind.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiNodeCsfTranslator();
        }

        #region IDsiNodeTranslator Members

        #region Blocking

        /// <summary>
        /// Parse failures come back as the result rather than being thrown, and exceptions become
        /// an ExceptionResult. The DPI id's version, brand, family and config codes are copied into
        /// a DsiId.
        /// </summary>
        public ResponseMessage<ModuleId> GetID(byte port)
        {
            var returnMsg = new ResponseMessage<ModuleId>();
            returnMsg.ResultInfo = ResultInfo.GetSuccessResult();

            try
            {
                ResponseMessage<ICsfPortInfo> csfResponse = CsfFileConnection.ParseCsfPort(port);
                if (!csfResponse.ResultInfo.IsSuccess)
                {
                    returnMsg.ResultInfo = csfResponse.ResultInfo;
                    return (returnMsg);
                }

                ICsfPortInfo data = csfResponse.ResponseData;
                DpiId dpiID = data.ParsedData.HeaderBlock1.DeviceId;
                DsiId dsiID = new DsiId(dpiID.Version, dpiID.BrandCode, dpiID.FamilyCode, dpiID.ConfigCode);
                if (Object.ReferenceEquals(dsiID, null)) return (new ResponseMessage<ModuleId>( new ResultInfo( new ResultInfoErrorText(Properties.Resources.InvalidPort_Header, String.Format(Properties.Resources.InvalidPort_Message, port)))));

                returnMsg.ResponseData = dsiID;
            }
            catch (Exception ex)
            {
                returnMsg.ResultInfo = new ExceptionResult(ex);
            }

            return (returnMsg);
        }

        /// <summary>
        /// The first port that fails to parse aborts the whole call with null data. There is no
        /// try/catch here, so exceptions propagate. A port without a local database is dropped but
        /// still reported. For example, if ports 1, 2 and 3 parse and port 2 has no database, the
        /// data is [1, 3] and the result is still a success, with an error message listing port 2
        /// and two suggested solutions attached.
        /// </summary>
        public ResponseMessage<List<byte>> GetPorts()
        {
            var returnMsg = new ResponseMessage<List<byte>>();

            returnMsg.ResponseData = new List<byte>();
            List<String> noDatabaseErrors = new List<String>();

            foreach (byte port in CsfFileConnection.PortList)
            {
                ResponseMessage<ICsfPortInfo> csfResponse = CsfFileConnection.ParseCsfPort(port);
                if (!csfResponse.ResultInfo.IsSuccess)
                {
                    returnMsg.ResultInfo = csfResponse.ResultInfo;
                    returnMsg.ResponseData = null;
                    return (returnMsg);
                }

                ICsfPortInfo data = csfResponse.ResponseData;
                DpiId dpiID = data.ParsedData.HeaderBlock1.DeviceId;
                DsiId dsiID = new DsiId(dpiID.Version, dpiID.BrandCode, dpiID.FamilyCode, dpiID.ConfigCode);

                if (!DatabasesV2.DoesDatabaseExist(dsiID))
                {
                    noDatabaseErrors.Add(String.Format(Properties.Resources.Port, port.ToString()));
                    continue;
                }

                returnMsg.ResponseData.Add(port);
            }

            returnMsg.ResultInfo = ResultInfo.GetSuccessResult();
            if (noDatabaseErrors.Count > 0)
            {
                List<String> solutions = new List<string>();
                solutions.Add(Properties.Resources.Solution_CreateFromOnline);
                solutions.Add(Properties.Resources.Solution_Download);

                returnMsg.ResultInfo.ErrorMessage = new ResultInfoErrorText(Properties.Resources.NoDatabase_Header, Properties.Resources.NoDatabase_Message, noDatabaseErrors, solutions);
            }

            return (returnMsg);
        }

        /// <summary>
        /// A file has no live connection, so -1 is reported as the connected port.
        /// </summary>
        public ResponseMessage<int> GetConnectedPort()
        {
            return (new ResponseMessage<int>(null, ResultInfo.GetSuccessResult(), -1, DateTime.UtcNow));
        }

        /// <summary>
        /// This and the other operations below that need a live connection throw, so callers must
        /// not route them to a CSF translator.
        /// </summary>
        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>> GetStatusFeedback(MessagePriority priority)
        {
            throw new NotSupportedException();
        }
        public void GetStatusFeedback(Object userToken, MessagePriority priority, Response<List<ValuePair<DsiNetworkStatuses, UInt16>>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, MessagePriority priority)
        {
            throw new NotSupportedException();
        }
        public void SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, Object userToken, MessagePriority priority, Response callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage SetControlTimeout(TimeSpan timeout)
        {
            throw new NotSupportedException();
        }


        #endregion

        #endregion
    }
    #endregion

    #region DDB
    public class DsiNodeDdbTranslator : DdbTranslator, IDsiNodeTranslator
    {
        protected override Translator CloneWithoutData()
        {
            return new DsiNodeDdbTranslator();
        }

        #region IDsiNodeTranslator Members

        #region Blocking

        /// <summary>
        /// The DDB port info already carries a ModuleId, so no DPI-to-DSI conversion is needed,
        /// unlike in the CSF GetID.
        /// </summary>
        public ResponseMessage<ModuleId> GetID(byte port)
        {
            var returnMsg = new ResponseMessage<ModuleId>();
            returnMsg.ResultInfo = ResultInfo.GetSuccessResult();

            try
            {
                ResponseMessage<IDdbPortInfo> ddbResponse = DdbFileConnection.ParseDdbPort(port);
                if (!ddbResponse.ResultInfo.IsSuccess)
                {
                    returnMsg.ResultInfo = ddbResponse.ResultInfo;
                    return (returnMsg);
                }

                returnMsg.ResponseData = ddbResponse.ResponseData.ID;
            }
            catch (Exception ex)
            {
                returnMsg.ResultInfo = new ExceptionResult(ex);
            }

            return (returnMsg);
        }

        /// <summary>
        /// Normally port 0 is queried and then put at the front of the list. When the connection
        /// needs port correction, 0xFF is queried and 0 is not added. For example, a PortList of
        /// [2, 3] gives [0, 2, 3] normally and [2, 3] when corrected.
        /// </summary>
        public ResponseMessage<List<byte>> GetPorts()
        {
            var returnMsg = new ResponseMessage<List<byte>>();
            Byte portToQuery = 0;
            if (DdbFileConnection.NeedsToCorrectPort) portToQuery = 0xFF;

            ResponseMessage<IDdbPortInfo> ddbResponse = DdbFileConnection.ParseDdbPort(portToQuery);
            if (!ddbResponse.ResultInfo.IsSuccess)
            {
                returnMsg.ResultInfo = ddbResponse.ResultInfo;
                returnMsg.ResponseData = null;
                return (returnMsg);
            }

            returnMsg.ResponseData = new List<byte>();
            if (portToQuery != 0xFF) returnMsg.ResponseData.Add(0x00);  // needed to make sure everything is uniform
            returnMsg.ResponseData.AddRange(ddbResponse.ResponseData.PortList);
            returnMsg.ResultInfo = ResultInfo.GetSuccessResult();

            return (returnMsg);
        }

        public ResponseMessage<int> GetConnectedPort()
        {
            return (new ResponseMessage<int>(null, ResultInfo.GetSuccessResult(), -1, DateTime.UtcNow));
        }

        /// <summary>
        /// Instead of throwing, this returns a communication-error result that echoes the original
        /// message, telling the caller an online connection is required.
        /// </summary>
        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            return (new OnlineResponseMessage()
            {
                OriginalMessage = message,
                ResultInfo = new ResultInfo(
                                    new ResultInfoErrorText(CommonStrings.Header_CommError(), Properties.Resources.NeedOnline)),
            });
        }

        /// <summary>
        /// Reports a single status entry: the enum's default value with a count of 0.
        /// </summary>
        public ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>> GetStatusFeedback(MessagePriority priority)
        {
            List<ValuePair<DsiNetworkStatuses, ushort>> statusValue = new List<ValuePair<DsiNetworkStatuses, ushort>>();
            statusValue.Add(new ValuePair<DsiNetworkStatuses, UInt16>(default(DsiNetworkStatuses), 0));

            return (new ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>>(null, ResultInfo.GetSuccessResult(), statusValue, DateTime.UtcNow));
        }
        public void GetStatusFeedback(Object userToken, MessagePriority priority, Response<List<ValuePair<DsiNetworkStatuses, UInt16>>> callback)
        {
            List<ValuePair<DsiNetworkStatuses, ushort>> statusValue = new List<ValuePair<DsiNetworkStatuses, ushort>>();
            statusValue.Add(new ValuePair<DsiNetworkStatuses, UInt16>(default(DsiNetworkStatuses), 0));

            var returnMsg = new ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>>(userToken, ResultInfo.GetSuccessResult(), statusValue, DateTime.UtcNow);
            
            // The result is passed to ThreadInvoker.BeginInvoke with the callback rather than
            // having the callback called directly.
            ThreadInvoker.BeginInvoke(callback, returnMsg);
        }

        /// <summary>
        /// This is an explicit interface implementation that reports success without using toWrite.
        /// </summary>
        ResponseMessage IDsiNodeTranslator.SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, MessagePriority priority)
        {
            return (new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow));
        }
        void IDsiNodeTranslator.SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, Object userToken, MessagePriority priority, Response callback)
        {
            var returnMsg = new ResponseMessage(userToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            ThreadInvoker.BeginInvoke(callback, returnMsg);
        }

        /// <summary>
        /// The timeout is ignored and success is reported, because there is no connection to time
        /// out.
        /// </summary>
        public ResponseMessage SetControlTimeout(TimeSpan timeout)
        {
            return (new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.UtcNow));
        }

        #endregion

        #endregion
    }
    #endregion

    #region DNO
    public class DsiNodeDnoTranslator : DsiNodeDdbTranslator, IDsiNodeTranslator
    {
        /// <summary>
        /// All behaviour is inherited from the DDB translator; this override exists so a clone
        /// stays a DNO translator and does not become a DDB one.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiNodeDnoTranslator();
        }
    }
    #endregion
}
