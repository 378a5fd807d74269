using System;
using System.Linq;
using log4net;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.AddIns;
using System.Xml;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.CipAccess
{
    /// <summary>
    /// Provides CIP Object protocol message interface to a generic device implementation of
    /// Standard Drive Objects.
    /// </summary>
    public class DsiCipAccess : DsiModuleData, IDsiCipAccess
    {
        internal const string IDsiCipAccessGuid = "524E6779-239A-479E-AA05-5CAAA1517992";
        private static readonly ILog logger = LogManager.GetLogger(typeof(DsiCipAccess));
        
        private ushort m_fragmentSizeForConnection;
        /// <summary>
        /// True if attached module supports CIP objects over DSI.
        /// </summary>
        public bool Supported { get; private set; }
        /// <summary>
        /// Clone method for CacheableObject. Calls the default constructor.
        /// </summary>
        /// <returns>An empty DsiCipAccess object.</returns>
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiCipAccess();
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public DsiCipAccess() : base(new System.Guid(IDsiCipAccessGuid)) { }
        /// <summary>
        /// Gets an equivalent ModuleDataTranslator.
        /// </summary>
        internal IDsiCipAccessTranslator Translator { get { return base.Translator as IDsiCipAccessTranslator; } }
        /// <summary>
        /// Initializer.
        /// </summary>
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, 
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.None;
            
            progressTask.UpdateCompletion(0.0, "Setting up CIP Access Object Information");
            
            try
            {
                // Supported is never set in this class, so unless something else sets it this
                // returns success before anything is read.
                if (!Supported) { return ResultInfo.GetSuccessResult(); }

                if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.DeviceComm))
                {
                    // The port is cast to ushort before the null check, so a value type can never
                    // be null and that check does not stop the call.
                    ushort connectedPort = (ushort)Node.GetPort(Node.ConnectedModule);

                    if (connectedPort.IsNull()) { return ResultInfo.GetSuccessResult(); }

                    // Reads the fragment size the device allows on this connection. A failed read
                    // stops initialization, and DeviceComm is not reported as used.
                    ResponseMessage<ushort> response = Translator.ReadMessageFragmentSize(Port, connectedPort, MessagePriority.Normal);

                    if (!response.ResultInfo.IsSuccess) { return response.ResultInfo; }

                    if (progressTask.Cancel) { return ResultInfo.GetCanceledResult(); }

                    // The size is stored and also passed to the translator; WriteCipMessage sends
                    // the stored value with each write.
                    m_fragmentSizeForConnection = response.ResponseData;
                    Translator.SetFragmentSizeForMessaging(m_fragmentSizeForConnection);
                    didInitializeFrom |= InitializeFrom.DeviceComm;
                }
                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                // Runs on every exit path, including early returns and exceptions, so progress
                // always ends at complete.
                progressTask.UpdateCompletion(1.0, String.Empty);
            }
        }
        /// <summary>
        /// Sends a fully-formed CIP message to the attached device.
        /// </summary>
        /// <param name="fullMessage">CIP message to send to the attached device.</param>
        /// <returns>Response from the attached device.</returns>
        public ResponseMessage<byte[]> SendCipMessage(CipMessage fullMessage)
        {
            return WriteCipMessage(fullMessage, MessagePriority.Normal, null, null);
        }
        /// <summary>
        /// Sends a fully-formed CIP message to the attached device.
        /// </summary>
        /// <param name="fullMessage">CIP message to send to the attached device.</param>
        /// <param name="priority">Priority of the communication.</param>
        /// <param name="userToken">PC Client specific data.</param>
        /// <param name="callback">Response from the attached device.</param>
        public void SendCipMessage(CipMessage fullMessage, MessagePriority priority,
            object userToken, Response<byte[]> callback)
        {
            // Runs on another thread. The result is delivered only through the callback, and the
            // return value is discarded.
            ThreadInvoker.BeginInvoke(new Func<CipMessage, MessagePriority, object,
                Response<byte[]>, ResponseMessage<byte[]>>(WriteCipMessage),
                new object[] { fullMessage, priority, userToken, callback });
        }
        private ResponseMessage<byte[]> WriteCipMessage(CipMessage fullMessage, MessagePriority priority,
            object userToken, Response<byte[]> callback)
        {
            ushort connectedPort = (ushort)Node.GetPort(Node.ConnectedModule);
            ResponseMessage<byte[]> response = Translator.WriteFullCipMessage(Port,
                connectedPort, m_fragmentSizeForConnection, fullMessage, priority);
            
            if (callback.IsNotNull())
            {
                // The token is attached only when there is a callback to hand the response back
                // to.
                response.UserToken = userToken;
                callback(response);
            }
            
            return response;
        }
    }
}
