// Stand-in for an IEC 61131 target (PLC runtime) reached over ETCP on TCP: a simulated target listening on
// 127.0.0.1 with one resource, a variable memory addressed by VA and a run state. It answers the frames the OPC
// server sends (connect, dialog, state, capabilities, RDCC, buffer size, lock list, read, write, start, stop) from
// that memory and state; any other request gets an error answer. Frames: 8-byte header (code, reserved,
// notification ID, total length), values big-endian.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EtcpTargetSimulator
{
  public class TargetSimulator : IDisposable
  {
    const byte Answer = 0x80, ConnectAnswer = 0x80 + 76;
    const byte StateStarted = 5, StateStopped = 4;
    readonly byte[] memory = new byte[0x10000];
    readonly TcpListener listener;
    readonly List<TcpClient> clients = new List<TcpClient>();
    volatile bool running;

    /// <summary>Listens on 127.0.0.1; port 0 takes a free one (see Port).</summary>
    public TargetSimulator(int port)
    {
      listener = new TcpListener(IPAddress.Loopback, port);
      listener.Start();
      running = true;
      ResourceState = StateStarted;
      new Thread(AcceptLoop) { IsBackground = true, Name = "ETCP target" }.Start();
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
    public byte ResourceState { get; set; }
    public bool IsRunning { get { return ResourceState == StateStarted; } }

    /// <summary>The bytes of the memory at va, as the target holds them (big-endian).</summary>
    public byte[] Peek(uint va, int count)
    {
      lock (memory) { byte[] b = new byte[count]; Array.Copy(memory, va, b, 0, count); return b; }
    }

    public void Poke(uint va, byte[] bytes)
    {
      lock (memory) Array.Copy(bytes, 0, memory, va, bytes.Length);
    }

    public void Dispose()
    {
      running = false;
      listener.Stop();
      lock (clients) foreach (TcpClient c in clients) c.Close();
    }

    void AcceptLoop()
    {
      while (running)
      {
        TcpClient c;
        try { c = listener.AcceptTcpClient(); }
        catch (Exception) { return; }
        lock (clients) clients.Add(c);
        new Thread(() => Serve(c)) { IsBackground = true }.Start();
      }
    }

    void Serve(TcpClient client)
    {
      try
      {
        NetworkStream ns = client.GetStream();
        BinaryReader br = new BinaryReader(ns);
        MemoryStream first = new MemoryStream();
        BinaryWriter fw = new BinaryWriter(first);
        Put32(fw, 0);
        Put32(fw, 1);                    // dialog version
        fw.Write(Frame(ConnectAnswer, 0, Generic()));
        ns.Write(first.ToArray(), 0, (int)first.Length);
        while (running)
        {
          byte code = br.ReadByte();
          br.ReadByte();
          ushort notif = Get16(br);
          uint length = Get32(br);
          BinaryReader body = new BinaryReader(new MemoryStream(br.ReadBytes((int)length - 8)));
          byte[] answer = Handle(code, notif, body);
          ns.Write(answer, 0, answer.Length);
        }
      }
      catch (Exception) { }
      finally { client.Close(); }
    }

    byte[] Handle(byte code, ushort notif, BinaryReader rq)
    {
      MemoryStream ms = new MemoryStream();
      BinaryWriter w = new BinaryWriter(ms);
      switch (code)
      {
        case 7: case 8:                  // start / stop dialog
          return Frame((byte)(code + Answer), notif, Generic());
        case 30:                         // resource state
          w.Write(ResourceState);
          break;
        case 120:                        // capabilities: version 1.0, none, reserved
          w.Write((byte)1); w.Write((byte)0); Put32(w, 0); Put32(w, 0); Put32(w, 0); Put32(w, 0);
          break;
        case 119:                        // RDCC
          Put32(w, 7);
          break;
        case 123:                        // IXL buffer sizes
          Put32(w, 4096); Put32(w, 4096);
          break;
        case 24: ResourceState = StateStarted; break;
        case 25: ResourceState = StateStopped; break;
        case 1:
          if (!IsRunning) return Frame((byte)(code + 0xC0), notif, Generic(0x36));
          return Frame((byte)(code + Answer), notif, Read(rq));
        case 2:
          if (!IsRunning) return Frame((byte)(code + 0xC0), notif, Generic(0x36));
          Write(rq);
          return Frame((byte)(code + Answer), notif, Generic());
        default:
          if (code == 0x2a)              // locked list: no lock
          {
            rq.ReadByte();
            ushort start = Get16(rq);
            Put16(w, start); Put16(w, 0); Put16(w, 0);
            break;
          }
          return Frame((byte)(code + 0xC0), notif, Generic(0x31));
      }
      byte[] g = Generic();
      byte[] all = new byte[g.Length + ms.Length];
      g.CopyTo(all, 0);
      ms.ToArray().CopyTo(all, g.Length);
      return Frame((byte)(code + Answer), notif, all);
    }

    byte[] Read(BinaryReader rq)
    {
      MemoryStream ms = new MemoryStream();
      BinaryWriter w = new BinaryWriter(ms);
      ushort n = Get16(rq);
      Put16(w, n);
      for (int i = 0; i < n; i++)
      {
        uint va = Get32(rq) & 0x7FFFFFFF;
        byte type = rq.ReadByte();
        uint count = Get32(rq);
        Get32(rq);                       // size
        Put32(w, va); w.Write(type); Put32(w, count);
        lock (memory)
        {
          if (type == 6)                 // string: max, length, chars, terminator
          {
            int len = memory[va + 1];
            w.Write(memory, (int)va, 2 + len);
            w.Write((byte)0);
          }
          else
          {
            w.Write(memory, (int)va, SizeOf(type));
          }
        }
      }
      w.Write((byte)0xAA);
      return ms.ToArray();
    }

    void Write(BinaryReader rq)
    {
      ushort n = Get16(rq);
      for (int i = 0; i < n; i++)
      {
        uint va = Get32(rq) & 0x7FFFFFFF;
        byte type = rq.ReadByte();
        Get32(rq);                       // count
        byte[] value;
        if (type == 6)
        {
          byte max = rq.ReadByte(), len = rq.ReadByte();
          byte[] chars = rq.ReadBytes(len);
          rq.ReadByte();
          value = new byte[2 + len];
          value[0] = max; value[1] = len;
          chars.CopyTo(value, 2);
        }
        else
        {
          value = rq.ReadBytes(SizeOf(type));
        }
        Poke(va, value);
      }
    }

    static int SizeOf(byte type)
    {
      switch (type)
      {
        case 1: case 2: case 8: return 1;
        case 9: case 10: return 2;
        case 12: case 13: case 15: case 16: return 8;
        default: return 4;
      }
    }

    static byte[] Generic(byte rc = 0)
    {
      return new byte[] { 0, 0, 0, 0, rc, 0xAA };
    }

    static byte[] Frame(byte code, ushort notif, byte[] body)
    {
      MemoryStream ms = new MemoryStream();
      BinaryWriter w = new BinaryWriter(ms);
      w.Write(code); w.Write((byte)0); Put16(w, notif); Put32(w, (uint)(8 + body.Length));
      w.Write(body);
      return ms.ToArray();
    }

    static void Put16(BinaryWriter w, ushort v) { w.Write((byte)(v >> 8)); w.Write((byte)v); }
    static void Put32(BinaryWriter w, uint v) { Put16(w, (ushort)(v >> 16)); Put16(w, (ushort)v); }
    static ushort Get16(BinaryReader r) { byte[] b = r.ReadBytes(2); if (b.Length < 2) throw new EndOfStreamException(); return (ushort)(b[0] << 8 | b[1]); }
    static uint Get32(BinaryReader r) { return (uint)Get16(r) << 16 | Get16(r); }
  }
}
