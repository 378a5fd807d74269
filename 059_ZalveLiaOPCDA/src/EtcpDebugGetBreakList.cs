/*
 * Builds and parses one debug request that fetches a page of breakpoints (POU number and step ID)
 * from the target. A caller sets the start rank and POU through SendDebugGetBreakList, which
 * clears the previous result and hands off to the inherited SendMessage. BuildBodyForNet writes
 * the request body, and ReadBodyFromNet fills the fixed 32-slot array and the counters from the
 * reply. Results are then read one at a time through NextBreakpoint, and ResetListIndex rewinds
 * the cursor.
 */
#region Using directives

using System;
using System.Net.Sockets;
using System.IO;

using Softing.OPCToolbox;

using log4net;

#endregion


namespace ZalveLia.OPC.DA
{
	#region EtcpDebugGetBreakList definition class

	internal class EtcpDebugGetBreakList : EtcpMessageProc
	{
		#region Const
		private const byte ISA_RQ_DBG_BKP_LIST_GET = 55;
		/// <summary>
		/// Page size sent in every request and the capacity of breakpointList; replies longer than
		/// this are truncated when parsed.
		/// </summary>
		private const UInt16 MAX_BREAKPOINT_IN_LIST = 32;
		#endregion Const

		#region Private Member Variables
		private byte reservedByte;
        private UInt16 breakpointStartRank;
		private UInt16 pouNumber;
		private UInt16 breakpointTotalCount;
		private UInt16 breakpointCountInList;
		private Str_breakpoint[] breakpointList;
		/// <summary>
		/// Cursor into breakpointList used by NextBreakpoint; reset by ResetListIndex, by the
		/// constructor and by each new send.
		/// </summary>
		private int index;
		

		#endregion Private Member Variables
		#region Public Property Methods

		/// <summary>
		/// Nb of breakpoints to be read
		/// </summary>
		public UInt16 BreakpointCountInList
		{
			get
			{
				return this.breakpointCountInList;
			}
		}
		/// <summary>
		/// Total nb of breakpoints
		/// </summary>
		public UInt16 BreakpointTotalCount
		{
			get
			{
				return this.breakpointTotalCount;
			}
		}
		/// <summary>
		/// Max nb of breakpoints allowed by the protocol
		/// </summary>
		public UInt16 BreakpointMaxCountInList
		{
			get
			{
				return MAX_BREAKPOINT_IN_LIST;
			}
		}

		public Str_breakpoint NextBreakpoint
		{
			get
			{
				// When the list has entries, the cursor advances after each read but stops on the
				// last one, so calls past the end keep returning the final breakpoint: with 3
				// entries, successive calls yield entries 0, 1, 2, 2, 2. An empty list yields a
				// zeroed breakpoint instead.
				if (this.breakpointCountInList != 0)
				{	// pas la fin de la liste
					Str_breakpoint breakpoint = this.breakpointList[this.index] ;
					if (this.index < (this.breakpointCountInList-1))
						this.index++;
					return breakpoint;
				}
				else
				{
					Str_breakpoint breakpoint;
					breakpoint.pouNumber = 0;
					breakpoint.stepID = 0;
					return breakpoint;
				}

			}
		}

		#endregion Public Property Methods


		#region Constructor Logic

		/// <summary>
		/// Default Constructor
		/// </summary>
		public EtcpDebugGetBreakList() : base()
		{
			this.requestCode = ISA_RQ_DBG_BKP_LIST_GET;
			requestSize = 17;
			this.reservedByte = 0;
			this.breakpointStartRank = 0;
			this.pouNumber = 0;

			breakpointCountInList = 0;
			breakpointTotalCount = 0;
			breakpointList = new Str_breakpoint[MAX_BREAKPOINT_IN_LIST];
			this.index = 0 ;
		}

