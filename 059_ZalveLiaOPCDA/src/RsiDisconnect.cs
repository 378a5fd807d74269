/*
 * Builds a disconnect request made only of a common header with code 4 and size 16 for the given
 * resource and channel. The header is serialized into a memory buffer, then written to the stream.
 * No answer is read, and failures are logged and not rethrown, so callers never see an exception.
 */
using System;
using System.IO;



namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiDisconnect.
	/// Class to write disconnect request message
	/// </summary>
	internal class RsiDisconnect
	{
		private const byte INL_ISXL_DISCONNECT_QUE		= 4;
		
		public RsiDisconnect()
		{
		}

		public void SendDisconnect(Stream theNetStream, BinaryReader br, 
			ushort resNumber, ushort rsiChannel)
		{
			RsiCommonHeader rch					= null;
			BinaryWriter bw						= null;
			MemoryStream ms						= null;			
			
			try
			{
				ms	= new MemoryStream();
				bw	= new BinaryWriter(ms);
				rch = new RsiCommonHeader(INL_ISXL_DISCONNECT_QUE, 16, resNumber, rsiChannel);

				rch.BuildHeaderForNet(bw);

				// The whole serialized header goes out in one write, so the peer receives it as
				// one block rather than piece by piece.
				theNetStream.Write(ms.ToArray(), 0, (int)ms.Length);
			}
			catch (IOException ex) 
			{
				OpcForm.OPCLog.Error("SendDisconnect : Timeout " , ex);
			}
			catch (Exception ex) 
			{
				OpcForm.OPCLog.Error("SendDisconnect : Exception " , ex);
			}
			finally
			{
				if(ms != null)
				{
					
					ms.Close();
					ms = null;
				}

				if(bw != null)
				{
					
					bw.Close();
					bw = null;
				}
			}
		}
	}
}
