/*
 * Sends one chunk of module data, with its offset and a module type, to a resource over an RSI
 * channel, and reads back type, size and offset fields. SendDownloadOptionalModulePacket stores
 * the data, its length and its offset, computes requestSize from the data length, and calls the
 * inherited SendMessage. BuildBodyForNet writes the fixed fields and then the raw bytes. The reply
 * parsed by ReadBodyFromNet overwrites ModuleType, PacketSize and PacketOffset, so after a send
 * those properties show the reply's values.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  internal class RsiDownloadOptionalModulePacket : RsiMessageProc
	{
    private const byte ISA_RQ_DWN_OPMD_PKT = 21;
    
    private const byte ISA_DSA_RESSYM   = 1;
    private const byte ISA_DSA_RESUDAT  = 2;
    private const byte ISA_DSA_RESEZS   = 3;
    
    private byte reservedByte;
    private byte moduleType;
    private UInt32 packetOffset;
    private UInt32 packetSize;
    private byte[] packetData;

    /// <summary>
    /// This value persists across sends. Set it before calling SendDownloadOptionalModulePacket to
    /// change what BuildBodyForNet writes, and note that each reply overwrites it.
    /// </summary>
    public byte ModuleType
    {
      get 
      { 
        return (moduleType); 
      }
      set 
      { 
        moduleType = value; 
      }
    }    
    public UInt32 PacketSize
    {
      get 
      { 
        return (packetSize); 
      }
      set 
      { 
        packetSize = value; 
      }
    }    
    public UInt32 PacketOffset
    {
      get 
      { 
        return (packetOffset); 
      }
      set 
      { 
        packetOffset = value; 
      }
    }    
    
    public RsiDownloadOptionalModulePacket()
		{
			requestCode = ISA_RQ_DWN_OPMD_PKT;
			
			reservedByte = 0;
      packetOffset = 0;
      packetSize = 0;		
      moduleType = ISA_DSA_RESSYM;  // For default, it's symbol download.
		}
		
		public bool SendDownloadOptionalModulePacket(Stream theNetStream, BinaryReader br, UInt32 modPacketOffset, byte[] modPacketData, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
        bool toBeReturned = true;

        packetData = modPacketData;
        // A null modPacketData throws at Length; the exception is caught as a system exception,
        // logged and rethrown.
        packetSize = (UInt32) modPacketData.Length;
        packetOffset = modPacketOffset;
        // requestSize is rebuilt from scratch on every send to 32 plus the data length, so a
        // 100-byte packet gives 132.
        requestSize = 16;   // Set request size without packet data.

        requestSize += 3;   // reservedByte x2, moduleType
        requestSize += 1;

        requestSize += 8;   // packetSize, packetOffset
        requestSize += packetSize;   // packetData
        requestSize += 4;

        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendDownloadOptionalModulePacket : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;
        OpcForm.OPCLog.Error("SendDownloadOptionalModulePacket : Exception ", e);
        throw;
      }
      finally
      {
			  this.Dispose();
      }
		}

    public override void BuildBodyForNet(BinaryWriter bw)
		{
      bw.Write(reservedByte);              
      bw.Write(reservedByte);              

      // Write module type
      bw.Write(moduleType);

      // Write packetSize
      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt32(packetSize);
      else
        bw.Write(packetSize);

      // Write packetOffset
      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt32(packetOffset);
      else
        bw.Write(packetOffset);
        
      // The bytes are written as they are, with no length prefix; packetSize, written above,
      // already carries the length.
      bw.Write(packetData);        // Write modulePacket
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
      // The reply is read as one byte into reservedByte, then the module type, then the 32-bit
      // size and offset.
      reservedByte = br.ReadByte();              
      moduleType = br.ReadByte();              
 
      // Same as send message   
      if (BitConverter.IsLittleEndian)
        packetSize = br.ReadLittleEndianUInt32();
      else
        packetSize = br.ReadUInt32();

      if (BitConverter.IsLittleEndian)
        packetOffset = br.ReadLittleEndianUInt32();
      else
        packetOffset = br.ReadUInt32();
    }    
  }
}
