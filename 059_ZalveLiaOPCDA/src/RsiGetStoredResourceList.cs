/*
 * Asks a resource for the numbers of its stored resources, up to 32 per reply, and hands them out
 * through a cursor. SendGetStoredResourceList clears the counts and the cursor and calls the
 * inherited SendMessage. ReadBodyFromNet records the total stored count and a fresh array of the
 * numbers in this reply, which NextStoredResource then returns one at a time.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	internal class RsiGetStoredResourceList : RsiMessageProc
	{
		private const byte ISA_RQ_CMG_RES_STOREDLISTGET = 84;
    private const byte MAX_RESOURCES_IN_LIST = 32;

    private byte reservedByte;
    private UInt16 resourceCountMax;
    private UInt16 storedResourceCount;
    private UInt16 storedResourceCountInList;
    private UInt16[] storedResourceList;

    private int index;
    
    public UInt16 StoredResourceCount
    {
      get 
      { 
        return (storedResourceCount); 
      }
    }

    public RsiGetStoredResourceList()
		{
			requestCode = ISA_RQ_CMG_RES_STOREDLISTGET;
			requestSize = 24;

      reservedByte = 0;
      // Sent in the request as the 16-bit maximum number of entries wanted.
      resourceCountMax = MAX_RESOURCES_IN_LIST;
      storedResourceCountInList = 0;
      storedResourceCount = 0;

      index = 0;
		}

    public void ResetListIndex()
    {
      index = 0;
    }

    public UInt16 NextStoredResource
    {
      get
      {
        // Returns 0 when nothing is listed, including before any reply, while storedResourceList
        // is still null.
        if (storedResourceCountInList == 0)
          return(0);

        UInt16 currentVariable = storedResourceList[index];

        // The cursor halts on the last entry: with entries 7 and 9, reads return 7, 9, 9 until
        // ResetListIndex is called.
        if (index < (storedResourceCountInList-1))
          index++;

        return(currentVariable);   
      }
    }
		
		public bool SendGetStoredResourceList(Stream theNetStream, BinaryReader br, 
			UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
        bool toBeReturned = true;

        storedResourceCount = 0;
        storedResourceCountInList = 0;
        index = 0;

        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendGetStoredResourceList : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;        
        OpcForm.OPCLog.Error("SendGetStoredResourceList : Exception ", e);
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

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt16(resourceCountMax);
      else
        bw.Write(resourceCountMax);
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
      // StoredResourceCount is the total reported by the reply; the count in this list is read
      // separately and is not exposed.
      if (BitConverter.IsLittleEndian)
        storedResourceCount = br.ReadLittleEndianUInt16();
      else
        storedResourceCount = br.ReadUInt16();

      if (BitConverter.IsLittleEndian)
        storedResourceCountInList = br.ReadLittleEndianUInt16();
      else
        storedResourceCountInList = br.ReadUInt16();
              
      // A new array of exactly the listed size is made for each reply, so no entries from a
      // previous reply remain.
      storedResourceList = new UInt16 [storedResourceCountInList];
      for (UInt16 i =0; i < storedResourceCountInList ; i++)
      {
        if (BitConverter.IsLittleEndian)
          storedResourceList[i] = br.ReadLittleEndianUInt16();
        else
          storedResourceList[i] = br.ReadUInt16();
      }
    }
  }
}
