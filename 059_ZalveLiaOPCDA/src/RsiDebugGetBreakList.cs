/*
 * Fetches a list of breakpoints from a resource for a given start rank and pouNumber, and lets the
 * caller walk the result with a cursor. SendDebugGetBreakList clears the counts and the cursor,
 * stores the rank and pouNumber for BuildBodyForNet, and calls the inherited SendMessage.
 * ReadBodyFromNet fills the counts and breakpointList. Callers then read NextBreakpoint
 * repeatedly, use BreakpointCountInList to know how many entries are valid, and call
 * ResetListIndex to start over.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	internal class RsiDebugGetBreakList : RsiMessageProc
	{
    private const byte  ISA_RQ_DBG_BKP_LIST_GET = 55;
		private const ushort MAX_BREAKPOINT_IN_LIST = 32;
		
    private byte reservedByte;
    private ushort breakpointStartRank; 
    private ushort pouNumber;
    private ushort breakpointTotalCount;
    private ushort breakpointCountInList;
    
    /// <summary>
    /// Preallocated for 32 entries and only ever grown, so slots past BreakpointCountInList may
    /// hold entries from an earlier reply.
    /// </summary>
    private Str_breakpoint[] breakpointList;

    /// <summary>
    /// Cursor used by NextBreakpoint; it is reset to 0 by the constructor, by ResetListIndex and by
    /// each send.
    /// </summary>
    private int index;

    public ushort BreakpointCountInList
    {
      get 
      { 
        return (breakpointCountInList); 
      }
    }

    public ushort BreakpointTotalCount
    {
      get 
      { 
        return (breakpointTotalCount); 
      }
    }
    
    public ushort BreakpointMaxCountInList
    {
      get 
      { 
        return (MAX_BREAKPOINT_IN_LIST); 
      }
    }

    public Str_breakpoint NextBreakpoint
    {
      get
      {
        Str_breakpoint dummyBreakpoint, currentBreakpoint; 

        // An empty list yields a zeroed breakpoint (pouNumber 0, stepID 0) rather than an
        // exception.
        if (breakpointCountInList == 0)
        {
          dummyBreakpoint.pouNumber = 0;
          dummyBreakpoint.stepID = 0;
          return(dummyBreakpoint);
        }

        currentBreakpoint = breakpointList[index];

        // The cursor stops on the last entry, so with 3 entries successive reads return entries 0,
        // 1, 2, 2, 2 until ResetListIndex is called.
        if (index < (breakpointCountInList-1))
          index++;

        return(currentBreakpoint);   
      }
    }

    public RsiDebugGetBreakList()
		{
			requestCode = ISA_RQ_DBG_BKP_LIST_GET;
			requestSize = 28;

      reservedByte = 0;
      breakpointStartRank = 0;
      pouNumber = 0;
      breakpointCountInList = 0;
      breakpointTotalCount = 0;
      breakpointList = new Str_breakpoint[MAX_BREAKPOINT_IN_LIST];
      index = 0;
		}

    public void ResetListIndex()
    {
      index = 0;
    }
    
		public bool SendDebugGetBreakList(Stream theNetStream, BinaryReader br, ushort theStartRank, ushort thePouNumber, ushort destResNumber, ushort rsiChannel)
		{
			try
			{
        bool toBeReturned = true;

        breakpointTotalCount = 0;
        breakpointCountInList = 0;
        index = 0;
        breakpointStartRank = theStartRank;
        pouNumber = thePouNumber;
      
        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendDebugGetBreakList : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;        
        OpcForm.OPCLog.Error("SendDebugGetBreakList : Exception ", e);
        throw;
      }
      finally
      {
			  this.Dispose();
      }
		}

    public override void BuildBodyForNet(BinaryWriter bw)
		{
      // The body is one zero reserved byte, then the start rank, the maximum of 32 and pouNumber,
      // each as a 16-bit value.
      bw.Write(reservedByte);

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt16(breakpointStartRank);
      else
        bw.Write(breakpointStartRank);

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt16(MAX_BREAKPOINT_IN_LIST);
      else
        bw.Write(MAX_BREAKPOINT_IN_LIST);

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt16(pouNumber);
      else
        bw.Write(pouNumber);
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
      // The reply begins with a start rank, which replaces the stored one, followed by the total
      // count and the count in this list.
      if (BitConverter.IsLittleEndian)
        breakpointStartRank = br.ReadLittleEndianUInt16();
      else
        breakpointStartRank = br.ReadUInt16();
              
      if (BitConverter.IsLittleEndian)
        breakpointTotalCount = br.ReadLittleEndianUInt16();
      else
        breakpointTotalCount = br.ReadUInt16();
              
      if (BitConverter.IsLittleEndian)
        breakpointCountInList = br.ReadLittleEndianUInt16();
      else
        breakpointCountInList = br.ReadUInt16();

      // The array is grown only when the reply lists more entries than it can hold; for example,
      // 40 entries replace the 32-slot array with a 40-slot one.
      if (breakpointList.Length < breakpointCountInList)
        breakpointList = new Str_breakpoint[breakpointCountInList];
                   
      for (ushort i = 0; i < breakpointCountInList; i ++)
      {
        if (BitConverter.IsLittleEndian)
        { 
          // Each entry is a 16-bit pouNumber followed by a 32-bit stepID.
          breakpointList[i].pouNumber = br.ReadLittleEndianUInt16();
          breakpointList[i].stepID = br.ReadLittleEndianUInt32();
        }
        else
        {
          breakpointList[i].pouNumber = br.ReadUInt16();
          breakpointList[i].stepID = br.ReadUInt32();
        }
      }
    }    
  }
}
