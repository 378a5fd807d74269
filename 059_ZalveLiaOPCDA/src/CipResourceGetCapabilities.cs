using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Request that asks the controller for its resource version and a bit mask of optional features,
  /// tested against the ISA_RES_CAPS_* flags below.
  /// </summary>
  internal class CipResourceGetCapabilities : CipMessageProc
	{
    // Debugging Data export (SAVE) Capability 
    public const UInt32 ISA_RES_CAPS_STEP_DEBUG        = 0x00000001;

    // Existence of Long Jumps in the VM code 
    public const UInt32 ISA_RES_CAPS_LONG_JUMPS        = 0x00000002;

    // Variables values on memory address (ABSOLUTE) refresh Capability 
    public const UInt32 ISA_RES_CAPS_ADDR_VARREFRESH   = 0x00000004;

    // Capability of new (RSI2) bindings (Read/Write Real Time bindings).
    public const UInt32 ISA_RES_CAPS_NEW_BINDINGS      = 0x00000008;

    // Capability of LINT and ULINT (signed & unsigned 64 bit integer data types).
    public const UInt32 ISA_RES_CAPS_LINT              = 0x00000010;

    // Capability of LREAL (64 bit floating point data type).
    public const UInt32 ISA_RES_CAPS_LREAL             = 0x00000020;

    // Bit 7 of CAPS is FOR: Extended Information Get (complement of #22) Capability. 
    public const UInt32 ISA_RES_CAPS_INFOGET_EXT       = 0x00000040;

    // Bit 8 of CAPS is FOR:Sequence Of Events (SOE) Capability.
    public const UInt32 ISA_RES_CAPS_SOE               = 0x00000080;

    // Bit 9 of CAPS is FOR: MODBUS Server / Client Protocol Capability.
    public const UInt32 ISA_RES_CAPS_MODBUS            = 0x00000100;

    // Bit 10 of CAPS is FOR: Capability of New Binding Configuration Update Protocol for new binding WV_RV7 Option .
    public const UInt32 ISA_RES_CAPS_NEW_BIND_CONS_UPD = 0x00000200;

    // Bit 11 of CAPS is FOR: Capability of Very Fast Online Change With no limit to Lock time.
    public const UInt32 ISA_RES_CAPS_LOCK_COMPLEX      = 0x00000400;

    // Bit 12 of CAPS is FOR: Capability of Optimized Time Information and Control Protocol (v3).
    public const UInt32 ISA_RES_CAPS_OPT_TIC           = 0x00000800;

    // Bit 13 of CAPS is FOR: Support of Microseconds Cyclic time for RT & PID. Max=32767 us.
    public const UInt32 ISA_RES_CAPS_MICRO_CYC_TIME    = 0x00001000;

    // Bit 14 Offline to Made compatible Online Change Enhanced Capability :
    public const UInt32 ISA_RES_CAPS_ENH_ONLINE_CHANGE = 0x00002000;

    // Bit 15 of CAPS is FOR: Capability of Client/Server 61850 relative telegrams support.
    public const UInt32 ISA_RES_CAPS_SRV61850          = 0x00004000;
    
    
    /// <summary>
    /// Request code sent in the message header to select the capabilities query.
    /// </summary>
    private const byte ISA_RQ_RES_CAP_GET = 120;

    private byte reservedByte;
    private byte resourceVersionMajor;
    private byte resourceVersionMinor;
    private UInt32 resourceCapabilities;
    private UInt32 reservedDword;

	  public byte ResourceVersionMajor
	  {
		  get 
			{ 
			  return (resourceVersionMajor); 
			}
	  }
	  
    public byte ResourceVersionMinor
    {
      get 
      { 
        return (resourceVersionMinor); 
      }
    }
    
    public UInt32 ResourceCapabilities
    {
      get 
      { 
        return (resourceCapabilities); 
      }
    }
    
    public CipResourceGetCapabilities()
		{
			requestCode = ISA_RQ_RES_CAP_GET;
			// Covers the header plus the one reserved byte written by BuildBodyForNet.
			requestSize = 11;

			reservedByte = 0;
      resourceVersionMinor = 0;
      resourceVersionMajor = 0;
      resourceCapabilities = 0;
		}
		
		public bool SendResourceGetCapabilities(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
		{
			try
			{
        bool toBeReturned = true;
        
        // Cleared before each send so a failed or partial exchange leaves zeros rather than the
        // previous controller's values.
        resourceVersionMajor = 0;
        resourceVersionMinor = 0;
        resourceCapabilities = 0;
        
        toBeReturned = this.SendMessage(theNetStream, br, notificationID);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendResourceGetCapabilities : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;        
        OpcForm.OPCLog.Error("SendResourceGetCapabilities : Exception ", e);
        throw;
      }
      finally
      {
			  // The message disposes itself whatever the outcome, so an instance serves one
			  // exchange only.
			  this.Dispose();
      }
		}

    public override void BuildBodyForNet(BinaryWriter bw)
		{
      bw.Write(reservedByte);
    }
    
    /// <summary>
    /// Reply layout: major byte, minor byte, a 32-bit capability mask, then three 32-bit reserved
    /// words that must still be consumed to keep the reader aligned.
    /// </summary>
    public override void ReadBodyFromNet(BinaryReader br)
    {
      resourceVersionMajor = br.ReadByte();
      resourceVersionMinor = br.ReadByte();

      // On a little-endian host the helper reads the field in the wire order; on a big-endian host
      // the plain ReadUInt32 is used instead.
      if (BitConverter.IsLittleEndian)
        resourceCapabilities = br.ReadLittleEndianUInt32();
      else
        resourceCapabilities = br.ReadUInt32();
		
      if (BitConverter.IsLittleEndian)
        reservedDword = br.ReadLittleEndianUInt32();
      else
        reservedDword = br.ReadUInt32();
		        
		    // The same reserved field is overwritten each time; only the bytes consumed matter.
		    if (BitConverter.IsLittleEndian)
        reservedDword = br.ReadLittleEndianUInt32();
      else
        reservedDword = br.ReadUInt32();
      
			if (BitConverter.IsLittleEndian)
        reservedDword = br.ReadLittleEndianUInt32();
      else
        reservedDword = br.ReadUInt32();
    }    
  }
}
