namespace JALROTIX.PVcFileTransferLibrary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using JALROTIX.CommonLibrary.Runtime;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// One request to a terminal's NXS interface: the method and URL as given, the parameter
    /// text as the body. The Get*Response methods send it and read the terminal's JSON answer;
    /// an answer with an "error" member, or no answer, is a failure.
    /// </summary>
    public class PVcHttpRequest
    {
        private readonly string m_Url;
        private readonly string m_Method;
        private readonly string m_Param;

        /// <summary>Timeout of one request, in milliseconds.</summary>
        private const int RequestTimeout = 10000;

        public PVcHttpRequest(string url, string method, string data, string param)
        {
            m_Url = url;
            m_Method = method;
            m_Param = param;
            // The GET to the terminal's root starts its file system; the answer is not read.
            if (method == "GET")
            {
                Send(out _);
            }
        }

        /// <summary>Sends the request; null when the terminal can't be reached or answers an error.</summary>
        private JObject Send(out int error)
        {
            error = 0;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_Url);
                request.Method = m_Method;
                request.Timeout = RequestTimeout;
                if (m_Method == "POST")
                {
                    byte[] body = Encoding.UTF8.GetBytes(m_Param ?? string.Empty);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string text = reader.ReadToEnd();
                    if (string.IsNullOrEmpty(text))
                    {
                        return new JObject();
                    }
                    JObject answer = JObject.Parse(text);
                    JToken errorToken;
                    if (answer.TryGetValue("error", out errorToken))
                    {
                        int code;
                        error = int.TryParse(errorToken.ToString(), out code) ? code : -1;
                        return null;
                    }
                    return answer;
                }
            }
            catch (Exception)
            {
                error = -1;
                return null;
            }
        }

        private JObject Send()
        {
            int error;
            return Send(out error);
        }

        /// <summary>The new session's key, or an empty string; iError is the terminal's error code.</summary>
        public string StartSessionKeyResponse(out int iError)
        {
            JObject answer = Send(out iError);
            JToken key = answer == null ? null : answer["sessionKey"];
            return key == null ? string.Empty : key.ToString();
        }

        /// <summary>The end status of the session, or an empty string when it could not be ended.</summary>
        public string EndSessionKeyResponse()
        {
            JObject answer = Send();
            JToken status = answer == null ? null : answer["sessionEndStatus"];
            return status == null ? string.Empty : status.ToString();
        }

        /// <summary>True when the terminal reports its file system as running.</summary>
        public bool GetVfsStatusResponse()
        {
            JObject answer = Send();
            JToken value = answer == null ? null : answer.SelectToken("propvals[0]");
            return value != null && value.Type == JTokenType.Boolean && (bool)value;
        }

        public bool GetStopLoadedAppResponse()
        {
            return Send() != null;
        }

        /// <summary>True when the terminal is ready to receive the application file.</summary>
        public bool GetResponseDownloadAppFromPCToDevice()
        {
            return Send() != null;
        }

        public void GetRefreshAppListResponse()
        {
            Send();
        }

        /// <summary>The applications on the terminal (id and type).</summary>
        public void GetAppListResponse(out List<Device> applicationList)
        {
            applicationList = new List<Device>();
            JObject answer = Send();
            JArray devices = answer == null ? null : answer["devices"] as JArray;
            if (devices != null)
            {
                foreach (JToken device in devices)
                {
                    applicationList.Add(new Device((int)device["devId"], (string)device["devType"]));
                }
            }
        }

        /// <summary>Name and status of each application asked for, in the order asked.</summary>
        public void GetAppInfoListResponse(out List<PVcApplicationInfo> appInfoList)
        {
            appInfoList = new List<PVcApplicationInfo>();
            JObject answer = Send();
            JArray rows = answer == null ? null : answer["propvals"] as JArray;
            if (rows != null)
            {
                foreach (JToken row in rows)
                {
                    appInfoList.Add(new PVcApplicationInfo((string)row[0], (int)row[1]));
                }
            }
        }
    }
}
