/*
 * Carries CIP requests over the BRIROTO comm library. The first use looks up the matching comm
 * browser by its type name and caches it. Connect then creates and opens a connection for a path.
 * SendMessage builds a CipMessage whose IOI addresses a class, an instance and an optional
 * attribute. It sends the message and blocks on an AutoResetEvent until the library's callback
 * fills a CIPResponse or TimeOut elapses. Connect must succeed before sending, since a null
 * connection makes every send return Status -1. Disconnect disposes the connection and clears the
 * connected flag.
 */
using System;
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;

namespace TELVEVIO.Protocol.CIP
{
    public class FenleRoTransportDriver : ICIPTransport
    {
        /// <summary>
        /// Sentinel attribute value meaning "no attribute". Only exactly 0xFFFF selects the
        /// class/instance-only path in MessageFromService.
        /// </summary>
        public const ushort CIPSVC_INVALID_ATRIBUTE = 0xFFFF;
        private CommConnection _connection;
        private CommBrowser _browser;
        private bool _conncted;

        public FenleRoTransportDriver()
        {
            _conncted = false;
            TimeOut = 10*1000;
        }

        /// <summary>
        /// Returns -1 when no matching browser exists, 1 when Open fails, and 0 after a successful
        /// open. Each call replaces _connection with a newly created one.
        /// </summary>
        public int Connect(string path)
        {
            if (_commBrowser == null) return -1;
            _connection = _commBrowser.CreateComm();
            if(_connection != null)
            {
                ResultInfo info = _connection.Open(path);
                if (info.IsSuccess)
                {
                    Log("Connect Successfully");
                    _conncted = true;
                    return 0;
                }
                else
                {
                    Log("Failed to connect");
                    _conncted = false;
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Clears the flag and releases the connection object.
        /// </summary>
        public int Disconnect()
        {
            if (_connection != null)
            {
                _conncted = false;
                var disposable = _connection as IDisposable;
                if (disposable != null) disposable.Dispose();
                _connection = null;
            }
            return 0;
        }

        public bool IsConnected {get { return _conncted; }}
        public CIPResponse SendMessage(uint service, uint classCode, uint instance, uint attribute, byte[] data)
        {
            var response = new CIPResponse();
            CipMessage msg = MessageFromService(service,classCode,instance,attribute,data);
            if(msg == null)
            {
                return response;
            }
            return SendCIPMessage(msg);
        }

        /// <summary>
        /// In milliseconds as passed to the message; defaults to 10000. The wait in SendCIPMessage
        /// uses this value too.
        /// </summary>
        public uint TimeOut
        {
            get;
            set;
        }

        /// <summary>
        /// Optional sink for connection and error messages. Log does nothing while this is null.
        /// </summary>
        public DelegateLogMessage UserLogService
        {
            get;
            set;
        }

        /// <summary>
        /// Finds the browser whose ToString equals the full FenleRo browser type name. Only a found
        /// browser is cached, so a failed lookup is repeated on the next Connect.
        /// </summary>
        private CommBrowser _commBrowser
        {
            get 
            {
                if (_browser != null) return _browser;
                System.Collections.ObjectModel.ReadOnlyCollection<CommBrowser> browser = CommBrowser.GetBrowserList();
                foreach (var t in browser)
                {
                    if (t.ToString() == "BRIROTO.Comm.FenleRo.FenleRoCommBrowser")
                    {
                        _browser = t;
                        return _browser;
                    }
                }
                return null;
            }
        }

        private void Log(string text)
        {
            if (UserLogService != null) UserLogService(text);
        }

        private CipMessage MessageFromService(uint service, uint classCode, uint instance, uint attribute, byte[] data)
        {
            var message = new CipMessage();
            if (attribute == CIPSVC_INVALID_ATRIBUTE)
            {
                // The last argument is passed as true in both overloads.
                message.IOI = CipMessage.CreateIoi(classCode, instance, true);
            }
            else
            {
                message.IOI = CipMessage.CreateIoi(classCode, instance, attribute , true);
            }
            // Only the low byte of service is kept: 0x14C becomes 0x4C.
            message.ServiceNumber = (Byte) service;
            message.ServiceData = data;
            message.Timeout = this.TimeOut;
            return message;
        }

        private CIPResponse SendCIPMessage(CipMessage message)
        {
            CIPResponse resp = new CIPResponse();
            resp.ResponseData = null;
            resp.Status = -1;
            // A null connection, such as before Connect or after Disconnect, fails at once without
            // waiting.
            if(_connection == null)
            {
                resp.Status = -1;
                return resp;
            }
            var wait = new AutoResetEvent(false);
            // The callback runs from the library and writes into resp before signalling. A failure
            // keeps Status -1 and logs the library's error text, and success sets Status 0 with
            // the reply bytes.
            _connection.SendMessage(message, message, cb =>
                                                          {
                                                              if (!cb.ResultInfo.IsSuccess)
                                                              {
                                                                  Log("Error Response:" +
                                                                      cb.ResultInfo.ErrorMessage.Message);
                                                                  resp.Status = -1;
                                                              }
                                                              else
                                                              {
                                                                  resp.Status = 0;
                                                                  resp.ResponseData = cb.ResponseData;
                                                              }

                                                              wait.Set();
                                                          });
            // On timeout the caller gets a separate object with Status -1, so a late callback
            // cannot change what was returned.
            if (wait.WaitOne((int)Math.Min(TimeOut, int.MaxValue))) return resp;
            else return new CIPResponse { ResponseData = null, Status = -1 };
        }

    }
}
