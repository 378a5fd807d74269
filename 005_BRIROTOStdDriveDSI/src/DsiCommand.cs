/*
 * Gives one drive network I/O object a command channel. Each write, asynchronous or blocking,
 * wraps the DsiNetworkCommands value in a DsiCmdRefData inside a RefWriteToken and hands it to the
 * node's DsiCommandReference. LastWritten reads this owner's entry back from that reference.
 * Initialize must run before LastWritten or BeginWriteLastWritten, which use the cached m_cmdRef;
 * the two write methods look the reference up on every call. TryParse turns text into a command
 * value, read as base 2 or decimal.
 */
namespace BRIROTO.StdDrive.DSI
{
using BRIROTO.StdDrive.DPI;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using System;
using System.Globalization;

internal class DsiCommand : IDsiCommand
    {
    DsiDriveNetworkIo m_owner;

        /// <summary>
        /// Set only by Initialize. Until then it is null, and the lock in LastWritten would throw.
        /// </summary>
        DsiCommandReference m_cmdRef;

    public DsiCommand(DsiDriveNetworkIo owner)
        {
        m_owner = owner;
        }

    public CanWorkResult CanWrite()
        {
        return Owner.CanWrite();
        }
    internal void Initialize()
        {
        m_cmdRef = (DsiCommandReference)m_owner.Node.CommandReference;
        }
    


    #region IDsiCommand
    public IDsiDriveNetworkIo Owner
        {
        [System.Diagnostics.DebuggerStepThrough]
        get
            {
            return m_owner;
            }
        }
    #region ICommand
    /// <summary>
    /// The command is stamped DateTime.MinValue, not the current time. The callback and user token
    /// reach the command reference only through the token.
    /// </summary>
    public void BeginWrite(DsiNetworkCommands data, MessagePriority priority, object userToken, Response<KindredData<DsiNetworkCommands>> callback)
        {
        var wrData = new DsiCmdRefData();

        wrData.Command = new KindredData<DsiNetworkCommands>(DateTime.MinValue, data);


        var wrToken = new RefWriteToken()
            {
            WriteSourceData = new KindredData<DsiNetworkCommands>(DateTime.MinValue, data),
            Data = wrData,
            CommandCallback = callback,
            UserToken= userToken,
            NetworkIo = m_owner,
            };


        ((m_owner.Node.CommandReference as DsiCommandReference)).BeginWrite(wrToken, priority);
        }




    #region IDetailedDataValue<DsiNetworkCommands>
    public KindredData<DsiNetworkCommands> LastWritten
        {
        get
            {
            DsiCmdRefData data;
            // Only the data object is fetched while the lock is held; its Command is read after
            // the lock is released.
            lock (m_cmdRef)
                {
                data = m_cmdRef.GetData_Unlocked(m_owner);
                }
            return data.Command;
            }
        }
    #endregion

    /// <summary>
    /// Blocks on the command reference's SynchronousWrite with false as its second argument. The
    /// returned message carries the command that was sent, not data read back, along with the
    /// result info and receive time stamp. The text form is the enum name and the numeric form is
    /// the 16-bit value.
    /// </summary>
    public ResponseMessage<KindredData<DsiNetworkCommands>> SynchronousWrite(DsiNetworkCommands data, MessagePriority priority)
        {
        KindredData<DsiNetworkCommands> dt = new KindredData<DsiNetworkCommands>(DateTime.MinValue, data, data.ToString(), (decimal)(ushort)data);
        DsiCmdRefData ddd = new DsiCmdRefData()
            {
            Command = dt
            };
        var wrToken = new RefWriteToken
            {
            WriteSourceData = dt,
            Data = ddd,
            NetworkIo = m_owner,
            };
        var result = (m_owner.Node.CommandReference as DsiCommandReference).SynchronousWrite(wrToken, false, priority);
        var t = new ResponseMessage<KindredData<DsiNetworkCommands>>(null, result.ResultInfo, wrToken.Data.Command, result.ReceiveTimeStamp);
        return t;
        }



    public ResultInfo TryParse(string strData, out KindredData<DsiNetworkCommands> data)
        {
        data = null;
        // Any exception, such as the one Trim raises for a null strData, becomes an
        // ExceptionResult, and data stays null.
        try
            {
            strData = strData.Trim();
            // Text that IndexNotOfAny reports as -1 for the set 0 and 1 is read as base 2, so
            // "101" gives 5. More than 16 digits overflow Convert.ToUInt16 and end in the catch.
            if (strData.IndexNotOfAny(new char[] { '0', '1' }) == -1)
                {
                var val = Convert.ToUInt16(strData, 2);
                data = new KindredData<DsiNetworkCommands>(DateTime.UtcNow, (DsiNetworkCommands)val, ((DsiNetworkCommands)val).ToString(), (decimal)val);
                return ResultInfo.GetSuccessResult();
                }


                // Other text is read as a signed whole number in the current culture and then
                // checked against 0..65535. For example, "-1" or "70000" returns an out-of-range
                // result and leaves data null.
                if (double.TryParse(strData, NumberStyles.Integer, null, out var dVal))
                {
                if (dVal < 0 || dVal > ushort.MaxValue)
                    {
                    return new ResultInfo(CommonStrings.OutOfRangeError(strData, ((ushort)0).ToString(), ushort.MaxValue.ToString()));
                    }

                data = new KindredData<DsiNetworkCommands>(DateTime.UtcNow, (DsiNetworkCommands)dVal, ((DsiNetworkCommands)dVal).ToString(), (decimal)dVal);
                }
            else
                {
                return new ResultInfo(CommonStrings.NotANumberError(strData));
                }
            return ResultInfo.GetSuccessResult();
            }
        catch (Exception ex)
            {
            return new ExceptionResult(ex);
            }
        }
    /// <summary>
    /// No range or enum check is made; every value is accepted.
    /// </summary>
    public ValidateResponse<DsiNetworkCommands> Validate(DsiNetworkCommands data)
        {
        var result = new ValidateResponse<DsiNetworkCommands>(data);
        return result;
        }
    #endregion

    #region IWriteLastWritten
    public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
        {
        m_cmdRef.BeginWriteLastWritten(priority, userToken, callback);
        }
    #endregion

    public IConnection Connection
        {
        get
            {
            return m_owner.Node.Connection;
            }
        }

    public IEventSource EventSource
        {
        get
            {
            return m_owner.Node;
            }
        }
    #endregion
    }
}
