/*
 * Owns the single AxDTBridge instance and its session for the package. StartBridge starts the
 * bridge and stores a session key, which SendBridgeCommand then adds to every command string.
 * ShutdownBridge ends the session and disposes the bridge. The version and error getters read from
 * the same instance and fall back to empty or fixed values before a bridge exists.
 */
using System;
using JALROTIX.PVcBridgePackage.Interfaces;
using TELVEVIO.PVC.PVcBridge;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;

namespace JALROTIX.PVcBridgePackage.Services
{
    public class PVcBridgeServicesLocal :
    IPVcLocalServices,
    SPVcBridgeServicesLocal
    {
        private   IServiceProvider serviceProvider;

        string m_SessionKey = string.Empty;
        /// <summary>
        /// Holds "&amp;key=" plus the session key once a session starts, and is an empty string
        /// before that.
        /// </summary>
        string m_AppendSessionKey = string.Empty;
        AxDTBridge m_AxDTBridge;
        bool m_IsAxDTBridgeRunning;

        public PVcBridgeServicesLocal(IServiceProvider sp)
        {
            Trace.WriteLine("Constructing a new instance of SPVcBridgeServicesLocal");
            this.serviceProvider = sp;
        }

        /// <summary>
        /// Returns true at once when a session is already running, so repeated calls do not open a
        /// second bridge. If Startup fails it returns false and the running flag stays unset.
        /// </summary>
        bool IPVcLocalServices.StartBridge()
        {
            if (m_IsAxDTBridgeRunning)
            {
                return true;
            }
            m_AxDTBridge = new AxDTBridge();
            if (m_AxDTBridge.Startup())
            {
                string resp = m_AxDTBridge.AxProcessRequest(string.Empty, "Cmd=RequestSessionKey", string.Empty, "POST");
                JObject o = JObject.Parse(resp);
                m_SessionKey = (string)o.SelectToken("sessionKey");
                // Every later command string gets this suffix, for example "Cmd=EndSession&key="
                // followed by the key.
                m_AppendSessionKey = "&key=" + m_SessionKey;
                m_IsAxDTBridgeRunning = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends EndSession before Shutdown. Only when Shutdown succeeds are the flag cleared and
        /// the bridge disposed. It returns false when no session is running or Shutdown fails.
        /// </summary>
        bool IPVcLocalServices.ShutdownBridge()
        {
            if (this.m_IsAxDTBridgeRunning)
            {
                string cmd = "Cmd=EndSession" + m_AppendSessionKey;
                string resp = m_AxDTBridge.AxProcessRequest(string.Empty, cmd, string.Empty, "POST");
                JObject o = JObject.Parse(resp);
                string result = (string)o.SelectToken("sessionEndStatus");
                if (m_AxDTBridge.Shutdown())
                {
                    m_IsAxDTBridgeRunning = false;
                    m_AxDTBridge.Dispose();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// qry carries the command string, and request carries the body. Returns an empty string
        /// when no bridge has been created.
        /// </summary>
        string IPVcLocalServices.SendBridgeCommand(string path, string qry, string request, string requestMethod)
        {
            if (m_AxDTBridge == null)
            {
                return string.Empty;
            }
            string cmdAndquery = qry + m_AppendSessionKey;
            string response = m_AxDTBridge.AxProcessRequest(path, cmdAndquery, request, requestMethod);
            return response;
        }

        string IPVcLocalServices.GetSoftwareVersion()
        {
            if (m_AxDTBridge == null)
            {
                return String.Empty;
            }
            return m_AxDTBridge.PlatformMajorVersion + "." + m_AxDTBridge.PlatformMinorVersion;
        }

        string IPVcLocalServices.GetPlatformVersion()
        {
            if (m_AxDTBridge == null)
            {
                return String.Empty;
            }
            return m_AxDTBridge.EngineMajorVersion + "." + m_AxDTBridge.EngineMinorVersion;
        }

        int IPVcLocalServices.GetLastBridgeError()
        {
            if (m_AxDTBridge == null)
            {
                // Before any bridge is created this returns a fixed value, which is negative once
                // cast to int.
                return unchecked((int)0x80004005);
            }
            return m_AxDTBridge.GetLastAxErrorCode();
        }
    }
}
