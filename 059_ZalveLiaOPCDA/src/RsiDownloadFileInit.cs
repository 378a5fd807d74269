/*
 * Sends a file name to a resource over an RSI channel as a fixed-size, zero-padded field, with
 * fixed request and answer sizes set in the constructor. BuildBodyForNet truncates or pads the
 * name and writes the result back into fileName. The instance is disposed on every exit from
 * SendDownloadFileInit.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	internal class RsiDownloadFileInit : RsiMessageProc
	{
    private const byte ISA_RQ_DWN_FIL_INIT = 58;
    private const byte MAX_FILE_NAME = 31; // The arraySize is 31 + 1 for the end null character

    private byte reservedByte;
    private string fileName;

    public string FileName
    {
      get 
      { 
        return (fileName); 
      }
      set 
      { 
        fileName = value; 
      }
    }

    public RsiDownloadFileInit(string theFileName)
		{
			requestCode = ISA_RQ_DWN_FIL_INIT;

      requestSize = 54;
      answerSize = 22;
			
			reservedByte = 0;
	    fileName = theFileName;
		}
		
		
		public bool SendDownloadFileInit(Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
        bool toBeReturned = true;

        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendDownloadFileInit : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;        
        OpcForm.OPCLog.Error("SendDownloadFileInit : Exception ", e);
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

      // FileName must be non-null here. Names longer than 31 characters are cut to 31, and shorter
      // ones are padded with '\0' characters, so "abc" becomes "abc" plus 28 padding characters.
      // FileName returns this adjusted value afterwards.
      if (fileName.Length > MAX_FILE_NAME)
        fileName = fileName.Remove(MAX_FILE_NAME);

      char[] buff  = new char [MAX_FILE_NAME - fileName.Length];  
      string cpad = new string(buff);
      fileName += cpad;

      char[] f1 = fileName.ToCharArray();
      bw.Write(f1);

      // End null char
      bw.Write((byte) 0);
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
    }    
  }
}
