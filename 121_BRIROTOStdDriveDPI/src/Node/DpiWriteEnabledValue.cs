/*
 * Reports whether a node's values may be written, combining the active write mask of the primary
 * module's peripheral port with a forced read-only mode. Every read of the mask, synchronous or
 * asynchronous, goes through UpdateLastRead, which picks a result, stores it as LastRead and
 * raises the owner's data-read event. The peripheral port is looked up lazily under a lock and
 * cached, and finding it also hands its mask to the WriteMaskSync helper. ForceReadOnly changes
 * the mode and recomputes the stored result where the current state allows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiWriteEnabledValue : IDpiWriteEnabledValue
    {
        /// <summary>
        /// Cache behind PeriphPort; null until first resolved, and again after the setter clears
        /// it.
        /// </summary>
        IDpiPeripheralPortClass m_periphPorts;
        internal IDpiPeripheralPortClass PeriphPort
        {
            // When there is no primary module, or it holds no peripheral port class, null is
            // returned and the lookup is retried on the next access.
            get
            {
                lock (this)
                {
                    if (m_periphPorts.IsNull())
                    {
                        if (m_owner.PrimaryModule.IsNull() || !m_owner.PrimaryModule.Data_TryGetValue<IDpiPeripheralPortClass>(out m_periphPorts))
                        {
                            return null;
                        }

                        // Runs only when the port is first found, so the sync helper receives the
                        // mask once per resolve.
                        m_sync.SetWriteMask(m_periphPorts.WriteMaskActive);
                    }

                    return m_periphPorts;
                }
            }
            // The assigned value is not used: any assignment clears the cache and the helper's
            // mask, so the next get resolves the port again.
            set
            {
                lock (this)
                {
                    m_periphPorts = null;
                    m_sync.SetWriteMask(null);
                }
            }
        }

        /// <summary>
        /// Forced mode set by ForceReadOnly; in UpdateLastRead it is checked before connection
        /// state or the mask.
        /// </summary>
        ForceReadOnlyType m_readOnlyType;
        DpiNode m_owner;
        WriteMaskSync m_sync;
        public IDpiNode Owner { [DebuggerStepThrough]get { return m_owner; } }

        public DpiWriteEnabledValue(DpiNode owner)
        {
            m_owner = owner;
            // Starts as a success stamped DateTime.MinValue, and that stamp makes the LastRead
            // getter compute a first value on demand.
            m_lastRead = new KindredData<DpiWriteEnable>(DateTime.MinValue, new DpiWriteEnable(ResultInfo.GetSuccessResult()));
            m_sync = new WriteMaskSync(this);
        }

        /// <summary>
        /// With no peripheral port, the callback gets a NullReferenceException response on the
        /// calling thread; otherwise the user token and callback travel inside an UpdateToken to
        /// ReadHandler.
        /// </summary>
        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DpiWriteEnable>> callback)
        {
            UpdateToken<DpiWriteEnable> token = new UpdateToken<DpiWriteEnable>(userToken, callback);
            IDpiPeripheralPortClass periphPorts = PeriphPort;
            if (periphPorts.IsNull())
            {
                if(callback.IsNotNull())
                {
                    callback(new ResponseMessage<KindredData<DpiWriteEnable>>(new NullReferenceException("No Peripheral Port found")));
                }

                return;
            }

            periphPorts.WriteMaskActive.BeginRead(priority, token, ReadHandler);
        }

        void ReadHandler(ResponseMessage<KindredData<PortMask>> response)
        {
            var token = (UpdateToken<DpiWriteEnable>)response.UserToken;
            // LastRead is stored and the data-read event raised before the caller's callback runs.
            KindredData<DpiWriteEnable> value = UpdateLastRead(response);

            if (token.Callback.IsNotNull())
            {
                token.Callback(new ResponseMessage<KindredData<DpiWriteEnable>>(null, response.ResultInfo, value, response.ReceiveTimeStamp));
            }
        }

        public ResponseMessage<KindredData<DpiWriteEnable>> SynchronousRead(MessagePriority priority)
        {
            IDpiPeripheralPortClass periphPorts = PeriphPort;
            if (periphPorts.IsNull())
            {
                return new ResponseMessage<KindredData<DpiWriteEnable>>(new NullReferenceException("No Peripheral Port found"));
            }

            ResponseMessage<KindredData<PortMask>> maskResponse = periphPorts.WriteMaskActive.SynchronousRead(priority);
            return new ResponseMessage<KindredData<DpiWriteEnable>>(null, maskResponse.ResultInfo, UpdateLastRead(maskResponse), maskResponse.ReceiveTimeStamp);
        }

        /// <summary>
        /// Checks run in order: forced NoWrites, forced AllowOnlyClearFaults, then offline or no
        /// connected module (writes allowed), then the mask itself. The event is raised in finally,
        /// so it fires on every path, including early returns that store nothing.
        /// </summary>
        internal KindredData<DpiWriteEnable> UpdateLastRead(ResponseMessage<KindredData<PortMask>> maskResponse)
        {
            KindredData<DpiWriteEnable> value = m_lastRead;
            try
            {
                if (m_readOnlyType == ForceReadOnlyType.NoWrites)
                {
                    value = new KindredData<DpiWriteEnable>(DateTime.UtcNow,
                        new DpiWriteEnable(new ResultInfo(new ResultInfoErrorText(Resources.WriteNotAllowed, CommonStrings.WriteLocked(Resources.Value)))));
                }
                else if (m_readOnlyType == ForceReadOnlyType.AllowOnlyClearFaults)
                {
                    value = new KindredData<DpiWriteEnable>(DateTime.UtcNow,
                        new DpiWriteEnable(new OnlyClearFaultsResult(false, new ResultInfoErrorText(Resources.WriteNotAllowed, CommonStrings.WriteLocked(Resources.Value)))));
                }
                else if (m_owner.Connection.IsWhollyOffline() || m_owner.ConnectedModule.IsNull())
                {
                    value = new KindredData<DpiWriteEnable>(maskResponse.ReceiveTimeStamp, new DpiWriteEnable(ResultInfo.GetSuccessResult()));
                }
                else
                {
                    // Without a supported mask, the previous value is kept and only its timestamp
                    // is renewed; this return comes before the AllowWrite_ExceptClearFaults
                    // override below.
                    if (PeriphPort.IsNull() || !PeriphPort.WriteMaskActive.IsSupported)
                    {
                        value = value.ChangeTime(DateTime.UtcNow);
                        LastRead = value;
                        return value;
                    }

                    //if there is a failure or we have some other reason not to check writabliity, return the current status
                    if (!maskResponse.ResultInfo.IsSuccess || maskResponse.ReceiveTimeStamp == DateTime.MinValue || maskResponse.ResponseData.IsNull())
                    {
                        // Returns the previous value without storing it, so a failed or empty
                        // response never replaces an earlier result.
                        return value;
                    }

                    // get connected port number
                    int localPortNumber = m_owner.GetPort(m_owner.ConnectedModule, out bool isDual).Number;
                    // Bit n stands for port n: with the connected module on port 2, the test below
                    // checks 1 << 2 = 4, and writes are allowed when that bit is set.
                    PortMaskFlags mask = maskResponse.ResponseData.Value_Data.Ports;

                    if (EnumHelper.IsBitSetUInt16(mask, (PortMaskFlags)(1 << localPortNumber)))
                    {
                        value = new KindredData<DpiWriteEnable>(maskResponse.ReceiveTimeStamp, new DpiWriteEnable(ResultInfo.GetSuccessResult()));
                    }
                    else // show a more descriptive error so the user knows what to change
                    {
                        StringBuilder blockedPortListText = new StringBuilder();
                        List<string> solutionList = new List<string>();

                        // appends each blocked port followed by a separator (which is typically a colon) and a space between each entry
                        for (int i = 0; i < 16; i++)
                        {
                            // Lists every port number from 0 to 15 whose bit is set in the mask.
                            if ((mask & (PortMaskFlags)(1 << i)) != 0)
                            {
                                blockedPortListText.Append(i.ToString());
                                blockedPortListText.Append(CultureInfo.CurrentUICulture.TextInfo.ListSeparator);
                                blockedPortListText.Append(" ");
                            }
                        }

                        if (blockedPortListText.Length > 0)
                        {
                            // Drops the trailing separator and space: with bits 1 and 3 set and a
                            // "," separator, "1, 3, " becomes "1, 3".
                            blockedPortListText.Length -= CultureInfo.CurrentUICulture.TextInfo.ListSeparator.Length + 1;
                            solutionList.Add(string.Format(Resources.WriteMaskBlock_Solution1, blockedPortListText.ToString()));
                        }
                        // Added in every case, so the error offers this solution even when no bit
                        // is set and the first one is left out.
                        solutionList.Add(Resources.WriteMaskBlock_Solution2);

                        value = new KindredData<DpiWriteEnable>(maskResponse.ReceiveTimeStamp, new DpiWriteEnable(
                            new ResultInfo(
                                new ResultInfoErrorText(
                                    string.Format(Resources.WriteMaskBlock_Header, localPortNumber),
                                    Resources.WriteMaskBlock_Message, null, solutionList))));
                    }
                }

                // Online, a writable result under AllowWrite_ExceptClearFaults is replaced with
                // one allowing writes except clearing faults; offline results are left as they
                // are.
                if(value.Value_Data.CanWrite && !m_owner.Connection.IsWhollyOffline() && m_readOnlyType == ForceReadOnlyType.AllowWrite_ExceptClearFaults)
                {
                    value = new KindredData<DpiWriteEnable>(DateTime.UtcNow,
                        new DpiWriteEnable(new OnlyClearFaultsResult(true, new ResultInfoErrorText(Resources.WriteNotAllowed, CommonStrings.WriteLocked(Resources.Value)))));
                }

                LastRead = value;
            }
            finally
            {
                // Reports the mask response's ResultInfo alongside the chosen value.
                m_owner.FireDataRead(new DataChangingDatum(value, this, maskResponse.ResultInfo));
            }

            return value;
        }

        KindredData<DpiWriteEnable> m_lastRead;

        public KindredData<DpiWriteEnable> LastRead
        {
            get
            {
                // While the stored stamp is still MinValue, each access tries to build a value
                // from the peripheral port's cached mask.
                if (m_lastRead.UtcTimeStamp == DateTime.MinValue)
                {
                    IDpiPeripheralPortClass periphPorts = PeriphPort;

                    if (periphPorts.IsNull())
                    {
                        return m_lastRead;
                    }
                    KindredData<PortMask> mask = periphPorts.WriteMaskActive.LastRead;
                    // If UpdateLastRead takes an early return that stores nothing, the MinValue
                    // stamp remains and the next access tries again.
                    UpdateLastRead(new ResponseMessage<KindredData<PortMask>>(mask, mask.UtcTimeStamp));
                }
                return m_lastRead;
            }
            private set
            {
                m_lastRead = value;
            }
        }
        KindredData IChangingValue.LastRead { get { return LastRead; } }
        public IEventSource EventSource { get { return m_owner; } }
        /// <summary>
        /// Adapts an untyped callback to the typed overload; a null callback stays null, so no
        /// wrapper is called.
        /// </summary>
        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            BeginRead(priority, userToken, callback == null ? 
                (Response<KindredData<DpiWriteEnable>>)null : (resp) => { callback(resp); });
        }

        public CanWorkResult CanRead()
        {
            return m_owner.CanRead();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        /// <summary>
        /// For modes other than NoWrites, a success response with no mask data is fed in: forced
        /// AllowOnlyClearFaults and the offline result take effect at once, while online otherwise
        /// the missing data keeps the previous value. Under NoWrites, recomputation happens here
        /// only when wholly offline; online, the lock shows on the next read.
        /// </summary>
        public void ForceReadOnly(ForceReadOnlyType readOnlyType)
        {
            m_readOnlyType = readOnlyType;
            if(readOnlyType != ForceReadOnlyType.NoWrites)
            {
                UpdateLastRead(new ResponseMessage<KindredData<PortMask>>(ResultInfo.GetSuccessResult()));
                return;
            }
            if(m_owner.Connection.IsWhollyOffline())
            {
                // The mask contents don't change the outcome, since the NoWrites branch is chosen
                // before the mask is examined; the call stores the locked value and fires the
                // event.
                UpdateLastRead(new ResponseMessage<KindredData<PortMask>>(new KindredData<PortMask>(new PortMask
                    {
                        Ports = PortMaskFlags.Host | PortMaskFlags.Port01 | PortMaskFlags.Port02
                            | PortMaskFlags.Port03 | PortMaskFlags.Port04 | PortMaskFlags.Port05
                            | PortMaskFlags.Port06 | PortMaskFlags.Port07 | PortMaskFlags.Port08
                            | PortMaskFlags.Port09 | PortMaskFlags.Port10 | PortMaskFlags.Port11
                            | PortMaskFlags.Port12 | PortMaskFlags.Port13 | PortMaskFlags.Port14 | PortMaskFlags.AdvancedSecurity 
                    }), DateTime.UtcNow));
            }
        }
    }
}
