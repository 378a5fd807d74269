/*
 * Requests a slice of a target's debug call stack and holds the reply for browsing.
 * SendDebugGetCallStack clears the previous results, stores the start rank and sends the message.
 * BuildBodyForNet writes the reserved byte, the start rank and the 32-entry limit, and
 * ReadBodyFromNet fills in the counts, the overflow flag and the entry array. Callers then walk
 * the entries with NextCallStackEntry and rewind with ResetListIndex.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  class RsiDebugGetCallStack : RsiMessageProc
  {

    const byte ISA_RQ_DBG_CALLSTACK_GET = 0x39;  // code for Debug Get Call Stack

    /// <summary>
    /// In general a call stack list has ISA_CALL_STACK_ENTRY_NUMBER entries, 
    /// but may be less if we request the last entries
    /// and some have already been executed.
    /// </summary>
    private const ushort MAX_CALL_STACK_ENTRY_IN_LIST = 32;

    public const byte ISA_RESCODETYPE_TIC = 0x01;
    public const byte ISA_RESCODETYPE_SCC = 0x02;

    private byte reservedByte;
    /// <summary>
    /// Sent as the first rank wanted, then overwritten with the start rank read back from the
    /// reply.
    /// </summary>
    private ushort callStackEntryStartRank;

    private ushort callStackEntryTotalCount;
    private ushort callStackEntryCountInList;
    /// <summary>
    /// Allocated once with 32 slots and reused; only the first callStackEntryCountInList slots
    /// belong to the latest reply.
    /// </summary>
    private Str_call_stack[] callStackList; // real list

    private bool stackOverflow;  // true if call stack is full => loop calls

    // member used to browse call stack entries in the list
    private int index;

    public ushort CallStackEntryTotalCount {
      get {
        return callStackEntryTotalCount;
      }
    }

    public ushort CallStackEntryCountInList {
      get {
        return callStackEntryCountInList;
      }
    }

    public ushort CallStackEntryMaxCountInLIst {
      get {
        return MAX_CALL_STACK_ENTRY_IN_LIST;
      }
    }

    public bool StackOverflow {
      get {
        return stackOverflow;
      }
    }

    /// <summary>
    /// Returns the entry at the cursor and advances it, but stops at the last entry: with 3
    /// entries, successive reads give entries 0, 1, 2, 2, 2. An empty list yields an all-zero entry
    /// and leaves the cursor where it is.
    /// </summary>
    public Str_call_stack NextCallStackEntry {

      get {
        Str_call_stack theEntry;

        if ( callStackEntryCountInList != 0 ) {
          theEntry = callStackList[index];
          if ( index < (callStackEntryCountInList - 1) ) {
            index++;
          }
          return theEntry;
        }
        else {
          theEntry.pouNumber = 0;
          theEntry.sfcVA = 0;
          theEntry.codeType = 0;
          theEntry.instanceVA = 0;
          return theEntry;
        }

      }
    }

    public RsiDebugGetCallStack ()
    {
      requestCode = ISA_RQ_DBG_CALLSTACK_GET;
      // 26 is the 21 used by the body-less requests plus 5 body bytes: one reserved byte and two
      // 16-bit values.
      requestSize = 26;

      reservedByte = 0;
      callStackEntryStartRank = 0;

      callStackEntryCountInList = 0;
      callStackEntryTotalCount = 0;
      callStackList = new Str_call_stack [MAX_CALL_STACK_ENTRY_IN_LIST];
      stackOverflow = false;

      index = 0;
    }

    public void ResetListIndex ()
    {
      index = 0;
    }

    public bool SendDebugGetCallStack (Stream theNetStream, BinaryReader br, ushort theStartRank, ushort destResNumber, ushort rsiChannel)
    {
      bool rsiSuccess = true;
      try {
        // Results of any earlier call are cleared first, so a send that throws before a reply is
        // read leaves zero counts rather than stale ones.
        callStackEntryTotalCount = 0;
        callStackEntryCountInList = 0;
        stackOverflow = false;

        index = 0;

        callStackEntryStartRank = theStartRank;

        rsiSuccess = SendMessage (theNetStream, br, destResNumber, rsiChannel);

        return rsiSuccess;
      }
      catch ( System.IO.IOException ioEx ) {

        // An IOException is recorded as a timeout status and any other exception as a system
        // error; both are logged and rethrown, and Dispose runs on every path, success included.
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error ("SendDebugGetCallStack : Timeout ", ioEx);
        throw;
      }
      catch ( Exception sysEx ) {

        rsiStatus = RsiError.Rsi_Err_SystemException;
        OpcForm.OPCLog.Error ("SendDebugGetCallStack : Exception ", sysEx);
        throw;
      }
      finally {
        Dispose ();
      }
    }

    public override void BuildBodyForNet (BinaryWriter bw)
    {
      bw.Write (reservedByte);
      if ( BitConverter.IsLittleEndian == true ) {
        bw.WriteLittleEndianUInt16 (callStackEntryStartRank);
      }
      else {
        bw.Write (callStackEntryStartRank);
      }
      if ( BitConverter.IsLittleEndian == true ) {
        // The request always asks for at most 32 entries, the size of callStackList.
        bw.WriteLittleEndianUInt16 (MAX_CALL_STACK_ENTRY_IN_LIST);
      }
      else {
        bw.Write (MAX_CALL_STACK_ENTRY_IN_LIST);
      }
    }

    public override void ReadBodyFromNet (BinaryReader br)
    {
      // read start rank
      if ( BitConverter.IsLittleEndian == true ) {
        callStackEntryStartRank = br.ReadLittleEndianUInt16 ();
      }
      else {
        callStackEntryStartRank = br.ReadUInt16 ();
      }

      // read TotalCount
      if ( BitConverter.IsLittleEndian == true ) {
        callStackEntryTotalCount = br.ReadLittleEndianUInt16 ();
      }
      else {
        callStackEntryTotalCount = br.ReadUInt16 ();
      }
      // read CountInList
      ushort countInList;
      if ( BitConverter.IsLittleEndian == true ) {
        countInList = br.ReadLittleEndianUInt16 ();
      }
      else {
        countInList = br.ReadUInt16 ();
      }
      // A count above 32 is refused before any entry is read, because it would index past the end
      // of callStackList.
      if ( countInList > MAX_CALL_STACK_ENTRY_IN_LIST ) {
        throw new InvalidDataException ("ReadBodyFromNet : call stack entry count " + countInList + " exceeds list size " + MAX_CALL_STACK_ENTRY_IN_LIST);
      }
      callStackEntryCountInList = countInList;
      // read stackOverflow
      stackOverflow = br.ReadBoolean ();


      // read sent entries
      for ( ushort i = 0; i < callStackEntryCountInList; i++ ) {
        // Each entry is 14 bytes: a 16-bit POU number, then three 32-bit values in this order.
        // After the 7-byte header (three 16-bit fields and one boolean byte), a count of 3 means
        // 42 entry bytes.
        if ( BitConverter.IsLittleEndian == true ) {
          callStackList[i].pouNumber = br.ReadLittleEndianUInt16 ();
          callStackList[i].sfcVA = br.ReadLittleEndianUInt32 ();
          callStackList[i].codeType = br.ReadLittleEndianUInt32 ();
          callStackList[i].instanceVA = br.ReadLittleEndianUInt32 ();
        }
        else {
          callStackList[i].pouNumber = br.ReadUInt16 ();
          callStackList[i].sfcVA = br.ReadUInt32 ();
          callStackList[i].codeType = br.ReadUInt32 ();
          callStackList[i].instanceVA = br.ReadUInt32 ();
        }
      }

    }
  }
}
