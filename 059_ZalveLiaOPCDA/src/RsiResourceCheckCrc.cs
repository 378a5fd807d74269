// RSI form of EtcpResourceCheckCrc (EtcpResourceCheckCrc.cs): the same request, sent over the RSI link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Asks the controller to compare its database checksum with the value given.
	/// </summary>
	internal class RsiResourceCheckCrc : RsiMessageProc
	{
    private const byte ISA_RQ_RES_RDBCRCCHK = 118;
    /// <summary>
    /// Reply code meaning the checksum did not match.
    /// </summary>
    private const byte ISA_RC_BADRDBCRC = 120;

    private byte reservedByte;
    private uint crcToCheck;

    public RsiResourceCheckCrc()
		{
			requestCode = ISA_RQ_RES_RDBCRCCHK;
			// Covers the header plus two reserved bytes and the 32-bit checksum.
			requestSize = 16;

    	reservedByte = 0;
		}
		
		public bool SendResourceCheckCrc(System.IO.Stream theNetStream, BinaryReader br, uint theCrcToCheck, ushort destResNumber, ushort rsiChannel)
		{
			try
			{
        bool toBeReturned = true;

        crcToCheck = theCrcToCheck;
        
        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendResourceCheckCrc : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;        
        OpcForm.OPCLog.Error("SendResourceCheckCrc : Exception ", e);
        throw;
      }
      finally
      {
			  this.Dispose();
      }
		}

    /// <summary>
    /// Reserved bytes go first, then the checksum in the same byte order as the other numeric
    /// fields.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
		{
      bw.Write(reservedByte);
      bw.Write(reservedByte);

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt32(crcToCheck);
      else
        bw.Write(crcToCheck);
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
    }    
  }
}
