/*
 * Requests a batch of stored events from a device and decodes the reply into an array of event
 * records. SendGetEventList clears both counters and calls the inherited SendMessage.
 * BuildBodyForNet writes a body asking for at most 32 events, and ReadBodyFromNet fills the GMT
 * flag, the two counters and the array. Every exit from SendGetEventList, normal or by exception,
 * passes through Dispose. An IOException is recorded as a timeout and any other exception as a
 * system exception; both are logged and rethrown unchanged.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	internal class CipGetEventList : CipMessageProc
	{
    private const byte ISA_RQ_WNGGET = 86;
    private const byte EVENT_WITH_GMT = (byte)'X';
    private const byte EVENT_WITHOUT_GMT = (byte)'Y';
    private const ushort MAX_EVENT_IN_LIST = 32;

    private byte reservedByte;
    private byte withGmtOrNot;
    private ushort eventCountInList;
    private ushort eventCountRemaining;
    
    private Str_event[] eventList;
    
    public bool IsWithGmt
    {
      get 
      { 
        // True only for the flag byte 'X'; 'Y' and any other value give false.
        return (withGmtOrNot == EVENT_WITH_GMT); 
      }
    }

    public UInt16 EventCountInList
    {
      get 
      { 
        return (eventCountInList); 
      }
    }

    public UInt16 EventCountRemaining
    {
      get 
      { 
        return (eventCountRemaining); 
      }
    }
    
    public UInt16 EventMaxCountInList
    {
      get 
      { 
        return (MAX_EVENT_IN_LIST); 
      }
    }
    
    /// <summary>
    /// Null until a reply has been parsed. SendGetEventList resets the counters but not this array,
    /// so it can still hold an earlier reply's events while the counts read zero.
    /// </summary>
    public Str_event[] EventList // read only
    {
      get 
      { 
        return (eventList); 
      }
    }

    public CipGetEventList()
		{
			requestCode = ISA_RQ_WNGGET;
			requestSize = 14;

      reservedByte = 0;
      eventCountInList = 0;
      eventCountRemaining = 0;    
		}
		
		public bool SendGetEventList(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
		{
			try
			{
        bool toBeReturned = true;

        eventCountInList = 0;
        eventCountRemaining = 0;          

        toBeReturned = this.SendMessage(theNetStream, br, notificationID);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendGetEventList : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;        
        OpcForm.OPCLog.Error("SendGetEventList : Exception ", e);
        throw;
      }
      finally
      {
			  this.Dispose();
      }
		}

    public override void BuildBodyForNet(BinaryWriter bw)
		{
      // Two zero reserved bytes come first, then the 16-bit maximum count.
      bw.Write(reservedByte);
      bw.Write(reservedByte);

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt16(MAX_EVENT_IN_LIST);
      else
        bw.Write(MAX_EVENT_IN_LIST);
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
      // The reply holds one flag byte, the count in this list and the count remaining, then one
      // variable-length record per listed event.
      withGmtOrNot = br.ReadByte();

      if (BitConverter.IsLittleEndian)
        eventCountInList = br.ReadLittleEndianUInt16();
      else
        eventCountInList = br.ReadUInt16();
              
      if (BitConverter.IsLittleEndian)
        eventCountRemaining = br.ReadLittleEndianUInt16();
      else
        eventCountRemaining = br.ReadUInt16();

      // The array is sized from the reply's count, so a count of zero gives an empty array rather
      // than null.
      eventList = new Str_event [eventCountInList];
      for (UInt16 Index = 0; Index < eventCountInList; Index ++)
      {
        if (BitConverter.IsLittleEndian)
        {  
          // Each record starts with 17 fixed bytes: 32-bit number, 32-bit argument, 16-bit task
          // id, day, month, 16-bit year, hour, minute and second.
          eventList[Index].eventNumber    = br.ReadLittleEndianUInt32();
          eventList[Index].eventArgument  = br.ReadLittleEndianUInt32();
          eventList[Index].taskID         = br.ReadLittleEndianUInt16();

          eventList[Index].eventDay       = br.ReadByte();
          eventList[Index].eventMonth     = br.ReadByte();
          eventList[Index].eventYear      = br.ReadLittleEndianUInt16();  
          // The wire year is counted from 1900, so a raw 100 is stored as 2000.
          eventList[Index].eventYear = (UInt16) (eventList[Index].eventYear + 1900);        
          eventList[Index].eventHour      = br.ReadByte();
          eventList[Index].eventMinute    = br.ReadByte();
          eventList[Index].eventSecond    = br.ReadByte();
        }
        else
        {
          eventList[Index].eventNumber    = br.ReadUInt32();
          eventList[Index].eventArgument  = br.ReadUInt32();
          eventList[Index].taskID         = br.ReadUInt16();

          eventList[Index].eventDay       = br.ReadByte();
          eventList[Index].eventMonth     = br.ReadByte();
          eventList[Index].eventYear      = br.ReadUInt16();      
          eventList[Index].eventYear = (UInt16) (eventList[Index].eventYear + 1900);        
          eventList[Index].eventHour      = br.ReadByte();
          eventList[Index].eventMinute    = br.ReadByte();
          eventList[Index].eventSecond    = br.ReadByte();
        }
            
        // The description is a length byte followed by that many characters, decoded with the
        // reader's encoding; a length of 0 gives an empty string.
        byte size = br.ReadByte();
        char[] buff = new char [size];
        buff = br.ReadChars(buff.Length);
                
        // One more byte after the text is read and discarded, so the reader lands on the next
        // record.
        br.ReadByte();
        string str = new string(buff);
        
        eventList[Index].eventDescription = str;
      }
    }    
  }
}
