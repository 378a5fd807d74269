// Example: the FenleRo driver connects to the simulated device at the path given (default
// AB_ETH-1\127.0.0.1), reads the Identity object with Get_Attributes_All and prints the reply.
using System;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.FenleRo;
using BRIROTO.Comm.Message;

static class Program
{
    static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : @"AB_ETH-1\127.0.0.1";
        using (var connection = new FenleRoCommConnection())
        {
            ResultInfo open = connection.Open(path);
            if (!open.IsSuccess)
            {
                Console.WriteLine("Open {0} failed: {1} - {2}", path, open.ErrorMessage.Header, open.ErrorMessage.Message);
                return 1;
            }
            // Service 0x01 to class 1, instance 1; its reply is read below at fixed offsets, so it
            // has to follow that layout.
            var reply = connection.SendSynchronous(new CipMessage { ServiceNumber = 0x01, IOI = CipMessage.CreateIoi(1, 1, true) });
            if (!reply.ResultInfo.IsSuccess)
            {
                Console.WriteLine("{0}: {1}", reply.ResultInfo.ErrorMessage.Caption, reply.ResultInfo.ErrorMessage.Message);
                return 1;
            }
            // Bytes 8 and 9 are skipped, byte 14 holds the name's length and the name starts at
            // byte 15. A reply shorter than 15 plus that length makes BitConverter or GetString
            // throw.
            byte[] d = reply.ResponseData;
            Console.WriteLine("Vendor {0}, device type {1}, product code {2}, revision {3}.{4}, serial {5:X8}, name {6}",
                BitConverter.ToUInt16(d, 0), BitConverter.ToUInt16(d, 2), BitConverter.ToUInt16(d, 4), d[6], d[7],
                BitConverter.ToUInt32(d, 10), Encoding.ASCII.GetString(d, 15, d[14]));
            connection.Close();
        }
        return 0;
    }
}
