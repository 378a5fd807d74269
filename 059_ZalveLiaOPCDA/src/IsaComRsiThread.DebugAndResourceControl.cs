using System;
using Softing.OPCToolbox;
using OPCToolbox = Softing.OPCToolbox;


namespace ZalveLia.OPC.DA
{
	internal partial class IsaComRsiThread : IsaComThread
	{
		/// <summary>
		/// Get the breakpoint list.
		/// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteSetToGetBreakpointList(IsaRequest theRequest)
		{
			// return value
			OPCToolbox.EnumResultCode theReturnCode = OPCToolbox.EnumResultCode.S_OK;

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
                theRequest.AddressSpaceElement.IsaTargetResNb))
			{
				// used to check if the breakpoint list get was successful
				// or if an exception was catched
				bool anExceptionHasBeenCatched = false;
				// contains the file name in a string
				ushort theResourceNumber =
                    theRequest.AddressSpaceElement.IsaTargetResNb;
				// used to store the breakpoint list (format of all bkp entries: POU=x,LINE=y,)
				string breakpointsList = (string) this.resourcesBreakpointList[theResourceNumber];
				// catch probable exceptions
				try
				{
					// get the RSI channel for this resource
					ushort channelNumber = (ushort) this.resourceRsiChannels[theResourceNumber];
					string stringToParse = (string)theRequest.Value.Data;
					// Input without '=' is treated as a failed request: the stored list is left
					// unchanged and the return code becomes E_RESOURCEUNAVAILABLE.
					if (stringToParse.Contains("="))
					{
						// create the request
						RsiDebugGetBreakList debugGetBreakListRequest = new RsiDebugGetBreakList();
						// Only the text after the first '=' is taken as the start position, so
						// "START=5" gives 5. A non-numeric or negative value makes
						// Convert.ToUInt16 throw, which the catch below turns into
						// E_RESOURCEUNAVAILABLE.
						string strStartPosition = stringToParse.Substring(stringToParse.IndexOf("=") + 1);
						ushort startPosition = Convert.ToUInt16(strStartPosition);
					// used to store how many bkp remain to be retrieved in each loop
					ushort registeredBreakpointCount = debugGetBreakListRequest.BreakpointMaxCountInList;
					// used to store how many bkp we already retrieved
					ushort connectionNumber = 0;


					// The loop starts from BreakpointMaxCountInList so the first request is always
					// sent; later rounds continue while BreakpointTotalCount minus the count in
					// the last packet is above zero. Example: total 25, 10 per packet gives 15
					// after the first round, so another request follows.
					while (registeredBreakpointCount > 0)
					{
						// send the request to get breakpoints and check return code
                        if (!debugGetBreakListRequest.SendDebugGetBreakList(this.myRsiStream,
							this.netRd, connectionNumber, startPosition, theResourceNumber, channelNumber))
						{
							OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
								+ ", Get BREAKPOINT LIST ERROR: " + debugGetBreakListRequest.RetCheck);
							// can't get breakpoints, exit loop
							registeredBreakpointCount = 0;

							// The flag is also set on a send failure, so the finally block logs
							// the error and keeps the previously stored list for this resource.
							anExceptionHasBeenCatched = true;
							theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
						}
						else
						{
							// get how many breakpoints are contained in the packet
							ushort remainingBreakpointCountInThePacket =
								debugGetBreakListRequest.BreakpointCountInList;
							// Only the first packet resets the string; later packets append to it,
							// so the entries of all packets remain in breakpointsList.
							if (remainingBreakpointCountInThePacket == 0 && connectionNumber == 0)
							{
								breakpointsList = "No Breakpoint";
							}
							else if (connectionNumber == 0)
							{
								breakpointsList = "";
							}
							// get all breakpoints in the packet
							while (remainingBreakpointCountInThePacket > 0)
							{
								// get next
								Str_breakpoint nextBreakpoint =
									debugGetBreakListRequest.NextBreakpoint;

								// add the current breakpoint to the output string
								breakpointsList += "POU=";
								// Each entry is written as "POU=x,LINE=y," with a trailing comma,
								// the same form ExecuteSetBreakpoint and ExecuteRemoveBreakpoint
								// parse back.
								breakpointsList += nextBreakpoint.pouNumber.ToString();
								breakpointsList += ",";

								breakpointsList += "LINE=";
								breakpointsList += nextBreakpoint.stepID.ToString();
								breakpointsList += ",";

								remainingBreakpointCountInThePacket--;
							}

							// add the number of breakpoint in the packet to the number of
							// read connection
							connectionNumber += debugGetBreakListRequest.BreakpointCountInList;
							// compute the number of bkp to read next request
							registeredBreakpointCount = (ushort)
								(debugGetBreakListRequest.BreakpointTotalCount
								- debugGetBreakListRequest.BreakpointCountInList);
						}
					}
					}
					else
					{
						anExceptionHasBeenCatched = true;
					}

				} // end of try
				catch (System.Exception e)
				{
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", Get BREAKPOINT LIST ERROR", e);
					anExceptionHasBeenCatched = true;
              OpcCrashDump.CreateMiniDump(this.ToString() + "6");
				}
				finally
				{
					// check result
					if (anExceptionHasBeenCatched)
					{
                  // set failure return code
						theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
						OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Breakpoint List ERROR");
					}
					else
					{
                  // store the breakpoints list in the array list
						this.resourcesBreakpointList[theResourceNumber] = breakpointsList;
						OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Breakpoint List successfully");
					}
				}

				// The command status goes back to IDLE on every path that passed IsReadyToExecute,
				// including failures.
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			// S_OK is returned only when the list was read and stored.
			return theReturnCode;
		}


		/// <summary>
		/// Returns the breakpoint list built before.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private void ExecuteGetBreakpointList(IsaRequest theRequest)
		{
			// get target resource is we are dealing with
			ushort theResourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
                theRequest.AddressSpaceElement.IsaTargetResNb))
			{
                 // return the breakpoint list (it have to be built before by executing the 
                 // SetBreakpointList function)
				theRequest.Value = new ValueQT(this.resourcesBreakpointList[theResourceNumber],
                    EnumQuality.GOOD, DateTime.UtcNow);

				OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Breakpoint List successfully");
				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
		}


		/// <summary>
		/// Change the resource cycle time.
		/// </summary>
		/// <param name="theRequest">The request.</param>
      private void ExecuteSetCycleTime(IsaRequest theRequest)
		{
			// used to know if the new value have to be transmitted to the kernel as milliseconds (for
			// ZalveLia 3) or as micro seconds (ZalveLia 3.5).
			bool useMilliSecondsAsDataType = false;

			// is the kernel support the ISA_0830_CAP_MOD_CYCLE_TIME_CAPABILITY
			bool canSetCycleTime = false;

			// parameters used to set ISA_VA_KRNL_CYCLE_TIME and
			// ISA_VA_KRNL_CYCLE_TIME_FLOAT in the kernel
			bool setTargetKernelFloatRate = false;
			// Kernel variable addresses written by this method: the float-availability flag, the
			// UINT32 cycle time and the float cycle time.
			uint addressFloatTypeCycletimeIsAvailable = 0x16c;
			uint addressUint32TypeCycletime = 0x10c;
			uint addressFloatTypeCycletime = 0x174;

			// contains the new cycle time
			float newCycleTime = 0;

			// contains the write request(s) content for kernel(s >= 8.2)
			ReadWriteRequest oneReadWriteRequest;
			// Requests are keyed by their VA, so each address can appear only once in a single
			// write; adding the same VA twice would throw.
			System.Collections.Hashtable theParametersList =
				new System.Collections.Hashtable();

			// get target resource is we are dealing with
			ushort theTargetResourceNumber =
                theRequest.AddressSpaceElement.IsaTargetResNb;
			// get the RSI channel for this resource
			ushort theTargetRsiChannelNumber = (ushort)
				this.resourceRsiChannels[theTargetResourceNumber];
			// get the target capabilities
			uint theTargetCapabilities = (uint)
				this.resourceCapabilities[theTargetResourceNumber];

			// execute the request only if the offline debug channel is available and if the
			// target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
                theRequest.AddressSpaceElement.IsaTargetResNb))
			{
				// get the current debug channel's capabilities
				if (theTargetCapabilities != 0)
				{
					// we can use modification parameter to change cycle time
					canSetCycleTime = true;

					// check the need to use milliseconds as datatype
					if ((theTargetCapabilities & 0x1000) != 0)
					{
						// Capability bit 0x1000 selects the branch that may write the float cycle
						// time; any non-zero capability word allows the UINT32 write.
						useMilliSecondsAsDataType = true;
					}
				}

				// The request value must box a float; any other boxed type makes this cast throw.
				newCycleTime = (float)theRequest.Value.Data;

				if (useMilliSecondsAsDataType)
				{
					// check if any decimals
					float theRoundedTime = (float)System.Math.Round(newCycleTime);
					bool haveDecimals = (theRoundedTime != newCycleTime) ? true : false;

					// A value with decimals below 32.766 is scaled by 1000 and sent through the
					// float address. Example: 2.5 becomes 2500 with the float flag set to true;
					// 3.0 has no decimals and is sent unscaled as the UINT32 value 3.
					newCycleTime *= 1000;
					if (newCycleTime < 32766 && haveDecimals != false)
					{
						setTargetKernelFloatRate = true;
					}
					else
					{
                  // use uint... the chance of having to high value is minimum and
						// if we are here we already have problems...
						newCycleTime = (float)theRequest.Value.Data;
					}
				}

				// set cycle time
				if (canSetCycleTime && useMilliSecondsAsDataType
					&& setTargetKernelFloatRate != false)
				{
					// set ISA_VA_KRNL_CYCLE_TIME_FLOAT_IS_AVAILABLE
					oneReadWriteRequest = new ReadWriteRequest(
						IsaVariableIXLSimpleType.ISA_BOOLEAN_SIMPLE);
					oneReadWriteRequest.VA = addressFloatTypeCycletimeIsAvailable;
					oneReadWriteRequest.ValueBool = true;

					theParametersList.Add(oneReadWriteRequest.VA, oneReadWriteRequest);

					// set ISA_VA_KRNL_CYCLE_TIME_FLOAT
					oneReadWriteRequest = new ReadWriteRequest(
						IsaVariableIXLSimpleType.ISA_FLOAT32_SIMPLE);
					oneReadWriteRequest.VA = addressFloatTypeCycletime;
					// The scaled value is stored through ValueInt32 and truncated to an integer,
					// so 2500.4 is sent as 2500.
					oneReadWriteRequest.ValueInt32 = (Int32)newCycleTime;

					theParametersList.Add(oneReadWriteRequest.VA, oneReadWriteRequest);
				}
				else if (canSetCycleTime && useMilliSecondsAsDataType
					&& !setTargetKernelFloatRate)
				{
					// set ISA_VA_KRNL_CYCLE_TIME_FLOAT_IS_AVAILABLE
					oneReadWriteRequest = new ReadWriteRequest(
						IsaVariableIXLSimpleType.ISA_BOOLEAN_SIMPLE);
					oneReadWriteRequest.VA = addressFloatTypeCycletimeIsAvailable;
					// The float flag is written as false so the kernel reads the UINT32 address
					// instead of any earlier float value.
					oneReadWriteRequest.ValueBool = false;

					theParametersList.Add(oneReadWriteRequest.VA, oneReadWriteRequest);

					// set ISA_VA_KRNL_CYCLE_TIME
					oneReadWriteRequest = new ReadWriteRequest(
						IsaVariableIXLSimpleType.ISA_UINT32_SIMPLE);
					oneReadWriteRequest.VA = addressUint32TypeCycletime;
					oneReadWriteRequest.ValueUInt32 = (UInt32)newCycleTime;

					theParametersList.Add(oneReadWriteRequest.VA, oneReadWriteRequest);
				}
				else if (canSetCycleTime)
				{
					// set ISA_VA_KRNL_CYCLE_TIME
					oneReadWriteRequest = new ReadWriteRequest(
						IsaVariableIXLSimpleType.ISA_UINT32_SIMPLE);
					oneReadWriteRequest.VA = addressUint32TypeCycletime;
					oneReadWriteRequest.ValueUInt32 = (UInt32)newCycleTime;

					theParametersList.Add(oneReadWriteRequest.VA, oneReadWriteRequest);
				}

				// A zero capability word sends nothing and leaves the request value as it was.
				if (canSetCycleTime)
				{
					bool kernelUsesModification = false;
					// Capability bit 0x4 tells SendRequest whether the kernel takes this write as
					// a modification request.
					if ((theTargetCapabilities & 0x4) != 0)
					{
						kernelUsesModification = true;
					}

					// send the request
					if (!this.myWriteRequest.SendRequest(this.myRsiStream, this.netRd, theParametersList,
						kernelUsesModification, theTargetResourceNumber,
						theTargetRsiChannelNumber))
					{
						OpcForm.OPCLog.Error("isaComRsiThread : Res:" + theTargetResourceNumber
							+ ", ExecuteSetCycleTime : WRITE ERROR with the target: "
							+ this.myWriteRequest.RetCheck);

						// The value reported back is the truncated integer of the sent value, so
						// in the float case it is the scaled figure, e.g. 2500 rather than 2.5.
						theRequest.Value = new ValueQT((int) newCycleTime,
                            EnumQuality.BAD, DateTime.UtcNow);
						return;
					}

					theRequest.Value = new ValueQT((int) newCycleTime,
                        EnumQuality.GOOD, DateTime.UtcNow);
				} // end of if (canSetCycleTime)
			} // end of if (this.IsReadyToExecute(...))
		}

		/// <summary>
		/// Gets the call stack.
		/// </summary>
		/// <param name="theRequest">The request.</param>
      private void ExecuteGetCallStack(IsaRequest theRequest)
		{
			// get target resource is we are dealing with
			ushort theTargetResourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
				theTargetResourceNumber))
			{
				// get the RSI channel for this resource
				ushort theTargetRsiChannelNumber = (ushort)
					this.resourceRsiChannels[theTargetResourceNumber];

				// used to stop the loop that get all entries !
				bool anExceptionHasBeenCatched = false;
				// create the request
				RsiDebugGetCallStack debugGetCallStackRequest = new RsiDebugGetCallStack();
				// connectionNumber counts the entries already read and is passed as the read
				// offset of the next request.
				ushort connectionNumber = 0;
				// used to store how many call stack entries didn't get read in the kernel
				ushort registeredEntriesCount = debugGetCallStackRequest.CallStackEntryMaxCountInLIst;
				// used to store the call stack output string
				string callStackEntries = "";
				ushort callStackEntryCountInList = debugGetCallStackRequest.CallStackEntryCountInList;
				// As in the breakpoint list, the first request is always sent and reading goes on
				// while CallStackEntryTotalCount minus the count in the last packet is above zero.
				while (registeredEntriesCount > 0)
				{
					// send the request to get call stack entries and check return code
					if (!debugGetCallStackRequest.SendDebugGetCallStack(this.myRsiStream,
						this.netRd, connectionNumber, theTargetResourceNumber,
						theTargetRsiChannelNumber))
					{
						OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theTargetResourceNumber
							+ ", Get CALL STACK ERROR: " + debugGetCallStackRequest.RetCheck);
						// can't get call stack, exit loop
						registeredEntriesCount = 0;
						anExceptionHasBeenCatched = true;
					}
					else
					{
						// get the number of callstack entries in the packet
						callStackEntryCountInList =
							debugGetCallStackRequest.CallStackEntryCountInList;
						// get all call stack entries in the packet
						while (callStackEntryCountInList > 0)
						{
							// get next
							Str_call_stack nextCallStackEntry =
								debugGetCallStackRequest.NextCallStackEntry;

							// add the current POU to the call stack string
							callStackEntries += "POU=" + nextCallStackEntry.pouNumber.ToString() + ", ";

							// add the current VA to the call stack string
							callStackEntries += "VA=" + nextCallStackEntry.instanceVA.ToString() + ", ";

							// add the SFC VA to the call stack string
							callStackEntries += "SFC VA=" + nextCallStackEntry.sfcVA.ToString() + ", ";

							// add the current code type to the call stack string
							callStackEntries += "code type=";
							// Code type 1 is shown as "TIC"; every other value is shown as "C".
							if (nextCallStackEntry.codeType == 1)
							{
								callStackEntries += "TIC";
							}
							else
							{
								callStackEntries += "C";
							}
							callStackEntries += ", ";

							callStackEntryCountInList--;
						}


						// add the number of entries in the packet to the number of all
						// entries
						connectionNumber += debugGetCallStackRequest.CallStackEntryCountInList;
						// compute the number of entries to read in next request
						registeredEntriesCount = (ushort)
							(debugGetCallStackRequest.CallStackEntryTotalCount
							- debugGetCallStackRequest.CallStackEntryCountInList);
					}

				}

				if (anExceptionHasBeenCatched)
				{
					// A string is returned instead of an empty value on failure, matching the
					// comment on the other error paths.
					string dummyString = "Error"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.BAD, DateTime.UtcNow);

					return;
				}
				else
				{
					theRequest.Value = new ValueQT(callStackEntries,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Call Stack successfully");
				}
			}
		}

		/// <summary>
		/// Sets the breakpoint.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteSetBreakpoint(IsaRequest theRequest)
		{
			// return value
			OPCToolbox.EnumResultCode theReturnCode = OPCToolbox.EnumResultCode.S_OK;

			// get target resource is we are dealing with
			ushort theResourceNumber =
                theRequest.AddressSpaceElement.IsaTargetResNb;

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
				theResourceNumber))
			{
				// used to check if the SET BREAKPOINT was successful or
				// if an exception was catched
				bool anExceptionHasBeenCatched = false;
				// used to store the break point infos
				Str_breakpoint bkpInfos;
				bkpInfos.pouNumber = 0;
				bkpInfos.stepID = 0;

				// catch probable exceptions
				try
				{
					// get the RSI channel for this resource
					ushort channelNumber = (ushort) this.resourceRsiChannels[theResourceNumber];
					// The expected text is "POU=xx,LINE=yy". The POU number lies between the first
					// '=' and the first ','; the step ID is taken after the next '='. Example:
					// "POU=3,LINE=120" gives POU 3 and step 120.
					string bkpString = (string)theRequest.Value.Data;
					if (bkpString.Contains("=") && bkpString.Contains(","))
					{
						// Get the POU number in the form POU=xx,LINE=yyzz
						string pouNumberPart1 = bkpString.Substring(bkpString.IndexOf("=") + 1,
							bkpString.IndexOf(",") - (bkpString.IndexOf("=") + 1));
						// Cutting at the first '=' drops the "POU=" prefix so the next
						// IndexOf("=") finds the one before the line number.
						bkpString = bkpString.Substring(bkpString.IndexOf("=") + 1);
						// Get the LINE number in the form POU=xx,LINE=yyzz
						if (bkpString.Contains("="))
						{

							string lineNumberPart = bkpString.Substring(bkpString.IndexOf("=") + 1);
							//Convert
							bkpInfos.pouNumber = Convert.ToUInt16(pouNumberPart1);
							// Non-numeric parts or a POU above 65535 make Convert throw; the catch
							// below reports it with BAD quality.
							bkpInfos.stepID = Convert.ToUInt32(lineNumberPart);

							// create the request
							RsiDebugSetBreakpoint debugSetBreakpointRequest =
								new RsiDebugSetBreakpoint();
							// send the request to set a breakpoing and check return code
							if (!debugSetBreakpointRequest.SendDebugSetBreakpoint(this.myRsiStream,
								this.netRd, bkpInfos, theResourceNumber, channelNumber))
							{
								OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
									+ ", SET BREAKPOINT ERROR: " + debugSetBreakpointRequest.RetCheck);
								// A send failure and malformed input both end with a BAD "Error"
								// value and E_RESOURCEUNAVAILABLE.
								anExceptionHasBeenCatched = true;
								theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
							}
						}
					}
					else
					{
						anExceptionHasBeenCatched = true;
						theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
					}
				} // end of try
				catch (System.Exception e)
				{
					OpcForm.OPCLog.Error("isaComRsiThread: , SET BREAKPOINT ERROR", e);
					anExceptionHasBeenCatched = true;
              OpcCrashDump.CreateMiniDump(this.ToString() + "7");
				}



				if (anExceptionHasBeenCatched)
				{
					string dummyString = "Error"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.BAD, DateTime.UtcNow);
				}
				else
				{
					string dummyString = "empty"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Set Resource Breakpoint successfully");
				}

				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			return theReturnCode;
		}

		/// <summary>
		/// Removes the breakpoint.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteRemoveBreakpoint(IsaRequest theRequest)
		{
			// return value
			OPCToolbox.EnumResultCode theReturnCode = OPCToolbox.EnumResultCode.S_OK;

			// used to check if the REMOVE BREAKPOINT was successful
			// or if an exception was catched
			bool anExceptionHasBeenCatched = false;

			// get target resource is we are dealing with
			ushort theResourceNumber =
                theRequest.AddressSpaceElement.IsaTargetResNb;

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
				theResourceNumber))
			{
				// catch probable exceptions
				try
				{
					// get the RSI channel for this resource
					ushort channelNumber = (ushort)
						this.resourceRsiChannels[theResourceNumber];

					// For remove-all requests this fixed text is parsed instead of the client
					// value, so POU 0 and step 0 are sent to the target.
					string bkpString = "POU=0,line=0";
					if (theRequest.IsaTransactionType != EtcpRequestCode.IsaRemoveAllBreakpoint)
					{
						bkpString = (string)theRequest.Value.Data;
					}

					// used to store the break point infos
					Str_breakpoint bkpInfos;
					bkpInfos.pouNumber = 0;
					bkpInfos.stepID = 0;

					// Input without both '=' and ',' is rejected before anything is sent.
					if (bkpString.Contains("=") && bkpString.Contains(","))
					{
						// Get the POU number in the form POU=xx,LINE=yyzz
						string pouNumberPart1 = bkpString.Substring(bkpString.IndexOf("=") + 1,
							bkpString.IndexOf(",") - (bkpString.IndexOf("=") + 1));
						bkpString = bkpString.Substring(bkpString.IndexOf("=") + 1);
						// Get the LINE number in the form POU=xx,LINE=yyzz
						if (bkpString.Contains("="))
						{

							string lineNumberPart = bkpString.Substring(bkpString.IndexOf("=") + 1);
							//Convert
							bkpInfos.pouNumber = Convert.ToUInt16(pouNumberPart1);
							bkpInfos.stepID = Convert.ToUInt32(lineNumberPart);

							// create the request
							RsiDebugRemoveBreakpoint debugRemoveBreakpointRequest =
								new RsiDebugRemoveBreakpoint();
							// send the request to remove a breakpoint and check return code
							if (!debugRemoveBreakpointRequest.SendDebugRemoveBreakpoint(this.myRsiStream,
								this.netRd, bkpInfos, theResourceNumber, channelNumber))
							{
								OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
									+ ", REMOVE BREAKPOINT ERROR: " + debugRemoveBreakpointRequest.RetCheck);
								anExceptionHasBeenCatched = true;
								theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
							}
							else
							{
								OpcForm.OPCLog.Debug("isaComRsiThread: Remove Resource Breakpoint successfully");
							}
						}
					}
					else
					{
						// Malformed input and a send failure give the same result code.
						anExceptionHasBeenCatched = true;
						theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
					}
				} // end of try
				catch (System.Exception e)
				{
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", REMOVE BREAKPOINT ERROR", e);
					anExceptionHasBeenCatched = true;
              OpcCrashDump.CreateMiniDump(this.ToString() + "8");
				}



				if (anExceptionHasBeenCatched)
				{
					string dummyString = "Error"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.BAD, DateTime.UtcNow);
				}
				else
				{
					string dummyString = "empty"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Remove Resource Breakpoint successfully");
				}

				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			return theReturnCode;
		}

		/// <summary>
		/// Executes the step command.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteStepCommand(IsaRequest theRequest)
		{
			// return value
			OPCToolbox.EnumResultCode theReturnCode = OPCToolbox.EnumResultCode.S_OK;

			// get target resource is we are dealing with
			ushort theResourceNumber =
                theRequest.AddressSpaceElement.IsaTargetResNb;

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest,
				theResourceNumber))
			{
				// get the RSI channel for this resource
				ushort theChannelNumber = (ushort)
					this.resourceRsiChannels[theResourceNumber];

				// create the request
				RsiDebugExecuteStep debugExecuteStepRequest =
					new RsiDebugExecuteStep();

				// send the request to execute a step and check return code
				if (!debugExecuteStepRequest.SendDebugExecuteStepCommand(this.myRsiStream, this.netRd,
					(IsaStepCommand)theRequest.Value.Data,
					theResourceNumber, theChannelNumber))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", EXECUTE STEP COMMAND ERROR: " + debugExecuteStepRequest.RetCheck);

					string dummyString = "Error"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.BAD, DateTime.UtcNow);

					theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
				}
				else
				{
					string dummyString = "empty"; // for Eclipse OPC bug
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Execute Step Command successfully");
				}

				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			return theReturnCode;
		}

		/// <summary>
		/// Restores the resource.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteRestoreResource(IsaRequest theRequest)
		{
			OPCToolbox.EnumResultCode returnCode = OPCToolbox.EnumResultCode.S_OK;

			// get target resource is we are dealing with
			ushort theResourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
			// get the RSI channel for this resource
			ushort theRsiChannelNumber = (ushort)
				this.resourceRsiChannels[theResourceNumber];

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest, theResourceNumber))
			{
				// create the request
				RsiResourceRestore restoreResourceRequest =
					new RsiResourceRestore();

				// send the request to restore the resource and check return code
				if (!restoreResourceRequest.SendResourceRestore(this.myRsiStream, this.netRd,
					theResourceNumber, theRsiChannelNumber))
				{
					// On failure the client's own value is echoed back with BAD quality; on
					// success the value is null.
					theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD, DateTime.UtcNow);

					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", RESTORE RESOURCE ERROR: " + restoreResourceRequest.RetCheck);
					returnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
				}
				else
				{
					theRequest.Value = new ValueQT(null,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Restore Resource successfully");
				}

				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
					+ ", RESTORE RESOURCE NOT DONE, RESOURCE NOT RUNNING");
				returnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			// get the resource state (needed for the working of restore kernel function)
			if (returnCode == OPCToolbox.EnumResultCode.S_OK)
			{
				// get the RSI channel for this resource
				ushort rsiChannelNumber = (ushort)
					this.resourceRsiChannels[theResourceNumber];

				// request's resource state
				RsiResourceGetState stateRequest = new RsiResourceGetState();

				// check the result
				if (!stateRequest.SendResourceGetState(this.myRsiStream, this.netRd,
					theResourceNumber, rsiChannelNumber))
				{
					// A failed state read is only logged; the method still returns S_OK.
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", Could not get RESOURCE STATE");
				}
				else
				{
					// store or modify the resource state
					this.resourceStates[theResourceNumber] = stateRequest.ResourceState;

					OpcForm.OPCLog.Info("isaComRsiThread: Res:" + theResourceNumber
						+ ", (Restore Command) Resource State = " + stateRequest.ResourceState);
				}
			}

			return returnCode;
		}

		/// <summary>
		/// Starts the resource.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteStartResource(IsaRequest theRequest)
		{
			OPCToolbox.EnumResultCode returnCode = OPCToolbox.EnumResultCode.S_OK;

			// get target resource is we are dealing with
			ushort theResourceNumber =
                theRequest.AddressSpaceElement.IsaTargetResNb;
			// get the RSI channel for this resource
			ushort theRsiChannelNumber = (ushort)
				this.resourceRsiChannels[theResourceNumber];

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest, theResourceNumber))
			{
				// create the request
				RsiResourceStart startResourceRequest =
					new RsiResourceStart();

				// send the request to start the resource and check return code
				if (!startResourceRequest.SendResourceStart(this.myRsiStream, this.netRd,
					theResourceNumber, theRsiChannelNumber))
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD, DateTime.UtcNow);

					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", START RESOURCE ERROR: " + startResourceRequest.RetCheck);
					returnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
				}
				else
				{
					theRequest.Value = new ValueQT(null,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Start Resource successfully");
				}

				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				// The log text says "not running" whenever IsReadyToExecute returns false,
				// whatever the cause.
				OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
					+ ", START RESOURCE NOT DONE, RESOURCE NOT RUNNING");
				returnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			// get the resource state
			if (returnCode == OPCToolbox.EnumResultCode.S_OK)
			{
				// get the RSI channel for this resource
				ushort rsiChannelNumber = (ushort)
					this.resourceRsiChannels[theResourceNumber];

				// request's resource state
				RsiResourceGetState stateRequest = new RsiResourceGetState();

				// check the result
				if (!stateRequest.SendResourceGetState(this.myRsiStream, this.netRd,
					theResourceNumber, rsiChannelNumber))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", Could not get RESOURCE STATE");
				}
				else
				{
					// store or modify the resource state
					this.resourceStates[theResourceNumber] = stateRequest.ResourceState;

					OpcForm.OPCLog.Info("isaComRsiThread: Res:" + theResourceNumber
						+ ", (Start Command) Resource State = " + stateRequest.ResourceState);
				}
			}

			return returnCode;
		}

		/// <summary>
		/// Stops the resource.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private OPCToolbox.EnumResultCode ExecuteStopResource(IsaRequest theRequest)
		{
			OPCToolbox.EnumResultCode returnCode = OPCToolbox.EnumResultCode.S_OK;

			// get target resource is we are dealing with
			ushort theResourceNumber =
                theRequest.AddressSpaceElement.IsaTargetResNb;
			// get the RSI channel for this resource
			ushort theRsiChannelNumber = (ushort)
				this.resourceRsiChannels[theResourceNumber];

			// execute the request only if the target is alive and if the current resource is running
			if (this.IsReadyToExecute(theRequest, theResourceNumber))
			{
				// create the request
				RsiResourceStop stopResourceRequest = new RsiResourceStop();

				// send the request to stop the resource and check return code
				if (!stopResourceRequest.SendResourceStop(this.myRsiStream, this.netRd,
					theResourceNumber, theRsiChannelNumber))
				{
					theRequest.Value = new ValueQT(theRequest.Value.Data,
                        EnumQuality.BAD, DateTime.UtcNow);

					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", STOP RESOURCE ERROR: " + stopResourceRequest.RetCheck);
					returnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
				}
				else
				{
					theRequest.Value = new ValueQT(null,
                        EnumQuality.GOOD, DateTime.UtcNow);

					OpcForm.OPCLog.Debug("isaComRsiThread: Stop Resource successfully");
				}

				// update thread state
				this.opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
			}
			else
			{
				returnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			// get the resource state
			if (returnCode == OPCToolbox.EnumResultCode.S_OK)
			{
				// get the RSI channel for this resource
				ushort rsiChannelNumber = (ushort)
					this.resourceRsiChannels[theResourceNumber];

				// request's resource state
				RsiResourceGetState stateRequest = new RsiResourceGetState();

				// check the result
				if (!stateRequest.SendResourceGetState(this.myRsiStream, this.netRd,
					theResourceNumber, rsiChannelNumber))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: Res:" + theResourceNumber
						+ ", Could not get RESOURCE STATE");
				}
				else
				{
					// store or modify the resource state
					this.resourceStates[theResourceNumber] = stateRequest.ResourceState;

					OpcForm.OPCLog.Info("isaComRsiThread: Res:" + theResourceNumber
						+ ", (Stop Command) Resource State = " + stateRequest.ResourceState);
				}
			}

			return returnCode;
		}

		/// <summary>
		/// Gets the active resource list.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private void ExecuteGetActiveResList(IsaRequest theRequest)
		{
			// execute the request only if the target is alive
			if (this.IsReadyToExecute(theRequest, 0))
			{
				// create the request
				RsiGetActiveResourceList activeResListRequest =
					new RsiGetActiveResourceList();

				// send the request to get the active resource list and check return code
				if (!activeResListRequest.SendGetActiveResourceList(this.myRsiStream, this.netRd,
					this.resNumber_CMG, this.rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: GET ACTIVE RESOURCE LIST ERRRO: "
						+ activeResListRequest.RetCheck);
					// On a send failure the request value is left unchanged and no quality is set.
					return;
				}

				// number of active resources
				ushort activeResCount = activeResListRequest.ActiveResourceCount;

				// used to store the active resource numbers (format: Res=11,Res=14,Res=15,)
				string activeResList = "";

				// Each active resource is written as "Res=n," with a trailing comma; an empty list
				// gives an empty string with GOOD quality.
				while (activeResCount > 0)
				{
					// get next active resource
					ushort nextActiveRes = activeResListRequest.NextActiveResource;
					// store active resource in a string
					activeResList += "Res=";
					activeResList += nextActiveRes.ToString();
					activeResList += ",";
					activeResCount--;
				}

				theRequest.Value = new ValueQT(activeResList,
                    EnumQuality.GOOD, DateTime.UtcNow);

			} // end of if (this.IsReadyToExecute((IsaRequest)theRequest, 0))
		}

		/// <summary>
		/// Executes the get stored res list.
        /// </summary>
		/// <param name="theRequest">The request instance.</param>
      private void ExecuteGetStoredResList(IsaRequest theRequest)
		{
			// execute the request only if the target is alive
			if (this.IsReadyToExecute(theRequest, 0))
			{
				// create the request
				RsiGetStoredResourceList storedResListRequest = new RsiGetStoredResourceList();

				// send the request to get the stored resource list and check return code
				if (!storedResListRequest.SendGetStoredResourceList(this.myRsiStream, this.netRd,
					this.resNumber_CMG, this.rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: GET STORED RESOURCE LIST ERRRO: "
						+ storedResListRequest.RetCheck);
					return;
				}

				// number of stored resources
				ushort storedResCount = storedResListRequest.StoredResourceCount;

				// used to store the stored resource numbers (format: Res=11,Res=14,Res=15,)
				string storedResList = "";

				// Same "Res=n," format as the active list.
				while (storedResCount > 0)
				{
					// get next stored resource
					ushort nextStoredRes = storedResListRequest.NextStoredResource;
					// store stored resource in a string
					storedResList += "Res=";
					storedResList += nextStoredRes.ToString();
               storedResList += ",";
					storedResCount--;
				}

				theRequest.Value = new ValueQT(storedResList,
					EnumQuality.GOOD, DateTime.UtcNow);
			} // end of if (this.IsReadyToExecute((IsaRequest)theRequest, 0))
		}

		/// <summary>
		/// Gets the system events.
        /// </summary>
		/// <param name="theRequest">The request.</param>
      private void ExecuteGetSystemEvents(IsaRequest theRequest)
		{
			// used to check if there is no error while getting events
			bool successGetEvent = true;

			// check the presence of event descriptor file
			if (this.myEventDescriptor == null)
			{
				// With no event descriptor the method returns silently and leaves the request
				// value unchanged.
				return;
			}

			if (!this.myEventDescriptor.FileOK)
			{
				OpcForm.OPCLog.Error("isaComRsiThread: GET EVENT LIST ERROR: No event descriptor file loaded");
				return;
			}

			// execute the request only if the target is alive
			if (this.IsReadyToExecute(theRequest, 0))
			{
				// create the request
				RsiGetEventList getEventListRequest = new RsiGetEventList();

				// get all events
				do
				{
					// 1 - send the request to get event list and check return code
					// 2 - get the number of existing event
					if (!getEventListRequest.SendGetEventList(this.myRsiStream, this.netRd,
						this.resNumber_CMG, this.rsiChannelNumber_CMG))
					{
						OpcForm.OPCLog.Error("isaComRsiThread: GET EVENT LIST ERROR: "
							+ getEventListRequest.RetCheck);
						theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD, DateTime.UtcNow);
						successGetEvent = false;
					}
				}
				while (getEventListRequest.EventCountRemaining > 0);

				// check the result
				if (successGetEvent)
				{
					// get event desciption and project file
					if (!this.FormatSystemEvents(theRequest,
						getEventListRequest.EventList, this.myEventDescriptor, this.resourceInProject))
					{
						OpcForm.OPCLog.Error("isaComRsiThread: FORMAT EVENT LIST ERROR");
						theRequest.Value = new ValueQT(theRequest.Value.Data,
                            EnumQuality.BAD, DateTime.UtcNow);
						return;
					}

					OpcForm.OPCLog.Info("isaComRsiThread: Got and format System Events successfully");

					string dummyString = "";
					theRequest.Value = new ValueQT(dummyString,
                        EnumQuality.GOOD, DateTime.UtcNow);
				}
			} // end of if (this.IsReadyToExecute((IsaRequest)theRequest, 0))
		}

		/// <summary>
		/// Executes the create resource.
        /// </summary>
		/// <param name="theRequest">The request instance.</param>
      private OPCToolbox.EnumResultCode ExecuteCreateResource(IsaRequest theRequest)
		{
			// return value
			OPCToolbox.EnumResultCode theReturnCode = OPCToolbox.EnumResultCode.S_OK;

			// execute the request only if the target is alive
			if (this.IsReadyToExecute(theRequest, 0))
			{
				// create the request
				RsiLaunchResource launchResourceRequest =
					new RsiLaunchResource();

				// The request value must box a ushort resource number; any other boxed type makes
				// this unboxing throw.
				ushort resNumber = (ushort)theRequest.Value.Data;
				// An empty project path is always sent.
				string projectPath = ""; // Not used for the moment


				// send the request to ask the launch of the resource and check return code
				if (!launchResourceRequest.SendLaunchResource(this.myRsiStream, this.netRd,
					resNumber, projectPath,
					this.resNumber_CMG, this.rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: LAUNCH RESOURCE ERROR: "
						+ launchResourceRequest.RetCheck);

					theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);

					theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
				}
				else
				{
					OpcForm.OPCLog.Info("isaComRsiThread: Launched kernel");

					theRequest.Value = new ValueQT(0,
                        EnumQuality.GOOD, DateTime.UtcNow);

					// The launched resource is marked just launched and the connection is flagged
					// for speed-up so it is picked up sooner.
					this.resourceStates[resNumber] = IsaResourceState.IsaResStateJustLaunched;
					this.speedupConnection = true;
				}
			}
			else
			{
				theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			return theReturnCode;
		}

		/// <summary>
		/// Asks the kernel if target is running.
        /// </summary>
		/// <param name="theRequest">The request instance.</param>
      private void ExecuteIsTargetAlive(IsaRequest theRequest)
		{
			// just return the current state give by the RSI thread since
			// this kind of ZalveLia 3.5 request is not available in
			// ZalveLia 3

			OpcForm.OPCLog.Debug("isaComRsiThread: IsTargetAlive = " + this.TargetRunning);

			// No request is sent; the cached TargetRunning flag is returned with GOOD quality.
			theRequest.Value = new ValueQT(this.TargetRunning,
                EnumQuality.GOOD, DateTime.UtcNow);
		}

		/// <summary>
		/// Sends the kill resource request to the kernel.
        /// </summary>
		/// <param name="theRequest">The request instance.</param>
      private OPCToolbox.EnumResultCode ExecuteKillResource(IsaRequest theRequest)
		{
			// return value
			OPCToolbox.EnumResultCode theReturnCode = OPCToolbox.EnumResultCode.S_OK;

			// execute the request only if the target is alive
			if (this.IsReadyToExecute(theRequest, 0))
			{
				// create the request
				RsiTerminateResource terminateResourceRequest =
					new RsiTerminateResource();

				// As with launch, the value must box a ushort; the resource is stopped through the
				// CMG channel, not its own channel.
				ushort resNumber = (ushort)theRequest.Value.Data;

				// send the request to ask the terminaison of the resource and check return code
				if (!terminateResourceRequest.SendTerminateResource(this.myRsiStream, this.netRd,
					resNumber,
					this.resNumber_CMG, this.rsiChannelNumber_CMG))
				{
					OpcForm.OPCLog.Error("isaComRsiThread: TERMINATE RESOURCE ERROR: "
						+ terminateResourceRequest.RetCheck);

					theRequest.Value = new ValueQT(0, EnumQuality.BAD, DateTime.UtcNow);

					theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
				}
				else
				{
					OpcForm.OPCLog.Info("isaComRsiThread: Terminate resource");

					theRequest.Value = new ValueQT(0,
                        EnumQuality.GOOD, DateTime.UtcNow);
				}
			}
			else
			{
				theReturnCode = OPCToolbox.EnumResultCode.E_RESOURCEUNAVAILABLE;
			}

			return theReturnCode;
		}
	}
}
