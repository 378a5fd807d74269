/*
 * Answers node-level queries (identity, support bits, real and virtual port lists) from a parsed
 * DDB file by asking DdbFileConnection.ParseDdbPort for a port's record and reading fields from
 * the returned IDdbPortInfo. Most port-taking queries first pass the port through
 * GetCorrectedPort. When the connection reports NeedsToCorrectPort, a request for port 0 then
 * reads record 255, and a subclass can override this to keep the port as given. Parse failures
 * come back in the response's ResultInfo rather than being thrown, and GetId and the two
 * support-bit queries also turn exceptions into an ExceptionResult. The remaining interface
 * members throw NotSupportedException.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using ElnoVan;
using System;
using System.Collections.Generic;


namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// CloneWithoutData returns a new instance with no parsed data, and a subclass overrides it so
    /// that clones keep the subclass type.
    /// </summary>
    public class DpiNodeDdbTranslator : DdbTranslator, IDpiNodeTranslator
    {
        #region DdbTranslator Overrides
        /// <summary>
        /// Protected method to clone an existing translator without cloning the current translated data.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiNodeDdbTranslator();
        }
        #endregion //DdbTranslator Overrides

        #region IDpiNodeTranslator Members

        public ResponseMessage<ushort> GetProductType()
        {
            // Product type is not read from the DDB record, so calling this always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When the file needs port correction, port 0 is read as record 255, and the invalid-port
        /// message shows the corrected port.
        /// </summary>
        public ResponseMessage<DpiId> GetId(byte port, bool virtualPort)
        {
            ResponseMessage<DpiId> responseMessage = new ResponseMessage<DpiId>();
            // Success is the default, so ResultInfo changes only on a failed parse or an
            // exception; a missing DpiId instead returns a separate response.
            responseMessage.ResultInfo = ResultInfo.GetSuccessResult();
            // Correction has to come before the parse, and the corrected value is also the port
            // number shown in the invalid-port message below.
            port = GetCorrectedPort(port);

            try
            {
                ResponseMessage<IDdbPortInfo> infoResponse = DdbFileConnection.ParseDdbPort(port);
                if (!infoResponse.ResultInfo.IsSuccess)
                {
                    responseMessage.ResultInfo = infoResponse.ResultInfo;
                    return responseMessage;
                }
                // The as-cast gives null rather than throwing when the record's ID is not a DpiId,
                // and that case is then reported as an invalid port.
                DpiId driveID = infoResponse.ResponseData.ID as DpiId;
                if (driveID == null)
                {
                    return new ResponseMessage<DpiId>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.InvalidPort_Header, string.Format(Properties.Resources.InvalidPort_Message, port))));
                }

                // The ID is rebuilt only when a virtual port is asked for and the record sets both
                // RealObjects and VirtualObjects. For example, an ID with version 3.2 comes back
                // as 0.0 with the same brand, family, config and custom codes. Otherwise the
                // parsed ID is returned unchanged.
                if (virtualPort && EnumHelper.IsBitSetUInt64(infoResponse.ResponseData.ExtendedSupportBits, DpiProductExtendedSupportOptions.RealObjects) && EnumHelper.IsBitSetUInt64(infoResponse.ResponseData.ExtendedSupportBits, DpiProductExtendedSupportOptions.VirtualObjects))
                {
                    DpiId newDriveId = new DpiId(new Version(0, 0), driveID.BrandCode, driveID.FamilyCode, driveID.ConfigCode, driveID.CustomCode, driveID.CustomVersion);
                    driveID = newDriveId;
                }


                responseMessage.ResponseData = driveID;
            }
            catch (Exception ex)
            {
                // When an exception occurs after the parse, ResponseData is left as it was,
                // normally unset.
                responseMessage.ResultInfo = new ExceptionResult(ex);
            }

            return responseMessage;
        }

        /// <summary>
        /// Reads the root record's PortList and then parses each listed sub-port's own record to
        /// decide whether it has a real data source.
        /// </summary>
        public ResponseMessage<List<byte>> GetRealPorts()
        {
            ResponseMessage<List<byte>> responseMessage = new ResponseMessage<List<byte>>();

            byte port = 0;
            // NeedsToCorrectPort is read directly here instead of calling GetCorrectedPort, so an
            // override of that method does not change which root record this method reads.
            if (DdbFileConnection.NeedsToCorrectPort)
            {
                port = 255;
            }

            ResponseMessage<IDdbPortInfo> infoResponse = DdbFileConnection.ParseDdbPort(port);
            if (!infoResponse.ResultInfo.IsSuccess)
            {
                responseMessage.ResultInfo = infoResponse.ResultInfo;
                // On a failed root parse, the caller gets the parse error together with null data
                // rather than an empty list.
                responseMessage.ResponseData = null;
                return responseMessage;
            }

            responseMessage.ResponseData = new List<byte>();

            // Port 0 is listed first only when no correction took place. Under correction the root
            // is record 255, and 0 is not added.
            if (port != 255)    //Add Self if we have 1 (since that's otherwise corrected away).
            {
                responseMessage.ResponseData.Add(0);
            }

            foreach (byte subPort in infoResponse.ResponseData.PortList)
            {
                ResponseMessage<IDdbPortInfo> innerInfoResponse = DdbFileConnection.ParseDdbPort(subPort);
                // A failed sub-port parse whose message contains the UnkDevice resource text is
                // skipped. Any other failure discards the ports gathered so far and returns that
                // error with null data.
                if (!innerInfoResponse.ResultInfo.IsSuccess)
                {
                    //Only return bad data if it wasn't a device we don't know.
                    if (innerInfoResponse.ResultInfo.ErrorMessage.WholeMessage.Contains(Properties.Resources.UnkDevice))
                    {
                        continue;
                    }

                    responseMessage.ResultInfo = innerInfoResponse.ResultInfo;
                    responseMessage.ResponseData = null;
                    return responseMessage;
                }

                //Port without extended product options is real.
                if (!EnumHelper.IsBitSetUInt64(innerInfoResponse.ResponseData.SchemaLevelData.ProductSupportBits, DpiProductSupportOptions.ExtendedProductOptions))
                {
                    responseMessage.ResponseData.Add(subPort);
                    continue;
                }

                //Port with extended product options but without virtual objects is real.
                if (!EnumHelper.IsBitSetUInt64(innerInfoResponse.ResponseData.SchemaLevelData.ExtendedSupportBits, DpiProductExtendedSupportOptions.VirtualObjects))
                {
                    responseMessage.ResponseData.Add(subPort);
                    continue;
                }

                //The last case is there is a real data source as well as virtual data source.
                //This need no special handling as it is considered the same as the first, simple, case.
                if (EnumHelper.IsBitSetUInt64(innerInfoResponse.ResponseData.SchemaLevelData.ExtendedSupportBits, DpiProductExtendedSupportOptions.RealObjects))
                {
                    responseMessage.ResponseData.Add(subPort);
                    continue;
                }
            }

            // ResultInfo is set to success only after every sub-port has been handled.
            responseMessage.ResultInfo = ResultInfo.GetSuccessResult();

            return responseMessage;
        }

        public ResponseMessage<int> GetConnectedPort()
        {
            // Always reports port -1 with a success result, stamped with the current UTC time.
            return new ResponseMessage<int>(null, ResultInfo.GetSuccessResult(), -1, DateTime.UtcNow);
        }

        public ResponseMessage<DpiProductSupportOptions> GetSupportBits(byte port, bool virtualPort)
        {
            ResponseMessage<DpiProductSupportOptions> responseMessage = new ResponseMessage<DpiProductSupportOptions>();
            responseMessage.ResultInfo = ResultInfo.GetSuccessResult();
            port = GetCorrectedPort(port);

            try
            {
                ResponseMessage<IDdbPortInfo> message = DdbFileConnection.ParseDdbPort(port);
                if (!message.ResultInfo.IsSuccess)
                {
                    responseMessage.ResultInfo = message.ResultInfo;
                    return responseMessage;
                }

                // The bits come from the record's SupportBits, while GetRealPorts reads
                // SchemaLevelData.ProductSupportBits.
                responseMessage.ResponseData = message.ResponseData.SupportBits;
            }
            catch (Exception ex)
            {
                responseMessage.ResultInfo = new ExceptionResult(ex);
            }

            return responseMessage;
        }

        public ResponseMessage<DpiProductExtendedSupportOptions> GetExtendedSupportBits(byte port, bool virtualPort)
        {
            ResponseMessage<DpiProductExtendedSupportOptions> responseMessage = new ResponseMessage<DpiProductExtendedSupportOptions>();
            responseMessage.ResultInfo = ResultInfo.GetSuccessResult();
            port = GetCorrectedPort(port);

            try
            {
                ResponseMessage<IDdbPortInfo> message = DdbFileConnection.ParseDdbPort(port);
                if (!message.ResultInfo.IsSuccess)
                {
                    responseMessage.ResultInfo = message.ResultInfo;
                    return responseMessage;
                }

                // Like GetSupportBits, this has no case that depends on virtualPort; it returns
                // the corrected port's ExtendedSupportBits as parsed.
                responseMessage.ResponseData = message.ResponseData.ExtendedSupportBits;
            }
            catch (Exception ex)
            {
                responseMessage.ResultInfo = new ExceptionResult(ex);
            }

            return responseMessage;
        }

        /// <summary>
        /// Lists each sub-port in the corrected port's PortList whose own record sets
        /// VirtualObjects, whether or not RealObjects is also set. A port with both bits therefore
        /// appears here and also in GetRealPorts.
        /// </summary>
        public ResponseMessage<List<byte>> GetActiveVirtualPorts(byte port, bool virtualPort, MessagePriority priority)
        {
            ResponseMessage<List<byte>> responseMessage = new ResponseMessage<List<byte>>();
            port = GetCorrectedPort(port);
            ResponseMessage<IDdbPortInfo> infoResponse = DdbFileConnection.ParseDdbPort(port);
            if (!infoResponse.ResultInfo.IsSuccess)
            {
                responseMessage.ResultInfo = infoResponse.ResultInfo;
                responseMessage.ResponseData = null;
                return responseMessage;
            }

            responseMessage.ResponseData = new List<byte>();

            foreach (byte subPort in infoResponse.ResponseData.PortList)
            {
                ResponseMessage<IDdbPortInfo> innerInfoResponse = DdbFileConnection.ParseDdbPort(subPort);
                // Unlike GetRealPorts, any failed sub-port parse aborts the list, including
                // unknown devices, and there is no try/catch, so exceptions from parsing
                // propagate.
                if (!innerInfoResponse.ResultInfo.IsSuccess)
                {
                    responseMessage.ResultInfo = innerInfoResponse.ResultInfo;
                    responseMessage.ResponseData = null;
                    return responseMessage;
                }

                if (EnumHelper.IsBitSetUInt64(innerInfoResponse.ResponseData.SchemaLevelData.ExtendedSupportBits, DpiProductExtendedSupportOptions.VirtualObjects))
                {
                    responseMessage.ResponseData.Add(subPort);
                }
            }

            responseMessage.ResultInfo = ResultInfo.GetSuccessResult();

            return responseMessage;
        }

        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The N41 and N45 status, feedback and command-reference reads and writes all throw
        /// NotSupportedException, so their callbacks are never invoked.
        /// </summary>
        public void ReadN41StsFdbkCmdRef(object userToken, MessagePriority priority, ReferenceAndFeedbackInformation refFdbkInfo, Response<StatusFeedback> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void WriteN41StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority, ReferenceAndFeedbackInformation refFdbkInfo, Response<CommandReference> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void ReadN45StsFdbkCmdRef(object userToken, MessagePriority priority, Response<StatusFeedback> clientCallback)
        {
            throw new NotSupportedException();
        }

        public void WriteN45StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority, Response<CommandReference> clientCallback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<TimeSpan> WriteControlTimeout(TimeSpan data)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Returns record 255 for port 0 when the connection asks for correction; subclasses
        /// may override to keep the port.
        /// </summary>
        protected virtual byte GetCorrectedPort(byte port)
        {
            // Only port 0 is remapped. With correction on, 0 becomes 255 and 3 stays 3; with it
            // off, every port is returned unchanged.
            if (DdbFileConnection.NeedsToCorrectPort && port == 0)
            {
                return 255;
            }

            return port;
        }
    }
}
