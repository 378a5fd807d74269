using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Defines the methods that DSI and DSM read from the network to determine the operational status of the ports.
    /// </summary>
    /// <remarks>
    /// Requires that DsiNode be a Network node.
    /// <para>This should never be directly instantiated.</para>
    /// </remarks>
    class DsiStatusFeedback : IDsiStatusFeedback
    {

        #region Private fields

        /// <summary>
        /// Owning DSI node; every read is gated by its CanRead result and every result is fired
        /// back through its FireDataRead.
        /// </summary>
        DsiNode m_owner;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiStatusFeedback"/> class.
        /// </summary>
        /// <param name="owner">The object that owns the value.</param>
        public DsiStatusFeedback(DsiNode owner)
        {
            m_owner = owner;
            // Starts at DateTime.MinValue so a node that has never been read has a last-read time
            // older than any real read.
            LastRead = new KindredData(DateTime.MinValue, String.Empty);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Tests the read.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        private CanWorkResult TestRead(Object userToken, Response callback)
        {
            // Shared gate for both read paths: on failure it reports the result to listeners and
            // to the callback before returning, so callers only need to bail out.
            CanWorkResult canWork = m_owner.CanRead();
            if (!canWork.IsSuccess)
            {
                // Fire failure results immediately
                m_owner.FireDataRead(
                    new DataChangingInfo(
                        new DataChangingDatum(
                            null,
                            this,
                            canWork)));
                if (callback != null)
                {
                    // The callback is queued through ThreadInvoker rather than called inline, so
                    // it never runs on the caller's stack even on an immediate failure.
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(userToken, canWork, DateTime.UtcNow));
                }
            }
            return canWork;
        }

        /// <summary>
        /// Completes the read operation.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>Information on the read operation.</returns>
        private ResponseMessage InternalRead(Object userToken, Response callback)
        {
            KindredData resultTimeStamp;
            // The read-modify-write of LastRead is locked so two concurrent offline reads cannot
            // lose one another's timestamp update.
            lock (this)
            {
                resultTimeStamp = LastRead;
                // Keeps whatever LastRead carried and only moves its timestamp to now; used when
                // no network read happens.
                resultTimeStamp = resultTimeStamp.ChangeTime(DateTime.UtcNow);
                LastRead = resultTimeStamp;
            }
            m_owner.FireDataRead(
                new DataChangingInfo(
                    new DataChangingDatum(
                        resultTimeStamp,
                        this,
                        ResultInfo.GetSuccessResult())));

            ResponseMessage origResult = new ResponseMessage(userToken, ResultInfo.GetSuccessResult(), resultTimeStamp.UtcTimeStamp);

            if (callback != null)
            {
                ThreadInvoker.BeginInvoke(callback, origResult);
            }
            return origResult;
        }

        /// <summary>
        /// Handle the response from the response from the node manager.
        /// </summary>
        /// <param name="response">The response.</param>
        private void ReadHandler(ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>> response)
        {
            DataChangingInfo info = InterpretRead(response);

            // BeginRead packs the caller's token and callback into this pair, so the cast only
            // holds for requests issued by BeginRead.
            ValuePair<Object, Response> userData = (ValuePair<Object, Response>)response.UserToken;

            m_owner.FireDataRead(info);

            if (userData.Value2 != null)
            {
                // Invoked directly on the thread that delivered the node manager response, unlike
                // the queued callbacks elsewhere.
                userData.Value2(new ResponseMessage(userData.Value1, response.ResultInfo, response.ReceiveTimeStamp));
            }
        }

        /// <summary>
        /// Interprets the read result.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>DataChangingInfo indicating what changed because of the read.</returns>
        private DataChangingInfo InterpretRead(ResponseMessage<List<ValuePair<DsiNetworkStatuses, UInt16>>> response)
        {
            List<DataChangingDatum> changed = new List<DataChangingDatum>();

            if (response.ResultInfo.IsSuccess)
            {
                // Port status is only applied on a successful response; a failed read leaves
                // LastRead and every port untouched.
                LastRead = new KindredData(response.ReceiveTimeStamp, String.Empty);

                // Update the data on ports that have a dsi attached.
                for (Int32 index = 0; index < response.ResponseData.Count; ++index)
                {
                    Module mod;
                    // The list position is the port number, so entry 3 updates port 3; positions
                    // with no port, or ports with no network IO data, are skipped.
                    if (m_owner.Ports.TryGetValue((Byte)index, out mod))
                    {
                        IDsiDriveNetworkIo temp;
                        if (mod.Data_TryGetValue<IDsiDriveNetworkIo>(out temp))
                        {
                            IDsiDriveNetworkIo_Set port = temp as IDsiDriveNetworkIo_Set;
                            // Each port appends its own changes to the shared list, so one event
                            // carries every port change plus the node's own datum.
                            port.SetStatusFeedback(response.ResponseData[index].Value1,
                                                    response.ResponseData[index].Value2,
                                                    response.ReceiveTimeStamp,
                                                    changed);
                        }
                    }
                }
            }

            KindredData origResult = new KindredData(response.ReceiveTimeStamp);

            if (response.ResultInfo.IsSuccess)
            {
                // LastRead is assigned twice on success; this second value, without the empty
                // text, is the one that remains.
                LastRead = origResult;
            }

            // A datum for this object is always added, even on failure, so listeners always learn
            // the read outcome.
            changed.Add(new DataChangingDatum(origResult, this, response.ResultInfo));

            return new DataChangingInfo(changed);
        }

        #endregion

        #region IDsiStatusFeedback Members

        /// <summary>
        /// Reads the status feedback of the ports.
        /// </summary>
        /// <param name="priority">The priority of the read operation.</param>
        /// <returns></returns>
        /// <remarks>
        /// Returns an error if the node cannot be read.
        /// </remarks>
        public ResponseMessage SynchronousRead(
                MessagePriority priority)
        {
            CanWorkResult canWork = TestRead(null, null);
            if (!canWork.IsSuccess)
            {
                return new ResponseMessage(null, canWork, DateTime.UtcNow);
            }

            ResponseMessage origResult;
            // Only an online-only node goes to the network; any other readable state just
            // refreshes the timestamp locally.
            if (canWork.CanWork == CanWork.OnlineOnly)
            {
                var response = m_owner.NodeMgrTranslator.GetStatusFeedback(priority);
                origResult = new ResponseMessage(null, response.ResultInfo, response.ReceiveTimeStamp);

                // Unlike BeginRead, the synchronous path interprets and fires the data on the
                // calling thread.
                DataChangingInfo dataChanges = InterpretRead(response);

                m_owner.FireDataRead(dataChanges);
            }
            else
            {
                origResult = InternalRead(null, null);
            }

            return origResult;
        }

        /// <summary>
        /// Gets the last known read.
        /// </summary>
        /// <value>The last read.</value>
        public KindredData LastRead { get; private set; }

        /// <summary>
        /// Reads the status feedback of the ports.
        /// </summary>
        /// <param name="priority">The priority of the read operation.</param>
        /// <param name="userToken">User-defined data that will be returned as-is to the response delegate.</param>
        /// <param name="callback">The delegate to respond to when the status is known.</param>
        public void BeginRead(
                MessagePriority priority,
                Object userToken,
                Response callback)
        {
            // A failed gate has already notified the callback, so returning here delivers exactly
            // one response.
            CanWorkResult canWork = TestRead(userToken, callback);
            if (!canWork.IsSuccess)
            {
                return;
            }

            if (canWork.CanWork == CanWork.OnlineOnly)
            {
                // The token and callback travel inside the request and are unpacked again in
                // ReadHandler.
                m_owner.NodeMgrTranslator.GetStatusFeedback(new ValuePair<Object, Response>(userToken, callback), priority, ReadHandler);
            }
            else
            {
                InternalRead(userToken, callback);
            }
        }


        /// <summary>
        /// Gets the connection that this value is accessed through.
        /// </summary>
        /// <value>The connection.</value>
        public IConnection Connection
        {
            get { return this.Owner.Connection; }
        }

        /// <summary>
        /// Gets the object that owns this value and may fire events.
        /// </summary>
        /// <value>The event source.</value>
        public IEventSource EventSource
        {
            get { return this.Owner; }
        }



        /// <summary>
        /// Gets the object that owns this value and may fire events.
        /// </summary>
        /// <value>The owner.</value>
        public IDsiNode Owner
        {
            get { return m_owner; }
        }

        #endregion


        #region IDsiStatusFeedback Members


        /// <summary>
        /// Determines whether this instance can update.  Indicates offline capabilities.
        /// </summary>
        /// <returns>
        /// True if this value can be updated.
        /// </returns>
        public CanWorkResult CanRead()
        {
            return Owner.CanRead();
        }

        #endregion
    }

}
