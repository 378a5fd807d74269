/*
 * Manages the RSI session for this thread. ConnectToLogicalModule opens channels and dialogs to
 * the CMG, the IXD and each project resource, then reads the target's RDCC and buffer limits;
 * DisconnectFromTarget and DisconnectLogical tear these down. HalfMinuteUpdate polls resource
 * state and CRC, and on a CRC change invalidates the read cache, waits for acknowledgement and
 * reloads symbol tables. RefreshLockFlag pages through lock lists to flag cached reads, and
 * GetValueFromCache builds or reuses cache entries. In the shared resourceRsiChannels table and
 * the two fixed channel fields, 0xffff marks a channel as closed.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Threading;
using System.Security;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using log4net;

using Softing.OPCToolbox;
#endregion

namespace ZalveLia.OPC.DA
{
	#region IsaComRsiThread Defintion class

	internal partial class IsaComRsiThread : IsaComThread
	{
		#region ConnectToLogicalModule

		/// <summary>
		/// Runs the connect sequence in a fixed order and returns false at the first failed step:
		/// CMG connect, dialog and optional password; the same for the IXD; per-resource connects;
		/// then RDCC and buffer sizes. The one RsiConnect object is reused, and its ChannelID is
		/// read right after each connect.
		/// </summary>
		public override bool ConnectToLogicalModule()
		{


			targetRunning = false;
			RsiConnect rsiConnect;
			rsiConnect = new RsiConnect();
			if(rsiConnect.SendConnect(myRsiStream ,netRd, resNumber_CMG, 10))
			{
				// This runs before rsiChannelNumber_CMG is assigned, so it stops and disconnects
				// whatever channels earlier calls recorded (those not 0xffff); only then is the
				// new CMG channel stored.
				DisconnectFromTarget();
				OpcForm.OPCLog.Info("IsaComRsiThread : RSI CONNECTED with the CMG");
				rsiChannelNumber_CMG = rsiConnect.ChannelID;
			}
			else
			{
				OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT CONNECT RSI with the CMG");
				// On a failed CMG connect, the caller is blocked for 30 seconds before false is
				// returned.
				System.Threading.Thread.Sleep(30000);
				return false;
			}

			if(true == (SendStartDialogRequest(myRsiStream ,netRd,resNumber_CMG,rsiChannelNumber_CMG)))
			{
				OpcForm.OPCLog.Info("IsaComRsiThread : RSI START DIALOG OK with the CMG");
			}
			else
			{
				OpcForm.OPCLog.Error("IsaComRsiThread : Could not start a dialog with the CMG");
				return false;
			}

			// did the Server Protocol include password ID verification ?
			if(password.Length!=0)
			{
				// The password check is sent only for a non-empty password, once per channel: here
				// on the CMG channel and again below on the IXD one.
				RsiPasswordCheck isaCommonPasswordCheck = new RsiPasswordCheck();
				if(isaCommonPasswordCheck.SendPasswordCheck(myRsiStream ,netRd,password, resNumber_CMG ,rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Info("IsaComRsiThread: Target is password protected, password set OK to CMG");
				}
				else
				{
					OpcForm.OPCLog.Error("IsaComRsiThread: Target is password protected, password set ERROR to CMG");
					return false;
				}
			}
			else
			{
				OpcForm.OPCLog.Info("IsaComRsiThread: Target is NOT password protected");
			}
			
		
			// Connect to the target system
			if(rsiConnect.SendConnect(myRsiStream ,netRd,resNumber_IXD, 11))	
			{
				OpcForm.OPCLog.Info("IsaComRsiThread : RSI CONNECTED with the IXD");
				rsiChannelNumber_IXD = rsiConnect.ChannelID;
			}
			else
			{
				OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT CONNECT RSI with the IXD");
				return false;
			}


			if(true == (SendStartDialogRequest(myRsiStream ,netRd,resNumber_IXD,rsiChannelNumber_IXD)))
			{
				OpcForm.OPCLog.Info("IsaComRsiThread : RSI START DIALOG OK with the IXD");
			}
			else
			{
				OpcForm.OPCLog.Error("IsaComRsiThread : Could not start a dialog with the IXD"); ;
				return false;
			}
			if(password.Length!=0)
			{
				RsiPasswordCheck isaCommonPasswordCheck = new RsiPasswordCheck();
				if(isaCommonPasswordCheck.SendPasswordCheck(myRsiStream ,netRd,password, resNumber_IXD ,rsiChannelNumber_IXD))
				{
					OpcForm.OPCLog.Info("IsaComRsiThread: Target is password protected, password set OK to IXD");
				}
				else
				{
					OpcForm.OPCLog.Error("IsaComRsiThread: Target is password protected, password set ERROR to IXD"); ;
					return false;
				}
			}

			//--------------------------------------------

			IsaResourceState resState;

			// Each resource gets its own connect with id 11 plus its number. A failed connect is
			// only logged: it adds no channel entry (an earlier entry stays) and doesn't stop the
			// sequence. Every resource's state starts as not running regardless.
			foreach ( ResourceDescriptor resD in resourceInProject )
			{
				resState = IsaResourceState.IsaResStateNotRunning;

				// Connect to the target and launch a dialog for each resource available
				if(rsiConnect.SendConnect(myRsiStream ,netRd,resD.ResNumber,(UInt16)(11 + resD.ResNumber)))	
				{
					OpcForm.OPCLog.Info("IsaComRsiThread : RSI CONNECTED with resource " + resD.ResNumber); 
		
					if(resourceRsiChannels.Contains(resD.ResNumber))
					{
						resourceRsiChannels[resD.ResNumber] = rsiConnect.ChannelID;
					}
					else
					{
						resourceRsiChannels.Add(resD.ResNumber, rsiConnect.ChannelID);
					}
                  
				}
				else
				{
					OpcForm.OPCLog.Info("IsaComRsiThread : COULD NOT CONNECT RSI with resource " + resD.ResNumber);
				}
		
				resourceStates[resD.ResNumber] = resState;
			}


			// RDCC is fetched over the CMG channel and kept for the whole server; a failure aborts
			// the connect.
			RsiResourceGetRdcc rsiResourceGetRdcc = new RsiResourceGetRdcc();
			if(!rsiResourceGetRdcc.SendResourceGetRdcc(myRsiStream ,netRd, resNumber_CMG ,rsiChannelNumber_CMG))
			{
				OpcForm.OPCLog.Error("IsaComRsiThread: , Get resource RDCC ERROR: " + rsiResourceGetRdcc.RetCheck);
				return false;
			}

			// Note: the RDCC is registered for the ENTIRE SERVER 
			targetRdcc = rsiResourceGetRdcc.ResourceRdcc;
			OpcForm.OPCLog.Info("IsaComRsiThread: Target RDCC = " + targetRdcc);

			serverToClientMaxSize = DEFAULT_SERVER_TO_CLIENT_SIZE;
			clientToServerMaxSize = DEFAULT_CLIENT_TO_SERVER_SIZE;
			// Targets with an RDCC above 7 report their own buffer sizes; others keep the
			// defaults.
			if (targetRdcc > 7)
			{				
				RsiGetIxlBufferSize rsiGetIxlBufferSize = new RsiGetIxlBufferSize();
				if(!rsiGetIxlBufferSize.SendGetIxlBufferSize(myRsiStream ,netRd, resNumber_CMG ,rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT GetIxlBufferSize from the target");
					return false;
				}
				serverToClientMaxSize = rsiGetIxlBufferSize.ServerToClientBufferSize;
				clientToServerMaxSize = rsiGetIxlBufferSize.ClientToServerBufferSize;
			}

			OpcForm.OPCLog.Info("IsaComRsiThread: Target buffer size server to client = " + serverToClientMaxSize + ", client to server = " + clientToServerMaxSize);
			// keep 50 bytes for the headers
			if (serverToClientMaxSize > 50)
				serverToClientMaxSize -= 50;
			if (clientToServerMaxSize > 50)
				clientToServerMaxSize -= 50;

			// When above 50, each limit has already had 50 bytes taken off (1024 becomes 974); a
			// limit of 50 or less is left as is. The lock-list reader is sized from the reduced
			// server-to-client limit.
			myGetLockList = new RsiLockGetList(serverToClientMaxSize);

			return true;
		}

		/// <summary>
		/// Runs on its own thread, started by HalfMinuteUpdate. MessageBox.Show blocks until the
		/// box is dismissed, and only then is isMsgBoxDisplayed cleared, so at most one warning is
		/// on screen at a time.
		/// </summary>
		public void DisplayMessageBox()
		{
			MessageBox.Show("Resource " + myResNumberToDisplay + " has changed.\n\n" +
					        "In order to reflect these changes when browsing variables, you need to close the OPC client, " +
					        "then wait 10 seconds before restarting it.");
			isMsgBoxDisplayed = false;
		}

		/// <summary>
		/// Periodic check of each connected resource: refresh its state, and for a started resource
		/// whose CRC check fails, warn, mark the mismatch and queue its symbol table. All queued
		/// reloads happen together after the loop.
		/// </summary>
		private void HalfMinuteUpdate()
		{
			ushort channel ;
			IsaResourceState myResState;
			IsaResourceState myOldResState;
			ArrayList pendingResACK = new ArrayList();

			// Manage duration histograms, that need to be update every minut
			halfMinuteCounter++;
			// SetMinuteUpdater runs on every second call; the nonzero test only matters once the
			// counter has wrapped to zero.
			if ((halfMinuteCounter % 2) == 0)
			{
				if (halfMinuteCounter != 0)
				{
					messageDurationTime.SetMinuteUpdater();
				}
			}

			RsiResourceCheckCrc myTryCheckCrc = new RsiResourceCheckCrc();
			RsiResourceGetState myResourceState;
			RsiResourceGetInfo myRessourceGetInfo;
			foreach(ResourceDescriptor resD in this.resourceInProject)
			{
				// ConnectToLogicalModule adds a channel entry only on a successful connect,
				// so resources without one are skipped.
				if (!resourceRsiChannels.Contains(resD.ResNumber))
					continue;
				// Only resources with a recorded channel are polled; after DisconnectLogical that
				// recorded channel is 0xffff.
				channel = (ushort) resourceRsiChannels[resD.ResNumber];
				// update state of each resource in the table 
				myResourceState = new RsiResourceGetState();
				if (!myResourceState.SendResourceGetState(myRsiStream ,netRd,resD.ResNumber, channel))
				{	// Failed to get resource status
					OpcForm.OPCLog.Error("isaComRsiThread:  Res:" + resD.ResNumber + ", Could not get RESOURCE STATE");
				}
				else
				{
					myResState = myResourceState.ResourceState;
					myOldResState = (IsaResourceState) resourceStates[resD.ResNumber] ;
					resourceStates[resD.ResNumber] = myResState ;
					if (myResState != myOldResState)
					{	// state have changed
						OpcForm.OPCLog.Info("isaComRsiThread:  Res:" + resD.ResNumber + ", New Resource State = " + myResState);
					}
				}


				// State is re-read from the table, so when the state query failed, the test below
				// uses the last known state.
				myResState = (IsaResourceState) resourceStates[resD.ResNumber] ;
				// since this setion is cylic it needs frequently check if the resource crc have changed within the background
				// IMPORTANT : Note that when post compile is done or while the SCL IL is write protected the resource 
				// CRC with the resource reference count wil remain unchanged.

				if ( ( myResState == IsaResourceState.IsaResStateStarted)
					&& (!myTryCheckCrc.SendResourceCheckCrc(myRsiStream,netRd,resD.ResCRC,resD.ResNumber,channel) ))
				{
					// symbol needs to be refreshed 
					if (!hideMessageBox)
					{
						// WARNING DISPLAY, even if the problem doesn't appear at the same check
						if(isMsgBoxDisplayed == false)
						{
							isMsgBoxDisplayed = true;
							myResNumberToDisplay = resD.ResNumber;
							// A separate thread shows the warning so this loop isn't blocked.
							// Setting isMsgBoxDisplayed before starting it keeps later mismatches
							// from opening a second box.
							Thread newThread = new Thread(new ThreadStart(this.DisplayMessageBox));
							newThread.Start();
						}
					}
					if (managementVariableActivate)
					{	// trace only
						OpcForm.OPCLog.Info("isaComRsiThread:  Res:" + resD.ResNumber + " Module CRC have changed, symbol will be reloaded for this resource");
					}
					else
					{	// warning
						OpcForm.OPCLog.Error("isaComRsiThread:  Res:" + resD.ResNumber + " Module CRC have changed, symbol will be reloaded for this resource");
					}
					
					myRessourceGetInfo = new RsiResourceGetInfo();
					if(!myRessourceGetInfo.SendResourceGetInfo(myRsiStream,netRd,resD.ResNumber,resD.ResNumber,channel))
					{	// failed to get resource info
						OpcForm.OPCLog.Error("IsaComRsiThread:  Res:" + resD.ResNumber + ", Could not get RESOURCE INFO");
					}
					else if (myRessourceGetInfo.ResourceCrc == this.resCrc)
					{	// info crc is the same has previous resource crc
						OpcForm.OPCLog.Debug("IsaComRsiThread:  Res:" + resD.ResNumber + " Module CRC = " + myRessourceGetInfo.ModuleCrc);
					}

					// The mismatch is flagged per resource, and the reported resource CRC is
					// stored in resCrc, which the next mismatch's info reply is compared against.
					resourceCrcMismatches[resD.ResNumber] = true;

					this.resCrc = myRessourceGetInfo.ResourceCrc;

					// add resource in list which need a change
					pendingResACK.Add(resD.ResNumber);
				}
			}

			// Reloads run only after the whole loop, so several changed resources share one cache
			// invalidation and one pass under the symbol loader lock.
			if(pendingResACK.Count > 0)
			{	
				bool NofailsToBeRefreshed = true;

				// When the cache is in use, set the invalid flag and poll at
				// minimumClientRefreshRate intervals, for up to 5 seconds, for CacheInvalidityAck.
				// Without that acknowledgement, no symbol table is reloaded and the cache flags
				// stay as they are.
				if (readAnswerCache.CacheInUsage == true)
				{
					// this is a restart case : symbol modifications have to be take into account thus the cache is invalidated
					readAnswerCache.CacheIsInvalid = true;

					DateTime invalidationDateStart;
					invalidationDateStart = DateTime.UtcNow;
					
					// Wait until GetRequest have treated the cache invalidation before resetting it
					TimeSpan AckTime;
					AckTime = DateTime.UtcNow - invalidationDateStart;
					while(readAnswerCache.CacheInvalidityAck == false && AckTime.TotalSeconds < 5)
					{
						System.Threading.Thread.Sleep(minimumClientRefreshRate);
						AckTime = DateTime.UtcNow - invalidationDateStart;
					}
					
					// if there is no acknowledgment, don't execute the aboves treatments
					if(readAnswerCache.CacheInvalidityAck == true)
					{
						OpcForm.OPCLog.Info("IsaComRsiThread: Cache invalidation acknowledged");
					}
					else
					{
						NofailsToBeRefreshed = false;
						OpcForm.OPCLog.Error("IsaComRsiThread: Cache invalidation not acknowledged error");
					}
				}

				if (NofailsToBeRefreshed)
				{ 
					// All pending resources are reloaded while the symbol loader's lock is held;
					// afterwards the cache is reset and both flags are cleared, so it restarts
					// empty and valid.
					lock(mySymbolLoader.AcquireLock())
					{
						foreach (UInt16 myResNum in pendingResACK)
						{					  
							mySymbolLoader.ReloadSymbolTableOfResource(base.hostName, myResNum);
						}
					}

					readAnswerCache.ResetCache();
					readAnswerCache.CacheIsInvalid = false;
					readAnswerCache.CacheInvalidityAck = false;
				}
			}
		}

		/// <summary>
		/// Closes the CMG, then the IXD, then each resource whose state is started or link lost, in
		/// that order. Each open channel gets a stop-dialog then a disconnect, and is marked
		/// 0xffff. If any stop-dialog fails, DisconnectLogical marks every channel closed and false
		/// is returned without touching the channels not yet reached.
		/// </summary>
		private bool DisconnectFromTarget()
		{
			RsiDisconnect isaRsiDisconnect = new RsiDisconnect();

			if (rsiChannelNumber_CMG != 0xffff)
			{
				if (!SendStopDialogRequest(myRsiStream,netRd,resNumber_CMG,rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT stop a dialog with the CMG");
					DisconnectLogical();
					return false;
				}
				OpcForm.OPCLog.Info("IsaComRsiThread : STOP DIALOG successfully with the CMG");
				isaRsiDisconnect.SendDisconnect(myRsiStream,netRd,resNumber_CMG,rsiChannelNumber_CMG);
				OpcForm.OPCLog.Info("IsaComRsiThread : RSI DISCONNECTED with the CMG");
				rsiChannelNumber_CMG = 0xffff;
			}

			//-------------------

			if (rsiChannelNumber_IXD != 0xffff)
			{
				if (!SendStopDialogRequest(myRsiStream,netRd,resNumber_IXD,rsiChannelNumber_IXD))
				{
					OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT stop a dialog with the IXD");
					DisconnectLogical();
					return false;
				}
				OpcForm.OPCLog.Info("IsaComRsiThread : STOP DIALOG successfully with the IXD");
				isaRsiDisconnect.SendDisconnect(myRsiStream,netRd,resNumber_IXD,rsiChannelNumber_IXD);
				OpcForm.OPCLog.Info("IsaComRsiThread : RSI DISCONNECTED with the IXD");
				rsiChannelNumber_IXD = 0xffff;
			}


			// Close all the dialogs opened
			foreach ( ResourceDescriptor resD in resourceInProject )
			{
				IsaResourceState resState = (IsaResourceState) resourceStates[resD.ResNumber];
				if (resState == IsaResourceState.IsaResStateStarted || resState == IsaResourceState.IsaResStateLinkLost)
				{	// resource dialog is opened
					if ((UInt16)resourceRsiChannels[resD.ResNumber] != 0xffff)
					{
						if (!SendStopDialogRequest(myRsiStream ,netRd,resD.ResNumber,(UInt16)resourceRsiChannels[resD.ResNumber]))
						{
							OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT stop a dialog with resource");
							DisconnectLogical();
							return false;
						}
						OpcForm.OPCLog.Info("IsaComRsiThread : STOP DIALOG successfully with resource " + resD.ResNumber);
						isaRsiDisconnect.SendDisconnect(myRsiStream,netRd,resD.ResNumber,(UInt16)resourceRsiChannels[resD.ResNumber]);
						OpcForm.OPCLog.Info("IsaComRsiThread : RSI DISCONNECTED with resource " + resD.ResNumber );
						resourceRsiChannels[resD.ResNumber] = (UInt16)0xffff;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Only resets local bookkeeping and sends nothing: both fixed channels and every project
		/// resource's channel become 0xffff.
		/// </summary>
		private void DisconnectLogical()
		{
			rsiChannelNumber_CMG = 0xffff;
			rsiChannelNumber_IXD = 0xffff;

			foreach ( ResourceDescriptor resD in resourceInProject )
			{
				resourceRsiChannels[resD.ResNumber] = (UInt16)0xffff;
			}
		}

		#endregion ConnectToLogicalModule


		#region RefreshHashTableOfLockedVariables

		/// <summary>
		/// Builds a set of "resource,lock" keys by paging through the resource's lock list with the
		/// shared myGetLockList, then sets IsLocked on every cached read request by looking up its
		/// key. A failed page ends paging, and the flags are set from whatever was gathered.
		/// </summary>
		private void RefreshLockFlag(UInt16 theResource)
		{
			ushort  channelNumber	= (UInt16)resourceRsiChannels[theResource];

			Hashtable lockedVariables = new Hashtable();

			// The starting value only has to be nonzero to enter the loop; after each page it is
			// recomputed from the reported total.
			UInt16 remainingToRead		= myGetLockList.LockMaxCountInList;
			UInt16 lockStartRank			= 0;
			UInt16 index;
			string dualKey;

			while (remainingToRead>0)
			{
				if(!myGetLockList.SendLockGetList(  myRsiStream ,netRd, lockStartRank,theResource,channelNumber))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResource + ", Could not get LOCK LIST");
					remainingToRead = 0;
					continue;
				}
                
				//now while I have something to read
				for (index = myGetLockList.LockCountInList; index>0; index--)
				{	
					// Hashtable.Add throws ArgumentException on a repeated key, so each lock must
					// appear only once across all pages.
					dualKey = theResource.ToString() + "," +  myGetLockList.NextLock.ToString();
					// "1,1234", "1,4567",  ...
					lockedVariables.Add(dualKey, 0);
				}
				    
				// next
				lockStartRank += myGetLockList.LockCountInList;
				// This is the total minus everything read so far. An empty page ends the loop.
				// For example, a total of 100 after pages of 40 and 40 leaves 20 to read.
				remainingToRead  = (myGetLockList.LockCountInList == 0 || myGetLockList.LockTotalCount <= lockStartRank) ? (ushort)0 : (ushort) (myGetLockList.LockTotalCount - lockStartRank);
			}

			ICollection readRequestCollection = this.readAnswerCache.Collection;
           
			foreach(ReadWriteRequest readOpcRequest in readRequestCollection)
			{
				dualKey = GetDualKey(theResource,readOpcRequest.VA);
				if (lockedVariables.Contains(dualKey))
				{
					readOpcRequest.IsLocked = true;
				}
				else
				{	
					readOpcRequest.IsLocked = false;
				}
			}


		}


		#endregion RefreshHashTableOfLockedVariables

		#region IsRequestStatistic

		/// <summary>
		/// True only for the five statistic transaction types listed; any other type is a normal
		/// request.
		/// </summary>
		private bool IsRequestStatistic(IsaRequest theRequest)
		{
			return(  theRequest.IsaTransactionType == EtcpRequestCode.IsaCommAverageTime 
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMaxTime 
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaCommNumber
			    || theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMinTime 
				|| theRequest.IsaTransactionType == EtcpRequestCode.IsaScheduledOthersRequestsPending);
		}
		#endregion IsRequestStatistic

		/// <summary>
		/// Bytes a value of this type is counted as taking. Strings add 12 to their character
		/// count, so "abc" gives 15; unlisted types give 0.
		/// </summary>
		private UInt32 GetVariableBlockSize(IsaRequest theRequest)
		{
			switch (theRequest.AddressSpaceElement.IsaVarIXLSimpleType)
			{
				case IsaVariableIXLSimpleType.IsaBool:
				case IsaVariableIXLSimpleType.IsaSint:
				case IsaVariableIXLSimpleType.IsaUsint:
					return 10;
				case IsaVariableIXLSimpleType.IsaInt:
				case IsaVariableIXLSimpleType.IsaUint:
					return 11;
				case IsaVariableIXLSimpleType.IsaDint:
				case IsaVariableIXLSimpleType.IsaTime:
				case IsaVariableIXLSimpleType.IsaReal:
				case IsaVariableIXLSimpleType.IsaUdint:
				case IsaVariableIXLSimpleType.IsaDate:
					return 13;
				case IsaVariableIXLSimpleType.IsaLint:
				case IsaVariableIXLSimpleType.IsaUlint:
				case IsaVariableIXLSimpleType.IsaLreal:
					return 17;
				case IsaVariableIXLSimpleType.IsaString:
					string myString = (string)theRequest.Value.Data;
					return (UInt32)myString.Length + 10 + 2;
				default:
					return 0;
			}
		}

		#region Rsi Thread synchronous requests		

		#region SendStartDialogRequest

		/// <summary>
		/// Sends a dialog-start on the given channel and checks the reply. errNo, retCheck and
		/// rsiStatus are reset first and end up describing the outcome; a null stream or reader
		/// fails at once with a bad-parameter status.
		/// </summary>
		private bool SendStartDialogRequest(Stream theRsiStream, BinaryReader br, UInt16 resNum, UInt16 rsiChannel)
		{
			if ((theRsiStream == null) || (br == null))
			{
				errNo = 0;
				retCheck = IsaReturnedCheck.ISA_RC_INVALIDCNX;
				rsiStatus = RsiError.Rsi_Err_BadParameter;
				return false;
			}

			errNo = 0;
			retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
			rsiStatus = RsiError.Rsi_Err_OK;
            bool theRetVal = true;

            RsiCommonHeader header = null;
            RsiCommonHeader headerIn = null;
            RsiGenericAnswerBody answerBody = null;
			BinaryWriter bw = null;
            MemoryStream bwStream = null ;
			try
			{
				// Pack the Request & send it
				bwStream = new MemoryStream();
				bw = new BinaryWriter(bwStream);
				header = new RsiCommonHeader(7 /* RQ_DIALOG_START */, 22, resNum, rsiChannel);
                headerIn = new RsiCommonHeader();
                answerBody = new RsiGenericAnswerBody();
                
				header.BuildHeaderForNet(bw);
				if (System.BitConverter.IsLittleEndian)
				{	// littel endian
					bw.WriteLittleEndianUInt16(resNum);
				}
				else
				{	// big endian
					bw.Write(resNum);
				}
				// The checksum is computed from the bytes already buffered, so it must come after
				// the resource number, and it is appended last.
				UInt32 aCheckSum = RsiMessageProc.ComputeTxBodyChecksum((MemoryStream)bw.BaseStream);
				if (System.BitConverter.IsLittleEndian)
				{	// littel endian
					bw.WriteLittleEndianUInt32(aCheckSum);
				}
				else
				{	// big endian
					bw.Write(aCheckSum);
				}

				// send the packet in the network
                theRsiStream.Write(bwStream.ToArray(), 0, (Int32)bwStream.Length);


				// Wait for the Answer
				headerIn.ReadHeaderFromNet(br);
				// Both header and body are read even when a checksum fails, so the whole reply is
				// consumed. Later checks overwrite rsiStatus, so the last failing check decides
				// it.
				if (!headerIn.IsRxHeaderChecksumOK)
				{
					rsiStatus = RsiError.Rsi_Err_BadHeaderChecksum;
					theRetVal = false;
				}

                answerBody.ReadBodyFromNet(br);
				if (!answerBody.IsRxBodyChecksumOK)
				{
					rsiStatus = RsiError.Rsi_Err_BadBodyChecksum;
					theRetVal = false;
				}

				// Code 199 is the error reply and supplies errNo and the return check. Any code
				// but 135 counts as an unknown reply, and a nonzero ErrNo fails even an expected
				// reply.
				if (headerIn.CommandCode == 199)
				{	// Server answered with an error code
					errNo = answerBody.ErrNo;
					retCheck = answerBody.Rc_Trc;
					rsiStatus = RsiError.Rsi_Err_RxGenericError;
					theRetVal = false;
				}
				else
				{
					if (headerIn.CommandCode != 135)
					{
						// Unknown answer from the Server
						rsiStatus = RsiError.Rsi_Err_RxBadIxlAnswerCode;
						theRetVal = false;
					}

					if (answerBody.ErrNo != 0)
					{
						// Answer contains an error
						rsiStatus = RsiError.Rsi_Err_RxGenericError;
						theRetVal = false;	
					}
				}

				return theRetVal;
			}
			catch (TimeoutException ex)
			{
				OpcForm.OPCLog.Error("SendStartDialogRequest: " + moduleName + " Timeout " , ex);
				return false;
			}
            catch (IOException ex)
			{
				OpcForm.OPCLog.Error("SendStartDialogRequest: Res:" + resNum + " Timeout " , ex);
				return false;
			}
			catch (Exception ex)
			{
				OpcForm.OPCLog.Error("SendStartDialogRequest: Res:" + resNum + " Exception " , ex);
				OpcCrashDump.CreateMiniDump(ToString());
				return false;
			}
			finally
			{
				if (bwStream != null)
				{
					bwStream.Close() ;
					bwStream = null ;
				}
				if (bw != null)
				{
					bw.Close();
					bw = null;
				}

			}
		}
		
		#endregion SendStartDialogRequest

		#region SendStopDialogRequest

		/// <summary>
		/// Same exchange as SendStartDialogRequest, but the request is the header alone, with no
		/// body or checksum, and the reply codes are 200 for error and 136 for success.
		/// </summary>
		private bool SendStopDialogRequest(Stream theRsiStream, BinaryReader br, UInt16 resNum, UInt16 rsiChannel)
		{
			if ((theRsiStream == null) || (br == null))
			{
				errNo = 0;
				retCheck = IsaReturnedCheck.ISA_RC_INVALIDCNX;
				rsiStatus = RsiError.Rsi_Err_BadParameter;
				return false;
			}

			errNo = 0;
			retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
			rsiStatus = RsiError.Rsi_Err_OK;
            bool theRetVal = true;

			// Pack the Request & send it
			MemoryStream bwStream = null ;
			RsiCommonHeader header = null;
            RsiCommonHeader headerIn = null;
            RsiGenericAnswerBody answerBody = null ;
			BinaryWriter bw = null ;
			try
			{
				bwStream = new MemoryStream();
				bw = new BinaryWriter(bwStream);
				header = new RsiCommonHeader(8 /* RQ_DIALOG_STOP */, 16, resNum,rsiChannel);
                headerIn = new RsiCommonHeader();
                answerBody = new RsiGenericAnswerBody();
				header.BuildHeaderForNet(bw);

				// send the packet in the network
                theRsiStream.Write(bwStream.ToArray(), 0, (Int32)bwStream.Length);

				// Wait for the Answer
				headerIn.ReadHeaderFromNet(br);
				if (!headerIn.IsRxHeaderChecksumOK)
				{
					rsiStatus = RsiError.Rsi_Err_BadHeaderChecksum;
					theRetVal = false;
				}

                answerBody.ReadBodyFromNet(br);
				if (!answerBody.IsRxBodyChecksumOK)
				{
					rsiStatus = RsiError.Rsi_Err_BadBodyChecksum;
					theRetVal = false;
				}

				if (headerIn.CommandCode == 200)
				{	// Server answered with an error code
					errNo = answerBody.ErrNo;
					retCheck = answerBody.Rc_Trc;
					rsiStatus = RsiError.Rsi_Err_RxGenericError;
					theRetVal = false;
				}
				else
				{
					if (headerIn.CommandCode != 136)
					{
						// Unknown answer from the Server
						rsiStatus = RsiError.Rsi_Err_RxBadIxlAnswerCode;
						theRetVal = false;
					}

					if (answerBody.ErrNo != 0)
					{
						// Answer contains an error
						rsiStatus = RsiError.Rsi_Err_RxGenericError;
						theRetVal = false;	
					}
				}

				return theRetVal;
			}
			catch (TimeoutException ex)
			{
				OpcForm.OPCLog.Error("SendStopDialogRequest: " + moduleName + " Timeout " , ex);
				return false;
			}
			catch (IOException ex)
			{
				OpcForm.OPCLog.Error("SendStopDialogRequest: " + moduleName + " IO " , ex);
				return false;
			}
			catch (Exception ex)
			{
				OpcForm.OPCLog.Error("SendStopDialogRequest: " + moduleName + " Exception " , ex);
				OpcCrashDump.CreateMiniDump(ToString());
				return false;
			}
			finally
			{
				if (bwStream != null)
				{
					bwStream.Close() ;
					bwStream = null ;
				}
				if (bw != null)
				{
					bw.Close();
					bw = null;
				}

			}
		}
		
		#endregion SendStopDialogRequest

		#endregion RSI thread synchronous requests
		/// <summary>
		/// False as soon as any resource is not running, just launched or link lost; an empty state
		/// table gives true.
		/// </summary>
		private bool IsAllResourceRunning()
		{
			ICollection stateCollection = resourceStates.Values;
			foreach (IsaResourceState resState in stateCollection)
			{
				switch (resState)
				{
					case IsaResourceState.IsaResStateNotRunning  :
					case IsaResourceState.IsaResStateJustLaunched :
					case IsaResourceState.IsaResStateLinkLost :
						return false;
				}
			}

			return true;
		}


		/// <summary>
		/// True when any resource's read queue holds at least one entry.
		/// </summary>
		private bool IsReadLockRequestPending()
		{
			ICollection queueCollection = resourceReadRequestQueues.Values;
			foreach (ReadRequestList queue in queueCollection)
			{
				if (queue.Count > 0)
					return true;
			}
			return false;
		}

		#region Subrequest specific

		/// <summary>
		/// Three outcomes. A zero VA yields a fresh entry with bad-config quality that is never
		/// cached. A VA already in the cache returns that cached entry. Otherwise a new entry with
		/// uncertain quality is returned without being stored here. Bit fields take their original
		/// element type rather than the simple type.
		/// </summary>
		public ReadWriteRequest GetValueFromCache(IsaRequest nextRequest)
		{
			IsaVariableIXLSimpleType theIsaType = nextRequest.AddressSpaceElement.IsaVarIXLSimpleType;
			Int32 bitFieldPosition = nextRequest.AddressSpaceElement.BitFieldPosition;

			ReadWriteRequest currentReq;

			UInt16 theResource = nextRequest.AddressSpaceElement.IsaTargetResNb;
			UInt32 theVA = nextRequest.AddressSpaceElement.IsaVarVa;
			string dualKey = GetDualKey(theResource, theVA);

			if (theVA == 0)
			{	// no corresponding target memory that gets updated
				// Generate an empty frame
				if (nextRequest.AddressSpaceElement.isBitField)
					currentReq = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType, theResource);
				else
					currentReq = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType, theResource);
				currentReq.Quality = EnumQuality.BAD_CONFIG_ERROR;
				currentReq.Timestamp = DateTime.UtcNow;
				currentReq.IsRequestPending = false;
				currentReq.Size = nextRequest.AddressSpaceElement.IsaVarSize;
				// Size is raised to at least 4, so a one-byte variable reports 4.
				if (currentReq.Size < 4)
					currentReq.Size = 4;
				return currentReq;
			}

			if (readAnswerCache.IsInCacheRVA(dualKey))
			{	// ------ item exists in Cache, reuse it
				// The cached object itself is returned, so changes the caller makes are seen by
				// every later reader of that key.
				currentReq = readAnswerCache[dualKey];
				return currentReq;   
			}


			if (nextRequest.AddressSpaceElement.isBitField)
				currentReq = new ReadWriteRequest(nextRequest.AddressSpaceElement.ElementOriginalType, theResource); 
			else
				currentReq = new ReadWriteRequest(nextRequest.AddressSpaceElement.IsaVarIXLSimpleType, theResource); 

				currentReq.VA = theVA;
				currentReq.Quality = EnumQuality.UNCERTAIN_LAST_USABLE;
				currentReq.Timestamp = DateTime.UtcNow;  // used to monitor the dead timer

				// NOTE: A readRequest is added only in this case
				currentReq.IsRequestPending = false;	// set flag in case of refresh - will be cleared in other places
				currentReq.Size = nextRequest.AddressSpaceElement.IsaVarSize;
				// Same minimum of 4 as in the zero-VA case: an IsaVarSize of 2 is stored as 4.
				if (currentReq.Size < 4)
					currentReq.Size = 4;


			return currentReq;
		}
		#endregion 
	}

	#endregion IsaComRsiThread Defintion class
}
