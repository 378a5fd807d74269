/*
 * Holds one CIP request's outcome: Status is -1 until a transport sets it, plus the error code,
 * additional status and reply bytes.
 */
namespace TELVEVIO.Protocol.CIP
{
    public delegate void DelegateLogMessage(string text);
    public class CIPResponse
    {

        public CIPResponse()
        {
            ResponseData = null;
            Status = -1;
        }

        public int Status { get; set; }

        public long ErrorCode { get; set; }

        public uint AdditionalStatus { get; set; }

        public byte[] ResponseData { get; set; }

    }
}
