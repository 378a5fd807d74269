/*
 * Handles per-resource requests for this RSI communication thread: statistics reads, resource
 * state and info queries, POU info, hot-restart freeze and restore, and project, modification and
 * symbol-table downloads. Methods that query the target read the resource number from the
 * request's address-space element, look up that resource's channel in resourceRsiChannels, send
 * Rsi* message objects over myRsiStream with netRd, and write the answer into theRequest.Value.
 * That value is a ValueQT stamped with the current UTC time: GOOD quality with the result, or BAD
 * quality with a fallback value and an error log entry. Most methods run only after
 * IsReadyToExecute accepts the request. The command-style methods put
 * opcRequestVarList.CommandStatus back to IDLE when done and return an EnumResultCode.
 */
using Softing.OPCToolbox.Server;
using System;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    internal partial class IsaComRsiThread : IsaComThread
    {
        /// <summary>
        /// Answers a statistics read from local data, without sending anything to the target. The
        /// transaction type selects one of five answers: the average, maximum or minimum message
        /// duration from messageDurationTime, the number of entries it recorded in the last minute,
        /// or the count of requests waiting in opcRequestVarList. A transaction type that matches
        /// none of these branches leaves theRequest.Value as it was.
        /// </summary>
        private void ExecuteStatisticRequest(IsaRequest theRequest)
        {
            if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommAverageTime)
            {
                // The duration answers are uint values taken directly from messageDurationTime at
                // the moment of the read; they are not cached by this method.
                uint avgTime = messageDurationTime.GetAverage();
                theRequest.Value = new ValueQT(
                           avgTime,
                           EnumQuality.GOOD,
                           DateTime.UtcNow);
                OpcForm.OPCLog.Debug("isaComRsiThread: Average Time Request Answered");
            }
            else
                if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMaxTime)
                {
                    uint maxTime = messageDurationTime.GetMaximum();
                    theRequest.Value = new ValueQT(
                               maxTime,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("isaComRsiThread: Max Time Request Answered");
                }
                else
                    if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommNumber)
                    {
                        uint numberOfValue = messageDurationTime.NbOfEntryInLastMinute;

                        // The count is built into a local ValueQT first because the same object is
                        // handed to two places below.
                        ValueQT value = new ValueQT(
                                   numberOfValue,
                                   EnumQuality.GOOD,
                                   DateTime.UtcNow);
                        theRequest.Value = value;
                        // Only this branch also pushes the answer through ValueChanged on the
                        // address-space element, so the element's own value is updated as well as
                        // the request's.
                        theRequest.AddressSpaceElement.ValueChanged(value);
                        OpcForm.OPCLog.Debug("isaComRsiThread: COMM Number Request Answered");
                    }
                    else
                        if (theRequest.IsaTransactionType == EtcpRequestCode.IsaCommMinTime)
                        {
                            uint minTime = messageDurationTime.GetMinimum();
                            theRequest.Value = new ValueQT(
                                       minTime,
                                       EnumQuality.GOOD,
                                       DateTime.UtcNow);
                            OpcForm.OPCLog.Debug("isaComRsiThread: Min Time Request Answered");
                        }
                        else
                            if (theRequest.IsaTransactionType == EtcpRequestCode.IsaScheduledOthersRequestsPending)
                            {
                                // opcRequestVarList.Count is an int, so this answer carries a
                                // different data type from the uint duration answers above.
                                theRequest.Value = new ValueQT(
                                           opcRequestVarList.Count,
                                           EnumQuality.GOOD,
                                           DateTime.UtcNow);
                                OpcForm.OPCLog.Debug("isaComRsiThread: Min Time Request Answered");
                            }
        }

        /// <summary>
        /// Reports whether the target resource is running. It prefers a cheap local answer when the
        /// target or the cached resource state already says it is not running, and otherwise asks
        /// the target and stores the fresh state back into resourceStates.
        /// </summary>
        private void ExecuteGetResourceRunningState(IsaRequest theRequest)
        {
            ushort targetRescNb = theRequest.AddressSpaceElement.IsaTargetResNb;
            IsaResourceState resourceState = IsaResourceState.IsaResStateInvalid;

            // Resource number 0 is not looked up; the else branch answers NotRunning with BAD
            // quality.
            if (targetRescNb > 0)
            {
                resourceState = (IsaResourceState)resourceStates[targetRescNb];

                // Short-circuit: if the whole target is not running, or the cached state already
                // says NotRunning, the answer is NotRunning with GOOD quality and no message is
                // sent. As a result, this method never re-queries a resource whose cached state is
                // NotRunning.
                if ((targetRunning == false) || (resourceState == IsaResourceState.IsaResStateNotRunning))
                {
                    theRequest.Value = new ValueQT(
                                   (Byte)IsaResourceState.IsaResStateNotRunning,
                                   EnumQuality.GOOD,
                                   DateTime.UtcNow);
                    return;
                }

                // The channel is looked up only after the short-circuit, so a stopped resource
                // needs no channel entry to be answered.
                ushort sysChan = (ushort)resourceRsiChannels[targetRescNb];

                RsiResourceGetState resourceGetState = new RsiResourceGetState();

                if (resourceGetState.SendResourceGetState(myRsiStream, netRd, targetRescNb, sysChan) == false)
                {
                    // On a failed exchange the answer is whatever ResourceState the message object
                    // holds, marked BAD, and resourceStates is left unchanged because the method
                    // returns before the cache update.
                    theRequest.Value = new ValueQT(
                                         (Byte)resourceGetState.ResourceState,
                                         EnumQuality.BAD,
                                         DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + targetRescNb +
                                                          ", Get resource RUNNING STATE ERROR: " +
                                                          resourceGetState.RetCheck);
                    return;
                }

                theRequest.Value = new ValueQT(
                               (Byte)resourceGetState.ResourceState,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);
                OpcForm.OPCLog.Debug("isaComRsiThread: Get resource Running State successfully");
                // Caching the received state lets later calls take the short-circuit above once
                // the resource reports NotRunning.
                resourceStates[targetRescNb] = resourceGetState.ResourceState;
            }
            else
            {
                theRequest.Value = new ValueQT(
                               (Byte)IsaResourceState.IsaResStateNotRunning,
                               EnumQuality.BAD,
                               DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Answers from the cached resourceCrcMismatches entry for the resource; no message is
        /// sent. If IsReadyToExecute refuses the request, this method does not set a value.
        /// </summary>
        private void ExecuteIsResourceCrcMismatch(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                // The cached entry is unboxed as bool, so the collection must hold a bool for
                // every resource number that reaches this line.
                bool crcMismatch = (bool)resourceCrcMismatches[resourceNumber];
                theRequest.Value = new ValueQT(
                               crcMismatch,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);
                OpcForm.OPCLog.Debug("isaComRsiThread: Res:" + resourceNumber + ", Is resource CRC mismatch Request Answered");
            }
        }

        /// <summary>
        /// Asks the target for the resource's capability word and returns it as a uint. Both
        /// success and failure end by resetting the command status, so the thread is released
        /// either way.
        /// </summary>
        private void ExecuteGetResourceCapabilities(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];

                RsiResourceGetCapabilities getCapabilities = new RsiResourceGetCapabilities();

                if (getCapabilities.SendResourceGetCapabilities(myRsiStream,
                                                                 netRd,
                                                                 resourceNumber,
                                                                 sysChan) == false)
                {
                    // On failure the value carries the resource number itself with BAD quality,
                    // not a capabilities word.
                    theRequest.Value = new ValueQT(
                                                          resourceNumber,
                                                          EnumQuality.BAD,
                                                          DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                          ", Get CAPABILITIES ERROR: " + getCapabilities.RetCheck);
                }
                else
                {
                    uint capabilities = getCapabilities.ResourceCapabilities;

                    theRequest.Value = new ValueQT(
                                       capabilities,
                                       EnumQuality.GOOD,
                                       DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Capabilities successfully");
                }

                // Reached on both branches above, after the exchange has finished.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
        }

        /// <summary>
        /// Sends one resource-info request and turns the reply into a single human-readable line
        /// listing name, number, CRCs, RDCC, module size, running date, versions, code type,
        /// modified flag and mode.
        /// </summary>
        private void ExecuteGetResourceInfo(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];
                // Starts as "Error" so that the BAD answer on a failed exchange still carries
                // readable text.
                string resourceInfo = "Error";

                RsiResourceGetInfo resourceGetInfo = new RsiResourceGetInfo();

                // The resource number is passed twice, in the two positions the message's send
                // method takes.
                if (resourceGetInfo.SendResourceGetInfo(myRsiStream,
                                                          netRd,
                                                          resourceNumber,
                                                          resourceNumber,
                                                          sysChan) == false)
                {
                    theRequest.Value = new ValueQT(
                                   resourceInfo,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                          ", Get RESOURCE INFO ERROR: " + resourceGetInfo.RetCheck);
                    return;
                }

                // CompileDate is a count of seconds added to TIME_T_REF; for example, a
                // CompileDate of 86400 yields the same time one day after TIME_T_REF.
                DateTime date = TIME_T_REF;
                date = date.AddSeconds(resourceGetInfo.CompileDate);

                // The fields are appended in a fixed order; for a resource named R1 with number 2,
                // the text begins "Resource R1=2, project CRC=" followed by the CRC value and the
                // remaining fields.
                resourceInfo = "Resource ";
                resourceInfo += resourceGetInfo.ResourceName;
                resourceInfo += "=";
                resourceInfo += resourceGetInfo.ResourceNumber;

                resourceInfo += ", project CRC=";
                resourceInfo += resourceGetInfo.ResourceCrc;
                resourceInfo += ", project RDCC=";
                resourceInfo += resourceGetInfo.ResourceRdcc;

                resourceInfo += ", module CRC=";
                resourceInfo += resourceGetInfo.ModuleCrc;
                resourceInfo += ", module size=";
                resourceInfo += resourceGetInfo.ModuleSize;

                resourceInfo += ", running date=";
                // date.ToString() uses the current culture's format, so the running date text
                // depends on the machine's regional settings.
                resourceInfo += date.ToString();
                resourceInfo += ", running version=";
                resourceInfo += resourceGetInfo.CompileVersion;
                resourceInfo += ", user version=";
                resourceInfo += resourceGetInfo.UserVersion;

                resourceInfo += ", code type=";
                // Only CodeType 1 is reported as TIC; every other value, including 0, is reported
                // as C.
                if (resourceGetInfo.CodeType == 1)
                    resourceInfo += "TIC";
                else
                    resourceInfo += "C";

                // The flag is appended directly after the code type with a leading space, giving
                // for example "code type=TIC modified".
                if (resourceGetInfo.IsModified)
                    resourceInfo += " modified";
                else
                    resourceInfo += " unmodified";

                resourceInfo += ", mode=";

                // Each known mode maps to a fixed label; any value not listed falls to "Unknown
                // Mode", so the string is always completed and the answer is still GOOD.
                switch (resourceGetInfo.ResourceMode)
                {
                    case IsaResourceMode.IsaResModeNoResource:
                        resourceInfo += "No resource";
                        break;
                    case IsaResourceMode.IsaResModeStored:
                        resourceInfo += "Stored";
                        break;
                    case IsaResourceMode.IsaResModeReady:
                        resourceInfo += "Ready";
                        break;
                    case IsaResourceMode.IsaResModeRealTime:
                        resourceInfo += "Continuous";
                        break;
                    case IsaResourceMode.IsaResModeSingleCycle:
                        resourceInfo += "Single Cycle";
                        break;
                    case IsaResourceMode.IsaResModeBreak:
                        resourceInfo += "SFC Breakpoint";
                        break;
                    case IsaResourceMode.IsaResModeSingleStep:
                        resourceInfo += "Single Step";
                        break;
                    case IsaResourceMode.IsaResModeFatalError:
                        resourceInfo += "Fatal Error";
                        break;
                    case IsaResourceMode.IsaResModeStepError:
                        resourceInfo += "Single Step and encountered an exception";
                        break;
                    case IsaResourceMode.IsaResModeStepDivZero:
                        resourceInfo += "Single Step and encountered a divide by zero";
                        break;
                    case IsaResourceMode.IsaResModeStepBound:
                        resourceInfo += "Single Step and encountered a bound check";
                        break;
                    default:
                        resourceInfo += "Unknown Mode";
                        break;
                }

                theRequest.Value = new ValueQT(
                               resourceInfo,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);

                OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Sends a full resource-info request but returns only the project CRC from the reply. A
        /// failed exchange answers 0 with BAD quality and returns early.
        /// </summary>
        private void ExecuteGetRunningCrc(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];

                RsiResourceGetInfo resourceGetInfo = new RsiResourceGetInfo();

                if (resourceGetInfo.SendResourceGetInfo(myRsiStream,
                                                         netRd,
                                                         resourceNumber,
                                                         resourceNumber,
                                                         sysChan) == false)
                {
                    theRequest.Value = new ValueQT(
                                   0,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                              ", Get RESOURCE INFO ERROR: " + resourceGetInfo.RetCheck);
                    return;
                }

                theRequest.Value = new ValueQT(
                               resourceGetInfo.ResourceCrc,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);

                OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Sends a full resource-info request and returns only the running date. A failed exchange
        /// answers 0 with BAD quality.
        /// </summary>
        private void ExecuteGetRunningDate(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];

                RsiResourceGetInfo resourceGetInfo = new RsiResourceGetInfo();

                if (resourceGetInfo.SendResourceGetInfo(myRsiStream,
                                                         netRd,
                                                         resourceNumber,
                                                         resourceNumber,
                                                         sysChan) == false)
                {
                    theRequest.Value = new ValueQT(
                                   0,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                              ", Get RESOURCE INFO ERROR: " + resourceGetInfo.RetCheck);
                    return;
                }

                // This is the same seconds-from-TIME_T_REF conversion as in
                // ExecuteGetResourceInfo, but the value is returned as a DateTime rather than as
                // text.
                DateTime date = TIME_T_REF;
                date = date.AddSeconds(resourceGetInfo.CompileDate);

                theRequest.Value = new ValueQT(
                               date,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);

                OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Sends a full resource-info request and returns only the compile version. A failed
        /// exchange answers 0 with BAD quality.
        /// </summary>
        private void ExecuteGetRunningVersion(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];

                RsiResourceGetInfo resourceGetInfo = new RsiResourceGetInfo();

                if (resourceGetInfo.SendResourceGetInfo(myRsiStream,
                                                         netRd,
                                                         resourceNumber,
                                                         resourceNumber,
                                                         sysChan) == false)
                {
                    theRequest.Value = new ValueQT(
                                   0,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                              ", Get RESOURCE INFO ERROR: " + resourceGetInfo.RetCheck);
                    return;
                }

                theRequest.Value = new ValueQT(
                               resourceGetInfo.CompileVersion,
                               EnumQuality.GOOD,
                               DateTime.UtcNow);

                OpcForm.OPCLog.Debug("isaComRsiThread: Get Resource Info successfully");
            }
        }

        /// <summary>
        /// Answers a POU info request with a line giving the POU number, module CRC and module
        /// size. The whole body runs inside a try: any exception answers "Exception Occured" with
        /// BAD quality, returns the failure code and writes a minidump. Otherwise the result stays
        /// S_OK, even when the exchange itself fails.
        /// </summary>
        private EnumResultCode ExecuteGetPouInfo(IsaRequest theRequest)
        {
            string pouInfo = "Unknown";
            EnumResultCode result = EnumResultCode.S_OK;

            try
            {
                ushort deviceResNbr = theRequest.AddressSpaceElement.IsaTargetResNb;
                ushort pouNbr = (ushort)theRequest.AddressSpaceElement.IsaResPouNb;
                // The channel lookup sits inside the try, so a failing lookup is caught and
                // reported like any other exception.
                ushort sysChan = (ushort)resourceRsiChannels[deviceResNbr];

                if (IsReadyToExecute(theRequest, deviceResNbr))
                {
                    // The written value must be a string. A null or non-string value throws and
                    // lands in the catch. A string without "=" sends nothing, leaves Value
                    // unchanged and still returns S_OK.
                    string requestValue = (string)theRequest.Value.Data;
                    if (requestValue.Contains("="))
                    {
                        RsiResourceGetPouInfo resourceGetPouInfo = new RsiResourceGetPouInfo();

                        if (resourceGetPouInfo.SendResourceGetPouInfo(myRsiStream,
                                                                       netRd,
                                                                       deviceResNbr,
                                                                       pouNbr,
                                                                       sysChan) == false)
                        {
                            OpcForm.OPCLog.Error("isaComRsiThread: Res:" + deviceResNbr +
                                                         ", Get POU INFO ERROR: " + resourceGetPouInfo.RetCheck);
                            // A failed exchange is reported only through BAD quality and the log;
                            // the returned result stays S_OK.
                            string errorStr = "Message Error";

                            theRequest.Value = new ValueQT(
                                           errorStr,
                                           EnumQuality.BAD,
                                           DateTime.UtcNow);
                        }
                        else
                        {
                            // The compile date uses the same seconds-from-TIME_T_REF conversion as
                            // the resource-info methods.
                            DateTime date = TIME_T_REF;
                            date = date.AddSeconds(resourceGetPouInfo.CompileDate);
                            string RsrcName = resourceGetPouInfo.ResourceName;
                            int lootIndex = RsrcName.LastIndexOf("\\");
                            if (lootIndex != -1)
                            {
                                RsrcName = RsrcName.Substring(lootIndex);
                            }
                            else
                            {
                                OpcForm.OPCLog.Debug("isaComRsiThread: R:" + deviceResNbr + ", Invalid Resource Name");
                            }

                            // For POU 5 with module CRC 1234 and size 800, the answer is "POU5,
                            // module CRC=1234, module size=800", with no separator between "POU"
                            // and the number.
                            pouInfo = "POU";
                            pouInfo += pouNbr;

                            pouInfo += ", module CRC=";
                            pouInfo += resourceGetPouInfo.ModuleCrc;
                            pouInfo += ", module size=";
                            pouInfo += resourceGetPouInfo.ModuleSize;

                            theRequest.Value = new ValueQT(
                                           pouInfo,
                                           EnumQuality.GOOD,
                                           DateTime.UtcNow);

                            OpcForm.OPCLog.Debug("isaComRsiThread: Get Pou Info successfully");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string errorStr = "Exception Occured";
                ushort deviceResNbr = theRequest.AddressSpaceElement.IsaTargetResNb;

                theRequest.Value = new ValueQT(
                               errorStr,
                               EnumQuality.BAD,
                               DateTime.UtcNow);
                // This is the same failure code that the hot-restart and symbol-table methods
                // return.
                result = (EnumResultCode)(unchecked((int)0x80040005));

                OpcForm.OPCLog.Error("isaComRsiThread: R:" + deviceResNbr + ", Could not get POU info", ex);
                // The numeric suffix differs at each minidump call site in this class ("3", "4",
                // "5"), so dumps from different methods get different names.
                OpcCrashDump.CreateMiniDump("" + this.ToString() + "3");
            }

            // This reset sits outside both the try and the readiness check, so it runs on every
            // path, including a refused request and an exception.
            opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            return result;
        }

        /// <summary>
        /// Freezes the resource's hot-restart data to the file named by the written value in two
        /// steps: a backup on the target, then a save to that file. The save is attempted only
        /// after the backup succeeds. An exception or a failed step answers BAD and returns the
        /// failure code; a request refused by IsReadyToExecute returns the failure code without
        /// touching Value or CommandStatus.
        /// </summary>
        private EnumResultCode ExecuteHotRestartFreeze(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];
            EnumResultCode result = EnumResultCode.S_OK;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                try
                {
                    // commError carries a failure from one step to the next, so each later step
                    // runs only if every earlier step succeeded.
                    bool commError = false;
                    // The written value is read as a string; a non-string value throws and is
                    // handled by the catch below.
                    string fileName = (string)theRequest.Value.Data;

                    RsiHotRestartBackup hotBackup = new RsiHotRestartBackup();

                    if ((hotBackup.SendHotRestartBackup(myRsiStream,
                                                         netRd,
                                                         resourceNumber,
                                                         sysChan) == false))
                    {
                        commError = true;
                        OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                              ", SendHotRestartBackup ERROR: " + hotBackup.RetCheck);
                    }

                    if (commError == false)
                    {
                        RsiHotRestartSave hotSave = new RsiHotRestartSave();

                        if ((hotSave.SendHotRestartSave(myRsiStream,
                                                         netRd,
                                                         fileName,
                                                         resourceNumber,
                                                         sysChan) == false))
                        {
                            commError = true;
                            OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                                  ", SendHotRestartSave ERROR: " + hotSave.RetCheck);
                        }
                    }

                    if (commError == false)
                    {
                        // On success the written file name is replaced with the string "empty" and
                        // marked GOOD.
                        string hotStr = "empty";

                        theRequest.Value = new ValueQT(
                                       hotStr,
                                       EnumQuality.GOOD,
                                       DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                              ", Freeze HOT target data to " + fileName + " successfully");
                    }
                    else
                    {
                        // On failure the client's written data is kept as the value but marked
                        // BAD.
                        theRequest.Value = new ValueQT(
                                           theRequest.Value.Data,
                                           EnumQuality.BAD,
                                           DateTime.UtcNow);
                        OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                              ", Could not Freeze HOT target data");
                        result = (EnumResultCode)(unchecked((int)0x80040005));
                    }
                }
                catch (System.Exception ex)
                {
                    string errorStr = "Exception Occured";

                    theRequest.Value = new ValueQT(
                                   errorStr,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);

                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                          ", Could not freeze HOT data", ex);
                    result = (EnumResultCode)(unchecked((int)0x80040005));
                    OpcCrashDump.CreateMiniDump("" + this.ToString() + "4");
                }
                // Reached after the try completes or the catch runs, so the thread is released
                // after any attempt.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = (EnumResultCode)(unchecked((int)0x80040005));
            }
            return result;
        }

        /// <summary>
        /// Restores hot-restart data from the file named by the written value. The steps are a load
        /// of the file, a switch to frozen mode, a check, a restore, and a return to real-time
        /// mode, in that order. Each step runs only if the ones before it succeeded. The exception
        /// is the real-time restart, which runs whenever the freeze succeeded, so a frozen resource
        /// is put back into real-time mode even after a failed check or restore.
        /// </summary>
        private EnumResultCode ExecuteHotRestartRestore(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            uint capabilities = (uint)resourceCapabilities[resourceNumber];
            string resourceName = (string)resourceNames[resourceNumber];
            ushort sysChan = (ushort)resourceRsiChannels[resourceNumber];
            EnumResultCode result = EnumResultCode.S_OK;

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                try
                {
                    // commError gates the later steps, and a true value at the end selects the BAD
                    // answer and the failure code.
                    bool commError = false;
                    string fileName = (string)theRequest.Value.Data;

                    RsiHotRestartLoad hotLoad = new RsiHotRestartLoad();

                    if (hotLoad.SendHotRestartLoad(myRsiStream,
                                                    netRd,
                                                    fileName,
                                                    resourceNumber,
                                                    sysChan) == false)
                    {
                        commError = true;
                        OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                              ", EtcpHotRestartLoad ERROR: " + hotLoad.RetCheck);
                    }

                    if (commError == false)
                    {
                        // Freezing comes after a successful load and before the check and restore,
                        // which run only while the resource is frozen.
                        if (PutResourceToFrozenMode(resourceNumber))
                        {
                            RsiHotRestartCheck hotCheck = new RsiHotRestartCheck();

                            if (hotCheck.SendHotRestartCheck(myRsiStream, netRd, 2, resourceNumber, sysChan) == false)
                            {
                                commError = true;
                                OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                                      ", EtcpHotRestartCheck ERROR: " + hotCheck.RetCheck);
                            }

                            // The restore is skipped when the check fails, but control still falls
                            // through to the real-time restart below.
                            if (commError == false)
                            {
                                RsiHotRestartRestore hotRestore = new RsiHotRestartRestore();

                                if (hotRestore.SendHotRestartRestore(myRsiStream,
                                                                      netRd,
                                                                      true,
                                                                      resourceNumber,
                                                                      sysChan) == false)
                                {
                                    commError = true;
                                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                                          ", EtcpHotRestartRestore ERROR: " + hotRestore.RetCheck);
                                }
                            }

                            // Restart resource in real time mode
                            if (PutResourceToRealTimeMode(resourceNumber) == false)
                            {
                                // A failed return to real-time mode counts as a failure of the
                                // whole restore, even when the load, check and restore all
                                // succeeded.
                                commError = true;
                                OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                                      ", PutResourceToRealTimeMode ERROR");
                            }
                        }
                        else
                        {
                            commError = true;
                            OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                                      ", PutResourceToFrozenMode ERROR");
                        }
                    }

                    // GOOD is reported only if no step set commError; the value then becomes the
                    // string "empty".
                    if (commError == false)
                    {
                        string hotStr = "empty";

                        theRequest.Value = new ValueQT(
                                       hotStr,
                                       EnumQuality.GOOD,
                                       DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                              ", Restored HOT target data from " + fileName + " successfully");
                    }
                    else
                    {
                        // On failure the client's written data is kept but marked BAD.
                        theRequest.Value = new ValueQT(
                                           theRequest.Value.Data,
                                           EnumQuality.BAD,
                                           DateTime.UtcNow);
                        OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber +
                                              ", Could not Restore HOT target data");
                        result = (EnumResultCode)(unchecked((int)0x80040005));
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception path sets a BAD value, writes a minidump and returns the
                    // failure code.
                    string errorStr = "Exception Occured";

                    theRequest.Value = new ValueQT(
                                   errorStr,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);

                    OpcForm.OPCLog.Error("IsaComResThread: IP:" + hostName + " Res:" + resourceNumber + ", Could not freeze HOT data", ex);
                    result = (EnumResultCode)(unchecked((int)0x80040005));
                    OpcCrashDump.CreateMiniDump("" + this.ToString() + "5");
                }
                // The thread is released after any attempt, whether the try completed or the catch
                // ran.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                // A refused request returns the failure code without touching Value or
                // CommandStatus.
                result = (EnumResultCode)(unchecked((int)0x80040005));
            }
            return result;
        }

        /// <summary>
        /// Downloads a full project to the resource after two gates: IsReadyToExecute, then
        /// CheckDownloadCapability with the cached resource name, targetRdcc and the capability
        /// word. saveAfterDownload is passed through unchanged to DownloadProject.
        /// </summary>
        private EnumResultCode ExecuteDownloadProject(IsaRequest theRequest, bool saveAfterDownload)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            uint capabilities = (uint)resourceCapabilities[resourceNumber];
            string resourceName = (string)resourceNames[resourceNumber];
            // result starts as the failure code, so a request refused by IsReadyToExecute returns
            // it without touching Value or CommandStatus.
            EnumResultCode result = (EnumResultCode)(unchecked((int)0x80040005));

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                // If the capability check rejects the download, DownloadProject is never called.
                // The written data is returned with BAD quality and a failure code that differs
                // from the one returned in the not-ready case.
                if (CheckDownloadCapability(theRequest, resourceName, targetRdcc, capabilities))
                {
                    if (DownloadProject(theRequest, opcRequestVarList, saveAfterDownload))
                    {
                        string downloadResult = "empty";
                        // A completed download replaces the written data with the string "empty"
                        // and returns S_OK.
                        theRequest.Value = new ValueQT(
                                       downloadResult,
                                       EnumQuality.GOOD,
                                       DateTime.UtcNow);

                        OpcForm.OPCLog.Info("isaComRsiThread, Res:" + resourceNumber + ": DownloadProject : Completed successfully");
                        result = EnumResultCode.S_OK;
                    }
                    else
                    {
                        // A failed download keeps the written data as the value, marked BAD, and
                        // returns the same failure code as a rejected capability check.
                        theRequest.Value = new ValueQT(
                                       theRequest.Value.Data,
                                       EnumQuality.BAD,
                                       DateTime.UtcNow);
                        OpcForm.OPCLog.Error("isaComRsiThread, Res:" + resourceNumber + ", Could not make a DOWNLOAD project");
                        result = (EnumResultCode)(unchecked((int)0xC0040004));
                    }
                }
                else
                {
                    theRequest.Value = new ValueQT(
                                   theRequest.Value.Data,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    result = (EnumResultCode)(unchecked((int)0xC0040004));
                }

                // The thread is released on all three outcomes inside the readiness check.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            return result;
        }

        /// <summary>
        /// Downloads a project modification using the same gates and outcome codes as
        /// ExecuteDownloadProject, but with no save-after-download option.
        /// </summary>
        private EnumResultCode ExecuteDownloadModification(IsaRequest theRequest)
        {
            ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;
            uint capabilities = (uint)resourceCapabilities[resourceNumber];
            string resourceName = (string)resourceNames[resourceNumber];
            // Starting with the failure code means a request refused by IsReadyToExecute returns
            // it without any value change.
            EnumResultCode result = (EnumResultCode)(unchecked((int)0x80040005));

            if (IsReadyToExecute(theRequest, resourceNumber))
            {
                // The capability check uses the same cached name, capability word and targetRdcc
                // as the full project download.
                if (CheckDownloadCapability(theRequest, resourceName, targetRdcc, capabilities))
                {
                    if (DownloadModification(theRequest, opcRequestVarList))
                    {
                        string downloadResult = "empty";
                        theRequest.Value = new ValueQT(
                                       downloadResult,
                                       EnumQuality.GOOD,
                                       DateTime.UtcNow);
                        OpcForm.OPCLog.Debug("isaComRsiThread: Res:" + resourceNumber +
                                              ", Downloaded a project modification successfully");
                        result = EnumResultCode.S_OK;
                    }
                    else
                    {
                        theRequest.Value = new ValueQT(
                                       theRequest.Value.Data,
                                       EnumQuality.BAD,
                                       DateTime.UtcNow);
                        OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                              ", Could not make a DOWNLOAD MODIFICATION");
                        result = (EnumResultCode)(unchecked((int)0xC0040004));
                    }
                }
                else
                {
                    // A rejected capability check keeps the written data, marked BAD, and returns
                    // the same failure code as a failed modification download.
                    theRequest.Value = new ValueQT(
                                   theRequest.Value.Data,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    result = (EnumResultCode)(unchecked((int)0xC0040004));
                }

                // The thread is released after any attempt that passed the readiness check.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            return result;
        }

        /// <summary>
        /// Downloads the symbol table once IsReadyToExecute accepts the request. Unlike the project
        /// and modification downloads, no capability check is made, and a refusal and a failed
        /// download both return the same failure code.
        /// </summary>
        private EnumResultCode ExecuteDownloadSymbolTable(IsaRequest theRequest)
        {
            EnumResultCode result = EnumResultCode.S_OK;

            if (IsReadyToExecute(theRequest, theRequest.AddressSpaceElement.IsaTargetResNb))
            {
                if (DownloadSymbolTable(theRequest, opcRequestVarList))
                {
                    // On success the written data is replaced with the string "empty" and marked
                    // GOOD.
                    string downloadResult = "empty";
                    theRequest.Value = new ValueQT(
                                   downloadResult,
                                   EnumQuality.GOOD,
                                   DateTime.UtcNow);
                    OpcForm.OPCLog.Debug("isaComRsiThread: Download Symbol Table successfully");
                }
                else
                {
                    ushort resourceNumber = theRequest.AddressSpaceElement.IsaTargetResNb;

                    // On failure the client's written data is kept but marked BAD.
                    theRequest.Value = new ValueQT(
                                   theRequest.Value.Data,
                                   EnumQuality.BAD,
                                   DateTime.UtcNow);
                    OpcForm.OPCLog.Error("isaComRsiThread: Res:" + resourceNumber +
                                          ", Could not make a DOWNLOAD symbol table");
                    result = (EnumResultCode)(unchecked((int)0x80040005));
                }

                // This reset runs only when the readiness check passed; a refused request leaves
                // CommandStatus as it was.
                opcRequestVarList.CommandStatus = ThreadCommandStatus.IDLE;
            }
            else
            {
                result = (EnumResultCode)(unchecked((int)0x80040005));
            }

            return result;
        }
    }
}
