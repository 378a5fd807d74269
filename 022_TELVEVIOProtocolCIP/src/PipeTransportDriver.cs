/*
 * Sends a CIP request through a pipe client, which is created on the first send and reused
 * afterward. Status comes from the transaction's general status. The error code and additional
 * status are filled only when the send fails and an error object exists. Reply bytes are copied
 * from the transaction's data whenever present.
 */
using SELDALOR.PipeBase;
using SELDALOR.PipeClient;

namespace TELVEVIO.Protocol.CIP
{
    public class PipeTransportDriver : ICIPTransport
    {
        private Client pipeClient;

        public PipeTransportDriver()
        {
        }

        public CIPResponse SendMessage(uint service, uint classCode, uint instance, uint attribute, byte[] data)
        {
            var response = new CIPResponse();
            if (this.pipeClient == null) this.pipeClient = new Client();
            PipeTransaction trans = new CIPMessageTransaction(classCode, instance, attribute, (byte) service, data);

            bool success = this.pipeClient.SendMessage(ref trans);
            response.Status = (int) trans.GeneralStatus;
            var cipTrans = trans as CIPMessageTransaction;
            if (!success && trans.ErrorObject != null)
            {
                response.ErrorCode = trans.ErrorObject.ErrorCode;
                response.AdditionalStatus = this.MakeUINT(trans.AdditionalStatus);
            }

            if (cipTrans != null && cipTrans.Data != null)
            {
                byte[] buf = cipTrans.Data.ToArray();
                response.ResponseData = buf;
            }

            return response;
        }

        /// <summary>
        /// Joins a two-element list into one value, with element 1 as the high byte. For example,
        /// [0x34, 0x12] gives 0x1234, and any other count gives 0.
        /// </summary>
        private uint MakeUINT(System.Collections.Generic.List<uint> data)
        {
            if (data.Count != 2) return 0;
            uint res = 0;
            uint t1 = data[1] << 8;
            uint d = data[0];
            res = t1 | d;
            return res;
        }
    }
}