		#endregion
		public void ResetListIndex()
		{
			this.index = 0 ;
		}
		/// <summary>
		/// Main method that sends a request to get breakpoint list
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <returns></returns>
		public bool SendDebugGetBreakList(  NetworkStream theNetStream, BinaryReader br, UInt16 theStartRank, UInt16 thePouNumber, UInt16 notificationID)
		{
			try
			{

				bool theRetVal = true;

				// Counts and cursor are cleared before sending, so no count from an earlier call
				// carries into this one.
				this.breakpointTotalCount = 0;
				this.breakpointCountInList = 0;
				this.index = 0;
				// Pack the Request & send it 
				this.breakpointStartRank = theStartRank;
				this.pouNumber = thePouNumber;

				theRetVal = this.SendMessage( theNetStream, br, notificationID);


				return theRetVal;
			}
			catch (System.IO.IOException ex)
			{
				// Both catch blocks record an error status and log before rethrowing, so the
				// caller still gets the exception; the finally block disposes this object on every
				// path.
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDebugGetBreakList : Timeout ", ex);
				throw;
			}
			catch (Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException ;
				OpcForm.OPCLog.Error("SendDebugGetBreakList : Exception ",ex );
				throw;
			}
			finally
			{
				this.Dispose();
			}
		}

		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// The body is seven bytes: a reserved byte, the start rank, the requested page size
			// (always MAX_BREAKPOINT_IN_LIST), then the POU number.
			bw.Write(this.reservedByte);
			if (System.BitConverter.IsLittleEndian)
			{	// littel endian
				bw.WriteLittleEndianUInt16(this.breakpointStartRank);
			}
			else
			{	// big endian
				bw.Write(this.breakpointStartRank);
			}

			if (System.BitConverter.IsLittleEndian)
			{	// littel endian
				bw.WriteLittleEndianUInt16(MAX_BREAKPOINT_IN_LIST);
			}
			else
			{	// big endian
				bw.Write(MAX_BREAKPOINT_IN_LIST);
			}


			if (System.BitConverter.IsLittleEndian)
			{	// littel endian
				bw.WriteLittleEndianUInt16(this.pouNumber);
			}
			else
			{	// big endian
				bw.Write(this.pouNumber);
			}
		}

		public override void  ReadBodyFromNet(BinaryReader br)
		{
			// The reply starts with three 16-bit fields, read into start rank, total count and
			// count in this page, in that order.
			if (System.BitConverter.IsLittleEndian)
			{	// littel endian
				this.breakpointStartRank = br.ReadLittleEndianUInt16();
			}
			else
			{	// big endian
				this.breakpointStartRank = br.ReadUInt16();
			}

			if (System.BitConverter.IsLittleEndian)
			{	// littel endian
				this.breakpointTotalCount = br.ReadLittleEndianUInt16();
			}
			else
			{	// big endian
				this.breakpointTotalCount = br.ReadUInt16();
			}


			if (System.BitConverter.IsLittleEndian)
			{	// littel endian
				this.breakpointCountInList = br.ReadLittleEndianUInt16();
			}
			else
			{	// big endian
				this.breakpointCountInList = br.ReadUInt16();
			}

			if (this.breakpointCountInList != 0)
			{	// there is __breakpointCountInList__ group of id to read
				// Every entry (a 16-bit POU number then a 32-bit step ID) is read, even beyond the
				// array size, so the reader ends up past the whole reply; only the first 32 are
				// stored.
				for (UInt16 index = 0; index < this.breakpointCountInList; index++)
				{
					UInt16 readPouNumber;
					UInt32 readStepID;

					if (System.BitConverter.IsLittleEndian)
					{	// littel endian
						readPouNumber = br.ReadLittleEndianUInt16();
						readStepID = br.ReadLittleEndianUInt32();
					}
					else
					{	// big endian
						readPouNumber = br.ReadUInt16();
						readStepID = br.ReadUInt32();
					}

					if (index < this.breakpointList.Length)
					{
						this.breakpointList[index].pouNumber = readPouNumber;
						this.breakpointList[index].stepID = readStepID;
					}
				}

				// Clamp so that NextBreakpoint never indexes past the array: a reply claiming 40
				// entries consumes all 40 from the stream but reports 32.
				if (this.breakpointCountInList > this.breakpointList.Length)
				{
					this.breakpointCountInList = (UInt16)this.breakpointList.Length;
				}
			}

		}
	}
	#endregion EtcpDebugGetList definition class
}
