/*
 * Talks to a multi-drive node through PCCC typed reads and writes of the N44:0 file: one read
 * returns five status and feedback pairs, and one write sends five command and reference pairs.
 * Each operation has a synchronous form and an asynchronous form. The synchronous form builds the
 * message, sends it with SendSynchronous and interprets the reply. The asynchronous form passes
 * the same message to SendMessage with a handler that interprets the reply and calls the caller's
 * callback. The message builders and interpreters are shared by both forms, so a change to a
 * layout applies to both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI.Cip;
using BRIROTO.DataModel;
using BRIROTO.Cip.Basic;

using ElnoVan;


namespace BRIROTO.StdDrive.DSI.MultiDriveNode
{
    class DsiMultiDriveNodeDpiTranslator : DsiNodeDpiTranslator, IDsiNodeTranslator
    {
        ////////////////////////////////////////////////////////////////////////////////
        //
        //Public
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region Public


        #region Implicit Write

        public override ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>> GetStatusFeedback(MessagePriority priority)
        {
            // The synchronous path interprets the reply with a null user token, where the
            // asynchronous path passes the caller's token.
            OnlineMessage message = GetStsFdbkMessage(priority);
            OnlineResponseMessage responseMessage = SendSynchronous(message);
            return InterpretStsFdbk(responseMessage, null);
        }

        public override void GetStatusFeedback(object userToken, MessagePriority priority, Response<List<ValuePair<DsiNetworkStatuses, UInt16>>> callback)
        {
            SendMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>>(userToken, null, callback, ReadStsFdbkHndlr, GetStsFdbkMessage(priority));
        }
        #endregion

        #endregion

        #region Private

        #region Read Active Info

        private void ReadStsFdbkHndlr(OnlineResponseMessage response, object clientToken, Response<List<ValuePair<DsiNetworkStatuses, UInt16>>> callback)
        {
            callback(InterpretStsFdbk(response, clientToken));
        }

        private ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>> InterpretStsFdbk(OnlineResponseMessage response, Object userToken)
        {
            // On a failed send, the caller gets the failure result, no list and the reply's
            // timestamp; ResponseData is not read.
            if (!response.ResultInfo.IsSuccess)
                return new ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>>(userToken, response.ResultInfo, null, response.ReceiveTimeStamp);

            var retList = new List<ValuePair<DsiNetworkStatuses, UInt16>>();
            // Each pair is two UInt16 values read with BitConverter in machine byte order. The
            // first pair takes its status at byte 4 and its value at byte 8, skipping bytes 6 and
            // 7. The other four pairs follow in 4-byte steps from byte 10 to byte 24, so
            // ResponseData must hold at least 26 bytes.
            retList.Add(new ValuePair<DsiNetworkStatuses,UInt16>((DsiNetworkStatuses)BitConverter.ToUInt16(response.ResponseData, 4), BitConverter.ToUInt16(response.ResponseData, 8)));
            retList.Add(new ValuePair<DsiNetworkStatuses,UInt16>((DsiNetworkStatuses)BitConverter.ToUInt16(response.ResponseData, 10), BitConverter.ToUInt16(response.ResponseData, 12)));
            retList.Add(new ValuePair<DsiNetworkStatuses,UInt16>((DsiNetworkStatuses)BitConverter.ToUInt16(response.ResponseData, 14), BitConverter.ToUInt16(response.ResponseData, 16)));
            retList.Add(new ValuePair<DsiNetworkStatuses,UInt16>((DsiNetworkStatuses)BitConverter.ToUInt16(response.ResponseData, 18), BitConverter.ToUInt16(response.ResponseData, 20)));
            retList.Add(new ValuePair<DsiNetworkStatuses,UInt16>((DsiNetworkStatuses)BitConverter.ToUInt16(response.ResponseData, 22), BitConverter.ToUInt16(response.ResponseData, 24)));

            return new ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>>(userToken, ResultInfo.GetSuccessResult(), retList, response.ReceiveTimeStamp);
        }

        private PcccMessage GetStsFdbkMessage(MessagePriority priority)
        {
            PcccMessage messageOut = new PcccMessage();
            // 0x0B asks for 11 words, the same count that the write builds.
            messageOut.MakeTypedReadNFileMessage("N44:0", 0x0B);
            messageOut.Priority = priority;
            return messageOut;
        }

        #endregion

        #region override: Release Reference

        #region Write

        public override ResponseMessage SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, MessagePriority priority)
        {
            OnlineMessage message = GetCmdRefMessage(toWrite, priority);
            OnlineResponseMessage responseMessage = SendSynchronous(message);
            return InterpretCmdRef(responseMessage, null);
        }

        public override void SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, object userToken, MessagePriority priority, Response callback)
        {
            // The untyped callback is wrapped in a lambda so that it fits the typed
            // Response<object> that SendMessage expects.
            SendMessage<Object>(userToken, null, response => callback(response), WriteCmdRefHndlr, GetCmdRefMessage(toWrite, priority));
        }
        private void WriteCmdRefHndlr(OnlineResponseMessage response, object clientToken, Response<object> callback)
        {
            callback(InterpretCmdRef(response, clientToken));
        }

        private ResponseMessage<object> InterpretCmdRef(OnlineResponseMessage response, Object userToken)
        {
            // Both outcomes pass the reply's ResultInfo through unchanged with no payload, so
            // success or failure is decided by the send alone.
            if (!response.ResultInfo.IsSuccess)
                return new ResponseMessage<object>(userToken, response.ResultInfo, null, response.ReceiveTimeStamp);
            return new ResponseMessage<object>(userToken, response.ResultInfo, null, response.ReceiveTimeStamp);
        }

        private PcccMessage GetCmdRefMessage(SortedList<byte, DsiCmdRefData> toWrite, MessagePriority priority)
        {
            List<Int16> dataOut = new List<Int16>();
            // Slots 0 to 4 are always written; any keys above 4 in toWrite are not sent.
            for (Byte i = 0; i < 5; i++)
            {
                DsiCmdRefData dataIn;
                // A missing slot is filled with a zero command and a zero signed-short reference,
                // so the word count never changes.
                if(!toWrite.TryGetValue(i, out dataIn))
                    dataIn = new DsiCmdRefData()
                                {
                                    Command = new KindredData<DsiNetworkCommands>(0),
                                    InternalRef = new KindredData<DsiInternalValue>(new DsiInternalValue(0, DsiParameterType.SignedShort))
                                };
                dataOut.Add((Int16)dataIn.Command.Value_Data);
                // Only slot 0 gets an extra zero word between its command and its reference. This
                // gives 5 × 2 + 1 = 11 words: command 0, zero, reference 0, then command 1,
                // reference 1, and so on.
                if (i == 0)
                    dataOut.Add(0);
                dataOut.Add((Int16)dataIn.InternalRef.Value_Data.Value);

            }

            PcccMessage messageOut = new PcccMessage();
            messageOut.MakeTypedWriteNFileMessage("N44:0", dataOut.ToArray());
            messageOut.Priority = priority;
            return messageOut;
        }

        #endregion

        protected override Translator CloneWithoutData()
        {
            // Returns a new instance built with the parameterless constructor.
            return new DsiMultiDriveNodeDpiTranslator();
        }


        #endregion

        #endregion
    }
}
