namespace BRIROTO.DataModel.UseComm
{
    using System;
	using System.Collections.Generic;
	using BRIROTO.BasicObjects;
	using System.Threading;
	using BRIROTO.Comm;
    using System.Globalization;
    using System.Collections;
    using log4net;
    using ElnoVan;

	/// <summary>
	/// Child classes should have methods that call ReadData.
	/// </summary>
	/// <typeparam name="TData"></typeparam>
	public abstract class MultiMessage<TData>
	{
        #region Properties
        
        protected ProgressTask ProgressTask
        {
            get { return m_progressTask; }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// One-shot per instance: a second call throws. Blocks until every message has produced a
        /// callback, then returns all results in slot order along with the first error, if any.
        /// </summary>
        /// <summary>
        /// For callers holding the owner's connection as an IConnection; it must be a CommConnection.
        /// </summary>
        protected ResponseMessage<List<TData>> ReadData(IConnection connection, ICollection<OnlineMessage> messages, ProgressTask progressTask)
        {
            return ReadData((CommConnection)connection, messages, progressTask);
        }

        protected ResponseMessage<List<TData>> ReadData(CommConnection connection, ICollection<OnlineMessage> messages, ProgressTask progressTask)
        {
            lock (this)
            {
                // The caller's UI culture is captured so reply callbacks on other threads can
                // format text the same way.
                m_currentCultureIUInfo = Thread.CurrentThread.CurrentUICulture;
                if (ReferenceEquals(m_progressTask, null) == false)
                {
                    throw new InvalidOperationException("You can only use this class once.  After that, you must make another for another use.");
                }
                m_progressTask = progressTask;
                m_connection = connection;
                // Empty input completes at once with an empty list. Without this the wait below
                // would never be released, since no callback would fire.
                if (messages.Count == 0)
                {   //return empty item
                    UpdateProgress(progressTask, 1.0, 0);
                    return new ResponseMessage<List<TData>>(new List<TData>(), DateTime.UtcNow);
                }
                // Results are filled in by slot because replies can arrive in any order; unfilled
                // slots keep default(TData).
                m_collectedData = new List<TData>(messages.Count);
                for (int loop = 0; loop < messages.Count; loop++ )
                {
                    m_collectedData.Add(default(TData));
                }
                this.m_allMessages = messages;
                int index = 0;
                UpdateProgress(m_progressTask, 0, 0);
                // Sending happens under the lock, so callbacks block until every message is sent
                // and m_allMessages is complete.
                foreach (OnlineMessage message in messages)
                {
                    // The send index is the user token, which InterpretResponse receives as
                    // messageSentIndex.
                    connection.SendMessage(message, index, this.MessageCallback);
                    index++;
                }
            }
            m_resetEvent.WaitOne();
            this.m_progressTask.UpdateCompletion(1.0, null);

            return new ResponseMessage<List<TData>>(null, m_result, m_collectedData, DateTime.UtcNow);
        }
        #endregion Public Methods

        #region Methods Vitual

        /// <summary>
        /// Converts a response to an instance of TData and gives the position in the collected data it belongs at.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="messageSentIndex">Index of the message in the order it was sent.</param>
        /// <param name="listIndex">Position in the collected data to store the result at.</param>
        /// <returns></returns>
        protected abstract ResponseMessage<TData> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex);

        protected abstract void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived);
        #endregion Methods Vitual

        #region Private Methods
        private void MessageCallback(OnlineResponseMessage onlineResponse)
        {
            lock (this)
            {
                // The callback thread takes the caller's UI culture so text produced while
                // interpreting a reply matches the caller's language.
                if (Thread.CurrentThread.CurrentUICulture != null
                    && System.Threading.Thread.CurrentThread.CurrentUICulture != m_currentCultureIUInfo)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = m_currentCultureIUInfo;
                }

                try
                {
                    // Only the first failure or cancel is kept; once m_result fails, later replies
                    // are only counted.
                    if (m_result.IsSuccess == true)
                    {
                        if (m_progressTask.Cancel)
                        {   //Cancelled by user
                            m_result = ResultInfo.GetCanceledResult();
                        }
                        else if (onlineResponse.ResultInfo.IsSuccess == false)
                        {   //Comm layer returned an unsuccessful result, return it.
                            m_result = onlineResponse.ResultInfo;
                        }
                        else
                        {   //Everything is fine, convert the response to an instance of TData and save it.
                            int sortListIndex;
                            ResponseMessage<TData> msg = InterpretResponse(onlineResponse, (int)onlineResponse.UserToken, out sortListIndex);
                            if (msg.ResultInfo.IsSuccess == true)
                            {   //Save the results
                                m_collectedData[sortListIndex] = msg.ResponseData;
                            }
                            else
                            {   //an error happened, save it.
                                m_result = msg.ResultInfo;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_result = new ExceptionResult(ex);
                }
                finally
                {
                    // Every reply is counted, even failures and cancels, because the waiting
                    // caller is released only when the count reaches the total.
                    m_messagesReturned++;
                    if (m_result.IsSuccess == false)
                    {   //cancel all other pending operations
                        if (m_sentCancel == false)
                        {
                            // The cancel goes out once for the whole batch. An exception from it
                            // is ignored so the count still completes.
                            try
                            {
                                m_connection.Cancel(m_allMessages);
                                m_sentCancel = true;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {   //Update the progress, even if the user cancelled.  
                        try
                        {
                            // For example 3 of 4 replies gives 0.75. Exceptions thrown by the
                            // subclass progress update are swallowed so they cannot block the
                            // wakeup.
                            this.UpdateProgress(m_progressTask, 1.0 * m_messagesReturned / m_allMessages.Count, m_messagesReturned);
                        }
                        catch
                        {
                        }
                    }
                    if (m_messagesReturned == m_allMessages.Count)
                    {   //Cancelled or not, the last message wakes up our function.
                        m_resetEvent.Set();
                    }
                }
            }
        }

        #endregion Private Methods

        #region Private Fields
        private ResultInfo m_result = ResultInfo.GetSuccessResult();

        private ManualResetEvent m_resetEvent = new ManualResetEvent(false);

        private ProgressTask m_progressTask;
        private int m_messagesReturned = 0;
        private List<TData> m_collectedData;
        private ICollection<OnlineMessage> m_allMessages;   //Used to send a cancel should a single message fail.
        private CommConnection m_connection;
        private volatile bool m_sentCancel = false;
        private CultureInfo m_currentCultureIUInfo;
        #endregion Private Fields

   	 }
}
