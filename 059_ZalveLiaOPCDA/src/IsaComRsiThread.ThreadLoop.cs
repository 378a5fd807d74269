using System;
using System.Threading;
using System.IO.Ports;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using Softing.OPCToolbox;
using ZalveLia.OPC.DA;
using ZalveLiaDaAddressSpaceElement = ZalveLia.OPC.DA.ZalveLiaDaAddressSpaceElement;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// A descendant of the IsaComThread, this thread is created
	/// by the OPCGroup for the communication with the target, when its OPC Items need remote access and
	///  the RSI3 communication protocol.
	/// </summary>
	internal partial class IsaComRsiThread : IsaComThread
	{
		/// <summary>
		/// Resource Number constants from the protocol RSI3
		/// </summary>
		private ushort resNumber_CMG = 4095;
		
		/// <summary>
		/// Resource Number constants from the protocol RSI3
		/// </summary>
		private ushort resNumber_IXD = 4094;
		

		private bool speedupConnection = true;
		private string targetName = "NONAME";

		/// <summary>
		/// Constructor of the RsiThread
		/// </summary>
		/// <param name="theTargetName">Device Alias</param>
		/// <param name="theConfigName">ref: Device.config</param>
		/// <param name="inputListOfRequest">because this thread is serving many OpcGroup(s)</param>
		/// <param name="inputReadRequestQueues">Hashtable containing a resource-List of request</param>
		/// <param name="ReadAnswerCache">History of each last read request to the target VA</param>
		/// <param name="minClientRefreshRate">The minimum refresh rate asked by one of the groups</param>
		/// <param name="resInProject">Resources defined in the OPC Descriptor file as valid</param>
		/// <param name="passwordConfig">If target is password protected</param>
		/// <param name="nwRSI">rsi comm serial port parameter</param>
		/// <param name="isBigEndian">If the target is Big endian</param>
		/// <param name="theParams">Zalvelia  global container</param>
		/// <param name="theSymbolsLoader">PLC checksum definition</param>
		public IsaComRsiThread(
			string theTargetName, string theConfigName,
			IsaComList inputListOfRequest,
			Hashtable inputReadRequestQueues,
			ReadRequestCache ReadAnswerCache,
			int minClientRefreshRate,
			ArrayList resInProject,
			string passwordConfig,
			netParamRSI nwRSI,
			bool isBigEndian,
			ZalveLia.OPC.Globalization.ParamContainer theParams,
			Isa5Loader theSymbolsLoader)
		{
			// Both entries hold the port name. InitValue receives the same port name in both
			// slots.
			string[] Parameters = new string[2];

			Parameters[0] = nwRSI.port;
			Parameters[1] = nwRSI.port;

			this.rsiParameter = nwRSI;

			this.targetName = theTargetName;

			InitValue(
				theConfigName,
				Parameters,
				inputListOfRequest,
				passwordConfig);

			//Zalvelia General Parameters define Special Application MessageBox hidding or not
			this.hideMessageBox = theParams.HideMessageBox;

			//Zalvelia General Parameters define the Variable Creation allowed in Network mode
			this.managementVariableActivate = theParams.ManagementVariable;

			this.resourceInProject = resInProject;

			//Target reply cache
			this.readAnswerCache = ReadAnswerCache;

			this.resourceReadRequestQueues = inputReadRequestQueues;

			this.minimumClientRefreshRate = minClientRefreshRate;

			//Use to calculate [x] last message time durations
			messageDurationTime = new DurationStats(100);

			this.targetIsBigEndian = isBigEndian;

			this.targetMode = theParams.TargetType;

			this.mySymbolLoader = theSymbolsLoader;

			//##########################################
			//Various Data for each resource
			//##########################################
			//Hashmap of RSI channel associated to the resource
			resourceRsiChannels = new Hashtable(resInProject.Count);
            resourceStates = new Hashtable(resInProject.Count);
            resourceNames = new Hashtable(resInProject.Count);
            resourceCrcMismatches = new Hashtable(resInProject.Count);
            resourceCapabilities = new Hashtable(resInProject.Count);
            resourcesBreakpointList = new Hashtable(resInProject.Count);

            // The download name and percent tables are wrapped as synchronized because other
            // threads read them through the public properties.
            Hashtable syncCurrentDownloadedResourceFileNames = new Hashtable(resInProject.Count);
            currentDownloadedResourceFileNames = Hashtable.Synchronized(syncCurrentDownloadedResourceFileNames);

            Hashtable syncCurrentDownloadedResourceFilePercents = new Hashtable(resInProject.Count);
            currentDownloadedResourceFilePercents = Hashtable.Synchronized(syncCurrentDownloadedResourceFilePercents);

            currentDownloadedProjectFileName = "None";
            currentDownloadedProjectFilePercent = 0;

            // Every resource starts as Invalid, with no CRC mismatch, no capabilities and an
            // unknown breakpoint, until the handshake in Run fills in real values. Adding
            // resources with the same ResNumber throws ArgumentException here.
            IsaResourceState state = IsaResourceState.IsaResStateInvalid;
            foreach (ResourceDescriptor r in this.resourceInProject)
            {
                resourceStates.Add(r.ResNumber, state);
                resourceNames.Add(r.ResNumber, r.ResName);
                bool crcMismatch = false;
                resourceCrcMismatches.Add(r.ResNumber, crcMismatch);
                uint capabilities = 0;
                resourceCapabilities.Add(r.ResNumber, capabilities);
                string breakpointLine = "Unknown";
                resourcesBreakpointList.Add(r.ResNumber, breakpointLine);
            }

            myEventDescriptor = new EventDescriptorFile(theParams.CultureCode);

        }
		
		/// <summary>
		/// IsaComRsiThread thread loop
		/// </summary>
		protected override void Run()
		{
			// AboveNormal priority helps keep the serial exchanges within their timeouts while the
			// OPC server is busy.
			myComThread.Priority = ThreadPriority.AboveNormal;
            OpcForm.OPCLog.Info("IsaComRsiThread: STARTED");

			IsaRequest theRequest = null;
			int id = 0;

			DateTime oldDate;
			DateTime oldDateForGetCapabilities;
			bool firstConnectTry = true;
			
			TimeSpan elapsedTime;

			ReadRequestList theResReadRequestList;

			bool gotRequests=false;
			
			//##########################################
			//   INIT PART
			//##########################################
			DisconnectLogical();

			//##########################################
			//PART ONE
			//Loop VERIFY OPCITEMS PROPERTY
			//##########################################
			while (!opcRequestVarList.StopThread)
			{
                
				// Each outer pass builds new request objects and a new port connection, so nothing
				// carries over from a failed link.
				try
				{
					this.myReadRequest = new RsiReadRequest();
					this.myWriteRequest = new RsiWriteRequest();
					
					//Serial port only one device per OpcGroup
					this.ConnectToCommunicationChannel();
					
					//Request resources State
                    this.targetRunning = this.ConnectToLogicalModule();
                    
					oldDate = DateTime.UtcNow;
					oldDateForGetCapabilities = DateTime.UtcNow;

					do
					{
						//For each resource
						//If there is a pending Get Task (READ REQUEST), handled by OPC read sync/async or OPCGroup activate
						gotRequests=false;
						foreach (ResourceDescriptor r in this.resourceInProject)
						{
							//Use a locked ReadRequest List
							theResReadRequestList = 
								(ReadRequestList)this.resourceReadRequestQueues[r.ResNumber];
							if (theResReadRequestList.Count>0)
							{
								gotRequests=true;
							}
						}

						//iF there is a pending WRITE TASK, handled by OPC write sync/async
						if (opcRequestVarList.Count > 0)
						{
							id++;
							theRequest = opcRequestVarList[0];
							this.ExecuteIsaRequest(theRequest);
						}
						else
						{
							//if there are variables in the request queues 
							//(submitted by Read Sync/Async or OPCGroup Activate)
							if (gotRequests==true)
							{

								//For each resource allow one request
								foreach (ResourceDescriptor r in this.resourceInProject)
								{
									//Use a locked ReadRequest List
									theResReadRequestList = 
										(ReadRequestList)this.resourceReadRequestQueues[r.ResNumber];

									// A resource whose queue is empty is skipped,
									// because gotRequests only says that some resource had
									// requests.
									if (theResReadRequestList.Count == 0)
									{
										continue;
									}
									ReadWriteRequest tmpReadRequest = theResReadRequestList[0];
									//We found a reservation request, Set lock flag and CleanUP
									if (tmpReadRequest.VA == 0xFAFAFAFA)
									{
										OpcForm.OPCLog.Debug("IsaComResThread: Getting list of LOCK");
										this.RefreshLockFlag(r.ResNumber);
										theResReadRequestList.LockTimestamp = DateTime.UtcNow;

										// The request is removed before IsRequestPending is
										// cleared, so a waiting caller sees it done only once it
										// has left the queue.
										theResReadRequestList.RemoveAt(0);
										//The isRequestPending is a SEMI-REQUEST
										tmpReadRequest.IsRequestPending = false;
									}
									else
									{
										int repeatReadWindow =1;
										
										bool SendingList=false; 
										bool GetListOfLock=false;

										// Each resource gets at most one read request per pass, so
										// one busy resource cannot starve the others.
										if (theResReadRequestList.Count>0)
										{
											SendingList =
												this.ExecuteReadRequest(
												r.ResNumber,
												ref repeatReadWindow,
												ref GetListOfLock);

											this.totalVariableCount = this.readVariableCount + this.writeVariableCount;
											this.totalRequestCount ++;
										}

										if (SendingList == true)
										{
											if (GetListOfLock == true)
											{
												// Rounds the number of extra read passes up so the
												// whole answer cache is covered by windows of
												// repeatReadWindow entries. For example, a cache of
												// 100 with a window of 30 gives (100-30)/30 = 2, and
												// 100 % 30 != 0 adds 1, so 3 more passes after the
												// first one. A window of 0 here would throw
												// DivideByZeroException.
												int repeatAmount = (this.readAnswerCache.CacheSize() - repeatReadWindow) / repeatReadWindow;
												
												if ((this.readAnswerCache.CacheSize() % repeatReadWindow) != 0)
												{
													repeatAmount++;
												}

												// Stops early once the target no longer reports a
												// lock list, so repeatAmount is only an upper bound
												// on the number of passes.
												while ((repeatAmount > 0) && (GetListOfLock == true))
												{
													//Repeate Again and Again To Get all the Target variable
													this.ExecuteReadRequest(r.ResNumber, ref repeatReadWindow, ref GetListOfLock);
													repeatAmount--;

													this.totalVariableCount = this.readVariableCount + this.writeVariableCount;
													this.totalRequestCount ++;
												}
											}
										}
									}
								}
							}
							else
							{
								// Nothing is queued, so the loop sleeps for the fastest client
								// refresh rate instead of spinning.
								System.Threading.Thread.Sleep(this.minimumClientRefreshRate);
							}
						}

						elapsedTime = DateTime.UtcNow - oldDateForGetCapabilities;

						//Send the capabilities every 3 seconds
						if ((elapsedTime.TotalSeconds >= 3) || (this.speedupConnection))
						{
							if (this.targetRunning == true)
							{
								this.speedupConnection = false;
								if (this.IsAllResourceRunning() == false)
								{
									RsiResourceGetCapabilities getCapabilities = new RsiResourceGetCapabilities();
									foreach (ResourceDescriptor r in this.resourceInProject)
									{
										bool enteringStartHandshake = false;

										IsaResourceState state = (IsaResourceState)this.resourceStates[r.ResNumber];
										// Only resources that are not running or just launched get
										// a new dialog. A resource that is already started is left
										// alone.
										if ((state == IsaResourceState.IsaResStateNotRunning) || 
											(state == IsaResourceState.IsaResStateJustLaunched))
										{
											//We are coming from a disconnection state CPI Shutdown
											if (this.SendStartDialogRequest(this.myRsiStream, this.netRd, r.ResNumber, (ushort)this.resourceRsiChannels[r.ResNumber]))
											{
										        OpcForm.OPCLog.Info("IsaComRsiThread : RSI START CONNECT OK with resource " + r.ResNumber);
												state = IsaResourceState.IsaResStateStarted;
												enteringStartHandshake = true;
											}
											else
											{
										        OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT start a dialog with resource " + r.ResNumber);
												state = IsaResourceState.IsaResStateNotRunning;
											}

											//Password capability for 4.9
											if (this.password.Length != 0)
											{
												RsiPasswordCheck passwordCheck = new RsiPasswordCheck();
												if (passwordCheck.SendPasswordCheck(this.myRsiStream, this.netRd, this.password, r.ResNumber, (ushort)this.resourceRsiChannels[r.ResNumber]))
												{
											        OpcForm.OPCLog.Info("IsaComRsiThread: Target is password protected, password set OK to res=" + r.ResNumber);
												}
												else
												{
											        OpcForm.OPCLog.Error("IsaComRsiThread: Target is password protected, password set ERROR to res=" + r.ResNumber);
												}
											}
										}

										// The state and capabilities queries need an open dialog,
										// so they are only sent after a successful start on this
										// pass.
										if (enteringStartHandshake==true)
										{
											if (enteringStartHandshake==true)
											{
												//Get resource state
												RsiResourceGetState resourceGetState = new RsiResourceGetState();

												if (resourceGetState.SendResourceGetState(this.myRsiStream, this.netRd, r.ResNumber, (ushort)this.resourceRsiChannels[r.ResNumber]))
												{
													//###############################################
													//1* record the state of the target
													//###############################################
													this.resourceStates[r.ResNumber]= resourceGetState.ResourceState;
													OpcForm.OPCLog.Info("isaComRsiThread: Res:" + r.ResNumber
														+ ", Resource State = " + resourceGetState.ResourceState);
												}
												else
												{
													OpcForm.OPCLog.Error("isaComRsiThread: Res:" + r.ResNumber
														+ ", Could not get RESOURCE STATE");
												}
											}
										}

										if (enteringStartHandshake==true)
										{
											//Get capabilities
											ushort targetRsiChannel = (ushort)this.resourceRsiChannels[r.ResNumber];
											if (getCapabilities.SendResourceGetCapabilities(this.myRsiStream, this.netRd, r.ResNumber, targetRsiChannel))
											{
												this.resourceCapabilities[r.ResNumber] = getCapabilities.ResourceCapabilities;
									        OpcForm.OPCLog.Info("IsaComRsiThread:  Res:" + r.ResNumber
												+ ", Resource Major Version = " + getCapabilities.ResourceVersionMajor
												+ ", Minor Version = " + getCapabilities.ResourceVersionMinor
												+ ", Capabilities = 0x" + getCapabilities.ResourceCapabilities.ToString("X"));
												//###############################################
												//2* log the capabilities from the target
												//###############################################
												this.LogResourceCapabilities(r.ResNumber, getCapabilities.ResourceCapabilities);
											}
											else
											{
									        OpcForm.OPCLog.Error("IsaComRsiThread : COULD NOT GetCapabilities from the target");
											}
										}
									}
								}
								// Reset only while the target is running, so a down target is
								// retried on every pass.
								oldDateForGetCapabilities = DateTime.UtcNow;
							}
						}

						//Every minute send the periodic update
						elapsedTime = DateTime.UtcNow - oldDate;
						// firstConnectTry forces the first update as soon as the target runs.
						// After that it runs about once a minute.
						if ((elapsedTime.TotalSeconds >= 59) || (firstConnectTry))
						{
							if (this.targetRunning == true)
							{
								//Done only one time
								firstConnectTry = false;
								this.HalfMinuteUpdate();
								oldDate = DateTime.UtcNow;
							}
						}
					}
					//As long as there is no OPC Stop Request and target responded OK to my request
					while (((!opcRequestVarList.StopThread) && 
						((this.targetRunning == true) || 
						(this.IsAllResourceRunning() == true) || 
						(opcRequestVarList.Count!=0) || 
						(IsReadLockRequestPending()==true))));
					
					if (this.targetRunning == true)
					{
				        OpcForm.OPCLog.Info("IsaComRsiThread: Disconnecting, target no longer running");
					}
					else if (this.IsAllResourceRunning()==false)
					{
				        OpcForm.OPCLog.Info("IsaComRsiThread: Disconnecting, some resource are not running");
					}
					//Disconnect either way, we need to refresh the resources references
					if (opcRequestVarList.StopThread)
					{
                        OpcForm.OPCLog.Info("IsaComRsiThread: STOPPING...");
						this.DisconnectFromTarget();
					}
					else
					{
                        OpcForm.OPCLog.Info("IsaComRsiThread: LINK LOST...");
					}

				}
				catch (TimeoutException te)
				{
					// Only references the exception so the variable counts as used.
					te.GetHashCode();

                    OpcForm.OPCLog.Error("IsaComRsiThread: TimeoutException");

					// On timeout, started resources are marked LinkLost so that IsReadyToExecute
					// answers their requests as out of service until the handshake runs again.
					this.targetRunning = false;
					foreach (ResourceDescriptor r in this.resourceInProject)
					{
						IsaResourceState state = (IsaResourceState)this.resourceStates[r.ResNumber];
						if (state==IsaResourceState.IsaResStateStarted)
						{
							this.resourceStates[r.ResNumber]=IsaResourceState.IsaResStateLinkLost;
						}
					}
				}
				catch (System.IO.IOException err)
				{

                    OpcForm.OPCLog.Error("IsaComRsiThread: IOException :" + err.ToString());
					this.targetRunning = false;
				}
				catch (System.Exception err)
				{
                    OpcForm.OPCLog.Error("IsaComRsiThread: Exception :" + err.ToString());
					this.targetRunning = false;
                    OpcCrashDump.CreateMiniDump(this.ToString());
				}
				finally
				{
					// Handles are closed here on every exit path, including exceptions. The next
					// pass of the outer loop then reopens the port rather than reusing a half-open
					// one.
					this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
					
					//Connections are closed before the next connection attempt
					if (comSerial!=null)
					{
						comSerial.Close();
						comSerial=null;

					}
		            if (myRsiStream != null)
		            {
		                myRsiStream.Close();
		                myRsiStream = null;
		            }
		            
		            if (netRd != null)
		            {
		                netRd.Close();
		                netRd = null;
		            }
				}

			}
		}

		/// <summary>
		/// Connects to  the remote target
		/// </summary>
		public override bool ConnectToCommunicationChannel()
		{
			comSerial = new SerialPort(this.rsiParameter.port, (int)this.rsiParameter.baudrate);

            OpcForm.OPCLog.Info(
				"IsaComRsiThread : Opening serial port : " + this.rsiParameter.port +
				", BaudRate : " + this.rsiParameter.baudrate +
				", Parity : " + this.rsiParameter.parity +
				", Stop Bit Count : " + this.rsiParameter.stopbit +
				", Hard Handshake : " + this.rsiParameter.flowcontrol);

			// Timeouts are scaled by IxlmTimeoutFactor. For example, a factor of 3 makes every
			// read and write wait three times the base timeout.
			this.comSerial.ReadTimeout = CONNECTION_RECEIVE_TIMEOUT;
			this.comSerial.ReadTimeout *= opcRequestVarList.IxlmTimeoutFactor;
            OpcForm.OPCLog.Info("IsaComRsiThread: Reception Time-out = " + this.comSerial.ReadTimeout + " (ms)");

			this.comSerial.WriteTimeout = CONNECTION_TRANSMIT_TIMEOUT;
			this.comSerial.WriteTimeout *= opcRequestVarList.IxlmTimeoutFactor;
            OpcForm.OPCLog.Info("IsaComRsiThread: Transmission Time-out = " + this.comSerial.WriteTimeout + " (ms)");

			// Parity letters other than 'O' or 'E' leave the SerialPort default, and so do stop
			// bit counts other than 1 or 2.
			if (rsiParameter.parity == 'O')
			{
				comSerial.Parity = Parity.Odd;
			}
			else if (rsiParameter.parity == 'E')
			{
				comSerial.Parity = Parity.Even;
			}

			if (rsiParameter.stopbit == 1)
			{
                comSerial.StopBits = StopBits.One;
			}
			else if (rsiParameter.stopbit == 2)
			{
				comSerial.StopBits = StopBits.Two;
			}
			
			// Flow control is only logged as unsupported, and the port still opens without it.
			if (rsiParameter.flowcontrol)
			{
                OpcForm.OPCLog.Error("IsaComRsiThread: Hardware flow control not supported");
			}

			comSerial.Open();

			//Retreive a copy of the Stream from the SerialPort to 
			//use .Net Streams methods
			myRsiStream = comSerial.BaseStream;

			//Network [least significant byte first]
			netRd = new BinaryReader(myRsiStream);

            return true;
        }

        public string CurrentDownloadedProjectFileName
        {
            get { return currentDownloadedProjectFileName; }
            set { currentDownloadedProjectFileName = value; }
        }

        public float CurrentDownloadedProjectFilePercent
        {
            get { return currentDownloadedProjectFilePercent; }
            set { currentDownloadedProjectFilePercent = value; }
        }

        public Hashtable CurrentDownloadedResourceFileNames
        {
            get { return currentDownloadedResourceFileNames; }
            set { currentDownloadedResourceFileNames = value; }
        }

        public Hashtable CurrentDownloadedResourceFilePercents
        {
            get { return currentDownloadedResourceFilePercents; }
            set { currentDownloadedResourceFilePercents = value; }
        }

        public Hashtable ResourceCapabilities
        {
            get { return resourceCapabilities; }
            set { resourceCapabilities = value; }
        }

        //#################################################################################
		//#################################################################################
        #region FLUG BIT FIELD

        private bool EnterValueToWriteInRequest(IsaRequest theOpcRequest,
            ReadWriteRequest TheWriteRequest,
            Hashtable writeRequestList)
        {
            //Take the standard request onto the requestList
            object syncLock = null;
            BitFieldValue myBitValue;
            byte bit;
            bool valueInError = false;
            uint VA;
            ushort resourceNumber;

            //Fill the value according to its type
            bool isBitField = theOpcRequest.AddressSpaceElement.isBitField;
            // Bit-field items switch on ElementOriginalType, the type of the containing integer.
            // Other items switch on IsaVarIXLSimpleType.
            if (isBitField)
            {
                //ref [mantis 1832] 

                VA = theOpcRequest.AddressSpaceElement.IsaVarVa;
                bit = theOpcRequest.AddressSpaceElement.BitFieldPosition;
                resourceNumber = theOpcRequest.AddressSpaceElement.IsaTargetResNb;
                // The cache is keyed by resource and VA together, so the same VA in two resources
                // does not collide.
                string reqOldKey=GetDualKey(resourceNumber, VA);

                bool bLockTaken = false;
                try
                {
                    // The answer cache is shared with other threads. The lock is held for the
                    // whole read-modify-write of the bit, so the base value cannot change between
                    // being read from the cache and being copied into the request. bLockTaken
                    // makes sure the finally only exits a lock that was actually entered.
                    Monitor.Enter(syncLock = readAnswerCache.AcquireLock(), ref bLockTaken);

                    ReadWriteRequest pendingSintRequest, pendingUsintRequest, pendingIntRequest, pendingUintRequest,
                        pendingDintRequest, pendingUdintRequest, pendingLintRequest, pendingUlintRequest;
                    IsaVariableIXLSimpleType vType =
                        theOpcRequest.AddressSpaceElement.ElementOriginalType;
                    switch (vType)
                    {
                        //=========1 or 8 Bit ===========
                        case IsaVariableIXLSimpleType.IsaSint:
                            // A bit write sends the whole integer, so the other bits must come
                            // from somewhere. A pending write to the same VA wins over the last
                            // cached read, and zero is used when neither exists.
                            TheWriteRequest.ValueSbyte = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingSintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueSbyte = pendingSintRequest.ValueSbyte;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueSbyte = readAnswerCache[reqOldKey].ValueSbyte;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueSbyte);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueSbyte = myBitValue.ValueSbyte;
                            break;
                        case IsaVariableIXLSimpleType.IsaUsint:
                            TheWriteRequest.ValueByte = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingUsintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueByte = pendingUsintRequest.ValueByte;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueByte = readAnswerCache[reqOldKey].ValueByte;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueByte);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueByte = myBitValue.ValueByte;
                            break;
                        //=========16 Bit ===========
                        case IsaVariableIXLSimpleType.IsaInt:
                            TheWriteRequest.ValueInt16 = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingIntRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueInt16 = pendingIntRequest.ValueInt16;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueInt16 = readAnswerCache[reqOldKey].ValueInt16;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueInt16);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueInt16 = myBitValue.ValueInt16;
                            break;
                        case IsaVariableIXLSimpleType.IsaUint:
                            TheWriteRequest.ValueUInt16 = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingUintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueUInt16 = pendingUintRequest.ValueUInt16;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueUInt16 = readAnswerCache[reqOldKey].ValueUInt16;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueUInt16);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueUInt16 = myBitValue.ValueUInt16;
                            break;
                        //=========32 Bit ===========
                        case IsaVariableIXLSimpleType.IsaDint:
                            TheWriteRequest.ValueInt32 = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingDintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueInt32 = pendingDintRequest.ValueInt32;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueInt32 = readAnswerCache[reqOldKey].ValueInt32;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueInt32);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueInt32 = myBitValue.ValueInt32;
                            break;
                        case IsaVariableIXLSimpleType.IsaUdint:
                            TheWriteRequest.ValueUInt32 = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingUdintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueUInt32 = pendingUdintRequest.ValueUInt32;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueUInt32 = readAnswerCache[reqOldKey].ValueUInt32;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueUInt32);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueUInt32 = myBitValue.ValueUInt32;
                            break;
                        //=========64 Bit ===========
                        case IsaVariableIXLSimpleType.IsaLint:
                            TheWriteRequest.ValueInt64 = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingLintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueInt64 = pendingLintRequest.ValueInt64;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueInt64 = readAnswerCache[reqOldKey].ValueInt64;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueInt64);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueInt64 = myBitValue.ValueInt64;
                            break;
                        case IsaVariableIXLSimpleType.IsaUlint:
                            TheWriteRequest.ValueUInt64 = 0;
                            if (writeRequestList.Contains(VA))
                            {
                                //get the request value on the write Hash onto the looped request
                                pendingUlintRequest = (ReadWriteRequest)writeRequestList[VA];
                                TheWriteRequest.ValueUInt64 = pendingUlintRequest.ValueUInt64;
                            }
                            else
                                if (readAnswerCache.IsInCacheRVA(reqOldKey))
                                {
                                    //Appliqué le cas xxx/mantis#1832 
                                    TheWriteRequest.ValueUInt64 = readAnswerCache[reqOldKey].ValueUInt64;
                                }
                            //keep a local var with the value inside bit field
                            myBitValue = new BitFieldValue(TheWriteRequest.ValueUInt64);
                            //Modify it
                            myBitValue.WriteBit(bit, (bool)theOpcRequest.Value.Data);
                            //Record it to the request container to be send to target
                            TheWriteRequest.ValueUInt64 = myBitValue.ValueUInt64;
                            break;
                        //=========Type != xxx Bit ===========
                        case IsaVariableIXLSimpleType.IsaBool:
                        case IsaVariableIXLSimpleType.IsaTime:      //1970
                        case IsaVariableIXLSimpleType.IsaReal:
                        case IsaVariableIXLSimpleType.IsaString:
                        case IsaVariableIXLSimpleType.IsaDate:      //1970-01-01
                        case IsaVariableIXLSimpleType.IsaLreal:
                            valueInError = true;
                            break;
                        //=========???????? =========
                        default:
                            valueInError = true;
                            break;
                    }
                }
                finally
                {
                    if (bLockTaken) { Monitor.Exit(syncLock); }
                } // try/finally

                //BIT fields should not pass here referer BIT - bit 
            }
            else
            {
            //=========== All NON BIT field goes here =======
            switch (theOpcRequest.AddressSpaceElement.IsaVarIXLSimpleType)
            {
                //=========1.2.4 Bit ===========
                case IsaVariableIXLSimpleType.IsaBool:
                    if (theOpcRequest.Value.Data is bool)
                        TheWriteRequest.ValueBool = (bool)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaSint:
                    if (theOpcRequest.Value.Data is sbyte)
                        TheWriteRequest.ValueSbyte = (sbyte)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaUsint:
                    if (theOpcRequest.Value.Data is byte)
                        TheWriteRequest.ValueByte = (byte)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                //=========16 Bit ===========
                case IsaVariableIXLSimpleType.IsaInt:
                    if (theOpcRequest.Value.Data is Int16)
                        TheWriteRequest.ValueInt16 = (Int16)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaUint:
                    if (theOpcRequest.Value.Data is UInt16)
                        TheWriteRequest.ValueUInt16 = (UInt16)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                //=========32 Bit ===========
                case IsaVariableIXLSimpleType.IsaDint:
                    if (theOpcRequest.Value.Data is Int32)
                        TheWriteRequest.ValueInt32 = (Int32)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaReal:
                    if (theOpcRequest.Value.Data is float)
                        TheWriteRequest.ValueFloat = (float)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                // TIME values travel as a 32-bit unsigned count, the same as UDINT.
                case IsaVariableIXLSimpleType.IsaTime:
                case IsaVariableIXLSimpleType.IsaUdint:
                    if (theOpcRequest.Value.Data is uint)
                        TheWriteRequest.ValueUInt32 = (UInt32)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaDate:
                    //[Convert .Net DateTime -> Zalvelia T_TIME in seconds since 01-JAN-1970]
                    if (theOpcRequest.Value.Data is DateTime)
                    {
                        DateTime dateTime = (DateTime)theOpcRequest.Value.Data;
                        // The year range keeps the second count within what the UInt32 cast below
                        // can hold. Dates outside it are rejected rather than wrapped.
                        if ((dateTime.Year >= 1970) && (dateTime.Year <= 2037))
                        {
                            // Ticks are 100 ns units, so dividing the tick difference by
                            // 10,000,000 gives whole seconds since TIME_T_REF. For example, one
                            // day after the reference is 864,000,000,000 ticks, which becomes
                            // 86,400 seconds.
                            Int64 seconds = dateTime.Ticks;
                            seconds -= TIME_T_REF.Ticks;
                            seconds /= 10000000;

                            // Any fraction of a second was already dropped by the integer division
                            // above.
                            UInt32 IecTime = (UInt32)seconds;

                            TheWriteRequest.ValueUInt32 = IecTime;
                        }
                        else
                        {
                            valueInError = true;
                        }
                    }
                    else
                    {
                        valueInError = true;
                    }
                    break;
                //=========64 Bit ===========
                case IsaVariableIXLSimpleType.IsaLreal:
                    if (theOpcRequest.Value.Data is double)
                        TheWriteRequest.ValueDouble = (double)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaLint:
                    if (theOpcRequest.Value.Data is Int64)
                        TheWriteRequest.ValueInt64 = (Int64)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaUlint:
                    if (theOpcRequest.Value.Data is UInt64)
                        TheWriteRequest.ValueUInt64 = (UInt64)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                case IsaVariableIXLSimpleType.IsaString: //<= will be truncated by the 
                    if (theOpcRequest.Value.Data is string)
                        TheWriteRequest.ValueString = (string)theOpcRequest.Value.Data;
                    else
                        valueInError = true;
                    break;
                //=========PAS LES BON TYPE===========
                default:
                    break;
            }
            }

            return valueInError;
        }
        #endregion // FLUG BIT FIELD
        //#################################################################################
		//#################################################################################
        #region OPC READ OR WRITE REQUEST : RESOURCE STATE CHECK
        private bool IsReadyToExecute(IsaRequest theRequest, ushort resourceNumber)
        {
            IsaResourceState resState = IsaResourceState.IsaResStateInvalid;
            if (resourceNumber > 0)
            {
               // Unboxing throws NullReferenceException if the resource was not in resInProject
               // when the thread was built.
               resState = (IsaResourceState)resourceStates[resourceNumber];
            }
            else
            {
                resState = IsaResourceState.IsaResStateStarted;
            }

            bool canWrite = true;
            if (this.targetRunning == false ||
                (resState == IsaResourceState.IsaResStateNotRunning) ||
                (resState == IsaResourceState.IsaResStateLinkLost))
            {
                ReadWriteRequest savedRequest = GetValueFromCache(theRequest);
                savedRequest.Quality = EnumQuality.BAD_OUT_OF_SERVICE;
                GiveAnAnswerToOpcServer(theRequest, savedRequest);
                canWrite = false;
            }

            return (canWrite);
        }
        #endregion OPC READ OR WRITE REQUEST : RESOURCE STATE CHECK
        //#################################################################################
		//#################################################################################
    }    
}
