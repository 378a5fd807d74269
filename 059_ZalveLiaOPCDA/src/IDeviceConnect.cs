using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// The custom CIP driver: carries IXL frames to the device over one TCP link. Host and Port name the device's
  /// gateway; without them no frame can be sent.
  /// </summary>
  public class IDeviceConnect
  {
    public const string GetDriverName = "CUSTOMDRV";

    public static string Host;
    public static int Port;
    private static TcpClient link;
    private static readonly object linkLock = new object();

    /// <summary>
    /// Sends the frame held in txStream and returns a reader on the whole answer frame.
    /// </summary>
    public static bool SendIXLMessage(ushort notificationID, MemoryStream txStream, out BinaryReader br)
    {
      br = null;
      lock (linkLock)
      {
        try
        {
          if (link == null || !link.Connected)
          {
            if (Host == null)
            {
              return false;
            }
            link = new TcpClient(Host, Port);
          }
          NetworkStream ns = link.GetStream();
          ns.Write(txStream.ToArray(), 0, (int)txStream.Length);
          BinaryReader netRd = new BinaryReader(ns);
          byte[] header = netRd.ReadBytes((int)EtcpCommonHeader.BITSIZE);
          EtcpCommonHeader rx = new EtcpCommonHeader(notificationID);
          rx.ReadHeaderFromNet(new BinaryReader(new MemoryStream(header)));
          MemoryStream answer = new MemoryStream();
          answer.Write(header, 0, header.Length);
          byte[] body = netRd.ReadBytes((int)(rx.MessageLength - EtcpCommonHeader.BITSIZE));
          answer.Write(body, 0, body.Length);
          answer.Position = 0;
          br = new BinaryReader(answer);
          return true;
        }
        catch (Exception ex)
        {
          OpcForm.OPCLog.Error("IDeviceConnect: SendIXLMessage failed", ex);
          if (link != null)
          {
            link.Close();
            link = null;
          }
          return false;
        }
      }
    }

    public bool IsConnected()
    {
      lock (linkLock)
      {
        return link != null && link.Connected;
      }
    }
  }
}
