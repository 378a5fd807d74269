// Example: builds a DPI and a CIP request, then decodes a reply and error replies into ResultInfo
// with their texts.
using System;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;

static class Program
{
    static void Main()
    {
        var dpi = new DpiMessage
        {
            Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Dpi, true, 2),
            ServiceType = DpiService.GetAttributeSingle,
            ClassNumber = 0x0F,
            InstanceNumber = 1,
            AttributeNumber = 7,
        };
        // The service is printed as a two-digit hex byte.
        Console.WriteLine("DPI request: {0}, service 0x{1:X2}", dpi, (byte)dpi.ServiceType);

        var cip = new CipMessage { ServiceNumber = 0x01, IOI = CipMessage.CreateIoi(1, 1, true) };
        Console.WriteLine("CIP request: service 0x{0:X2}, path {1}", cip.ServiceNumber, BitConverter.ToString(cip.IOI));

        int index = 0;
        var reply = new ResponseMessage<byte[]>(null, ResultInfo.GetSuccessResult(), new byte[] { 0x04, 0x00, 0x00, 0x34, 0x12 }, DateTime.UtcNow);
        // index is passed by ref, and the value below is read from wherever the call leaves it.
        ResultInfo decoded = DpiMessage.InterpretBaseDpi(reply, 2, ref index);
        Console.WriteLine("DPI reply: success {0}, value {1}", decoded.IsSuccess, BitConverter.ToUInt16(reply.ResponseData, index));

        // Each result type supplies its own caption and message text for its error code.
        Print(new DpiResultInfo((byte)DpiError.ObjectStateConflict, dpi));
        Print(new CipResultInfo(CIPGeneralStatus.ServiceNotSupported, null, cip));
        Print(new PcccResultInfo(0x10));
    }

    static void Print(ResultInfo result)
    {
        Console.WriteLine("{0}: {1}", result.ErrorMessage.Caption, result.ErrorMessage.WholeMessage);
    }
}
