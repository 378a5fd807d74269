using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Properties;

namespace BRIROTO.Comm{
    //Implementation of the abstract MELVIZA.CommConnection object
    public abstract class CommConnection : IConnection, IDisposable{
        /// <summary>
        /// Default life of a blocking send; SendSynchronous waits this long unless MessageTimeout
        /// is overridden.
        /// </summary>
        private TimeSpan m_defaultTimeout = new TimeSpan(0, 0, 10); //wait up to 10 sec for messages to complete
        private ConnectionStatusData<CommConnection> m_statusData;

        /// <summary>
        /// Status data holds this connection as its source, so it must exist before any status
        /// notification.
        /// </summary>
        protected CommConnection(){ m_statusData = new ConnectionStatusData<CommConnection>(this); } // obj/status init.

        /// <summary>
        /// Finalizer path passes false, so no Closed notification is raised when the object was
        /// never disposed.
        /// </summary>
        ~CommConnection(){ Dispose(false);} //tells us we WERE NOT DISPOSED

        /// <summary>
        /// Suppressing finalization after the managed dispose keeps the finalizer from running
        /// Dispose(false) later.
        /// </summary>
        public void Dispose(){
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing){
            // Only an explicit Dispose reports Closed; derived overrides should call this base to
            // keep that notification.
            if(disposing){ m_statusData.OnStatusChanged(StatusConnection.Closed, DateTime.UtcNow);  } //notify the user
        }

        //------------------------------------------------------------

        //hooks from base class to managed class

        public abstract IList<Guid> SupportedConnectionTypes { get; }

        public abstract string ConnectionPath { get; }

        public abstract string Name { get; }

        public abstract bool IsConnected { get; protected set; }

        public abstract uint MaximumOutstandingMessages { get; }

        public abstract ResultInfo Open(string path); //send conn request to device

        public abstract void Close();

        public abstract void TestConnection();

        public abstract void Cancel(IEnumerable<OnlineMessage> messages);

        public abstract void CancelAllMessages();

        public abstract void SendMessage(OnlineMessage message, object userToken, OnlineResponse callback); //asynch call one direction

        //------------------------------------------------------------
        //Base class common items

        //provide access to status object w/o cast
        public IConnectionStatus Status{ get { return m_statusData; } }

        /// <summary>
        /// Always true in this base class, whatever the connected state.
        /// </summary>
        public bool IsOnline { get { return true; } }

        public bool IsDisposed { get; protected set; }

        public virtual bool SaveConnection { get { return true; } } //depends on information the object has in it and/or the user

        public virtual TimeSpan MessageTimeout { get { return m_defaultTimeout; } } // get the default message life

        public Guid PrimaryConnectionType { get; set; }

        public object Tag { get; set; }

        protected void OnMessageReceived(DateTime receiveTimestamp){ m_statusData.OnMessageReceived(receiveTimestamp); }

        //note: receivers will get a copy of the status message
        protected void OnCommStatusChange(StatusConnection status, DateTime time){ m_statusData.OnStatusChanged(status, time); }

        //------------------------------------------------------------
        //the following should be reset by aggregate class as necessary

        public virtual bool CanGetConfigurationData { get { return true; } } //set if this object can support this function
        public virtual bool CanGetDatabaseData { get { return true; } }

        /// <summary>
        /// Simple blocking wrapper around SendMessage(...)
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public virtual OnlineResponseMessage SendSynchronous(OnlineMessage message){
            // The wait handle travels as the user token so ReceiveSynchronous can find and signal
            // it.
            var awaitableResponse = new ValuePairClass{ ResetEvent = new ManualResetEvent(false) };
            SendMessage(message, awaitableResponse, ReceiveSynchronous);

            // On timeout a timeout error replaces the response; a callback arriving later still
            // writes into the object but is no longer returned.
            if(!awaitableResponse.ResetEvent.WaitOne(MessageTimeout))
                awaitableResponse.Response = new OnlineResponseMessage{
                    ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.CommunicationsErrorCaption, Resources.MessageTimeout))
                };

            //cleanup and return the user received data.
            awaitableResponse.Response.UserToken = null;
            // The token is cleared so the internal wait object is never handed back to the caller.
            return awaitableResponse.Response;
        }

        /// <summary>
        /// Pairs the wait handle with the response filled in by the callback thread.
        /// </summary>
        private class ValuePairClass{
            public ManualResetEvent ResetEvent { get; set; }
            public OnlineResponseMessage Response { get; set; }
        }

        /// <summary>
        /// Relies on the token being the ValuePairClass set by SendSynchronous; the response must
        /// be stored before Set releases the waiting thread.
        /// </summary>
        private void ReceiveSynchronous(OnlineResponseMessage response){
            var awaitableResponse = ((ValuePairClass)response.UserToken);
            awaitableResponse.Response = response;
            awaitableResponse.ResetEvent.Set();
        }

        //------------------------------------------------------------
        /// <remarks>
        /// Function only required in applications that need to accept paths from user input.
        /// The base class implementation makes the assumption that the path passed to it is valid.
        ///</remarks>
        /// <param name="path">Path to validate.</param>
        /// <returns>Response message showing the status of of the path</returns>
        public virtual ValidateResponse<string> ValidatePath(string path){ return new ValidateResponse<string>(path); }
    }
}
