/*
 * Drives a terminal over HTTP. Each public operation fills the shared HttpMethod, HttpUrl,
 * HttpData and HttpParam properties, builds a new PVcHttpRequest from them and reads its answer
 * through the matching response method. ConnectPVcTerminal stores the terminal's key in
 * SessionKey, and most later commands append it as "&key=", so a session has to be started first.
 * DownloadAppFromPCToDevice sends a set-property command and, if the terminal accepts it, starts
 * an asynchronous upload of the .cha file. The upload's completion handler parses the HTML reply,
 * may ask the user to overwrite and start the upload again, refreshes the application list and
 * ends the session. Progress dots and result messages go to a Visual Studio output pane.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Text;
using System.Web;
using System.Globalization;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using JALROTIX.PVcFileTransferLibrary.Enumerations;
using JALROTIX.CommonLibrary.Runtime;
using Debug = System.Diagnostics.Debug;
using Process = System.Diagnostics.Process;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows;
using Newtonsoft.Json;

namespace JALROTIX.PVcFileTransferLibrary
{
	/// <summary>
	/// Sends HTTP requests to a graphic terminal and transfers applications to it.
	/// </summary>
	public class PVcWebRequest
	{
		#region Member variables

		/// <summary>
		/// Key returned by the terminal when a session starts; an empty value is read as "not
		/// connected". DisconnectPVcTerminal also replaces it with whatever the end-session
		/// response returns.
		/// </summary>
		private string m_sessionKey;

		/// <summary>
		/// This field and the next three are overwritten by every public method before a request is
		/// built, so they only ever describe the most recent command.
		/// </summary>
		private string m_httpUrl;

		private string m_httpMethod;

		private string m_httpData;

		private string m_httpParam;

		/// <summary>
		/// Read as a culture name in wc_UploadFileCompleted; it must be set before an upload
		/// completes, because new CultureInfo throws on a null or unknown name.
		/// </summary>
		private string m_cultureInfoString;

		/// <summary>
		/// Output Window of integration environment.
		/// </summary>
		private IVsOutputWindow m_iWebRequestVsOutputWindow = null;

		/// <summary>
		/// These three are read only by wc_UploadFileCompleted, which gets nothing but event args,
		/// to repeat the download, refresh the list and disconnect. DownloadAppFromPCToDevice does
		/// not set them, so the caller must.
		/// </summary>
		private string m_WebRequestIPAddress = null;
		private string m_WebRequestApplicationSourcePath = null;
		private string m_WebRequestApplicationName = null;

		#endregion

		/// <summary>
		/// Initializes a new instance of the PVcWebRequest class.
		/// </summary>
		public PVcWebRequest()
		{
			// SessionKey starts empty, which ConnectPVcTerminal's check treats as no session; the
			// culture and target fields stay null until a caller sets them.
			this.m_sessionKey = String.Empty;
			this.m_httpUrl = String.Empty;
			this.m_httpMethod = String.Empty;
			this.m_httpData = String.Empty;
			this.m_httpParam = String.Empty;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the SessionKey property.
		/// </summary>
		public string SessionKey
		{
			get
			{
				return m_sessionKey;
			}
			set
			{
				m_sessionKey = value;
			}
		}

		/// <summary>
		/// Gets or sets the HttpUrl property.
		/// </summary>
		public string HttpUrl
		{
			get
			{
				return m_httpUrl;
			}
			set
			{
				m_httpUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the HttpMethod property.
		/// </summary>
		public string HttpMethod
		{
			get
			{
				return m_httpMethod;
			}
			set
			{
				m_httpMethod = value;
			}
		}

		/// <summary>
		/// Gets or sets the HttpData property.
		/// </summary>
		public string HttpData
		{
			get
			{
				return m_httpData;
			}
			set
			{
				m_httpData = value;
			}
		}

		/// <summary>
		/// Gets or sets the HttpParam property.
		/// </summary>
		public string HttpParam
		{
			get
			{
				return m_httpParam;
			}
			set
			{
				m_httpParam = value;
			}
		}

		/// <summary>
		/// Gets or sets the CultureInfoString property.
		/// </summary>
		public string CultureInfoString
		{
			get
			{
				return m_cultureInfoString;
			}
			set
			{
				m_cultureInfoString = value;
			}
		}

		/// <summary>
		/// Gets or sets the WebRequestVsOutputWindow property.
		/// </summary>
		public IVsOutputWindow WebRequestVsOutputWindow
		{
			get
			{
				return m_iWebRequestVsOutputWindow;
			}
			set
			{
				m_iWebRequestVsOutputWindow = value;
			}
		}

		/// <summary>
		/// Gets or sets the WebRequestIPAddress property.
		/// </summary>
		public string WebRequestIPAddress
		{
			get
			{
				return m_WebRequestIPAddress;
			}
			set
			{
				m_WebRequestIPAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets the WebRequestApplicationSourcePath property.
		/// </summary>
		public string WebRequestApplicationSourcePath
		{
			get
			{
				return m_WebRequestApplicationSourcePath;
			}
			set
			{
				m_WebRequestApplicationSourcePath = value;
			}
		}

		/// <summary>
		/// Gets or sets the WebRequestApplicationName property.
		/// </summary>
		public string WebRequestApplicationName
		{
			get
			{
				return m_WebRequestApplicationName;
			}
			set
			{
				m_WebRequestApplicationName = value;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Posts the session-key request to /NXS, with the command in both the query string and the
		/// body. iError receives whatever StartSessionKeyResponse reports.
		/// </summary>
		public Boolean ConnectPVcTerminal(string ip_address, out int iError)
		{
			Boolean bConnected = false;

			#region .:[Connection to PVc Graphic Terminal]:.

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "//NXS?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_REQUEST_SESSIONKEY);
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_REQUEST_SESSIONKEY);
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_SINGLE_NULL);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			this.SessionKey = pvcHttpRequest.StartSessionKeyResponse(out iError);

			// Success is judged only by whether a non-empty key came back.
			bConnected = ((this.SessionKey == String.Empty) ? false : true);

			#endregion

			return bConnected;
		}

		public bool InitializePVcVFS(string ip_address)
		{
			Boolean bVfsInitialized = false;
			// Uses the key from ConnectPVcTerminal; with no session the suffix is just "&key=".
			String strSessionKey = "&key=" + this.SessionKey;

			#region .:[VFS Initialization]:.

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "//NXS?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_GETPROPERTY) + strSessionKey;
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_GETPROPERTY) + strSessionKey;
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_VFS_INITIALIZED);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			bVfsInitialized = pvcHttpRequest.GetVfsStatusResponse();

			//If Vfs is not running then initialize it.
			if (!bVfsInitialized)
			{
				// InitVfs replaces the request properties with its own GET values, which is why
				// they are rebuilt below before polling.
				bVfsInitialized = InitVfs(ip_address);
			}

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "//NXS?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_GETPROPERTY) + strSessionKey;
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_GETPROPERTY) + strSessionKey;
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_VFS_INITIALIZED);

			//Poll the Vfs status until it is running or the timeout expires, because Vfs must be running for file transfers.
			PVcHttpRequest pvcHttpRequest2 = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			// TickCount is in milliseconds. In the default unchecked context, subtracting two
			// readings still gives the elapsed time if the counter wraps. The loop always polls at
			// least once and stops when the status is true or more than 120000 ms (two minutes)
			// have passed. Each pass writes one dot.
			int iStarting = Environment.TickCount;
			int iEnding;

			do
			{
				bVfsInitialized = pvcHttpRequest2.GetVfsStatusResponse();

				this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, ".", false);

				iEnding = Environment.TickCount;

			} while ((iEnding - iStarting <= 120000) && bVfsInitialized == false);

			#endregion

			// The last poll result: false means the two-minute limit ran out.
			return bVfsInitialized;
		}

		/// <summary>
		/// Sends the end-session command for the current key. The return value is true when
		/// EndSessionKeyResponse hands back a non-empty string, which also becomes the new
		/// SessionKey. wc_UploadFileCompleted treats false as "unable to disconnect".
		/// </summary>
		public Boolean DisconnectPVcTerminal(string ip_address)
		{
			Boolean bDisconnected = false;

			#region .:[Disconnection to PVc Graphic Terminal]:.

			String strSessionKey = "&key=" + this.SessionKey;

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "//NXS?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_END_SESSION) + strSessionKey;
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_END_SESSION) + strSessionKey;
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_SINGLE_NULL);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			this.SessionKey = pvcHttpRequest.EndSessionKeyResponse();

			bDisconnected = ((this.SessionKey == String.Empty) ? false : true);

			#endregion

			return bDisconnected;
		}

		/// <summary>
		/// Posts a set-property command with the stop parameter to the application's own path under
		/// /NXS//Applications//. loaded_app_id is the id string that GetLoadedAppName produces.
		/// </summary>
		public bool StopLoadApplication(string ip_address, string loaded_app_id)
		{
			bool bStopProcess = false;
			String sessionKey = "&key=" + SessionKey;
			//Send stop command to loaded application.

			HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			HttpUrl = "http://" + ip_address + "//NXS//Applications//" + loaded_app_id + "?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_SETPROPERTY) + sessionKey;
			HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_SETPROPERTY) + sessionKey;
			HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_STOP_LOADED_APPLICATION);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(HttpUrl, HttpMethod, HttpData, HttpParam);

			bStopProcess = pvcHttpRequest.GetStopLoadedAppResponse();

			return bStopProcess;
		}

		/// <summary>
		/// Runs in two phases: a set-property command announces the file, then the file is uploaded
		/// asynchronously. iError is never changed, so the method always returns 0. The real
		/// outcome arrives later in wc_UploadFileCompleted.
		/// </summary>
		public int DownloadAppFromPCToDevice(string ip_address, string application_path_source, string application_name, Boolean bOverwriteFile)
		{
			Boolean bRefresh = false;
			String sessionKey = "&key=" + SessionKey;
			Int32 iError = 0;

			#region .:[Download "Child Application" FROM PC TO Device (To Recipe Folder)]:.

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "/NXS/AppManager?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_SETPROPERTY) + sessionKey;
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_SETPROPERTY) + sessionKey;
			// The parameter is the prefix + application_name + ".cha" + the suffix; for example,
			// the name Line1 puts "Line1.cha" between the two enum descriptions.
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_DOWNLOAD_APP_FROM_PC_TO_DEVICE) + application_name + ".cha" + EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_DOWNLOAD_APP_FROM_PC_TO_DEVICE_2);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			bRefresh = pvcHttpRequest.GetResponseDownloadAppFromPCToDevice();

			#region .:[Download "Child Application" PrcPlc FROM PC TO Device (To Recipe Folder)]:.

			// The upload starts only if the terminal accepted the announcement; otherwise nothing
			// more happens and no completion handler runs.
			if (bRefresh)
			{
				System.Net.WebClient client = new System.Net.WebClient();

				client.UploadProgressChanged += new UploadProgressChangedEventHandler(wc_UploadProgressChanged);
				client.UploadFileCompleted += new UploadFileCompletedEventHandler(wc_UploadFileCompleted);

				client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

				// The overwrite choice travels in the query string as OverwriteExisting=1 or 0.
				// The local path joins folder, name and extension, so the folder C:\Apps and the
				// name Line1 give C:\Apps\Line1.cha.
				String strOverWrite = bOverwriteFile ? "1" : "0";

				String uploadString = "http://" + ip_address + "/NXS?" + "OverwriteExisting=" + strOverWrite;
				String UploadFilePath = application_path_source + "\\" + application_name + ".cha";

				Uri u = new Uri(uploadString);

				try
				{
					// Uses the POST method left in HttpMethod above and returns at once. The catch
					// below only sees errors raised while starting the upload; later failures
					// reach wc_UploadFileCompleted through e.Result.
					client.UploadFileAsync(u, this.HttpMethod, UploadFilePath);
				}
				catch (Exception ex)
				{
					if (ex.InnerException != null)
					{
						// Mono has no WPF: in a lambda the box is compiled only when shown, so the rest of the method runs there
						new Action(() => System.Windows.MessageBox.Show(ex.InnerException.Message))();
					}
				}

				client.Dispose();
				client = null;
			}

			#endregion

			#endregion

			return iError;
		}

		/// <summary>
		/// Sends the same enumerate request as GetAppList but ignores the list. It runs after each
		/// upload so the terminal re-reads its applications.
		/// </summary>
		public void RefreshAppList(string ip_address)
		{
			String sessionKey = "&key=" + SessionKey;

			#region .:[Enumerate "Child Application" Meta Data (Relative to Vfs)]:.

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "/NXS/Applications?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_ENUM) + sessionKey;
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_ENUM) + sessionKey;
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_DOUBLE_NULL);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			pvcHttpRequest.GetRefreshAppListResponse();

			#endregion
		}

		/// <summary>
		/// ApplicationList is whatever GetAppListResponse fills in from the enumerate reply.
		/// </summary>
		public void GetAppList(string ip_address, out List<Device> ApplicationList)
		{
			String sessionKey = "&key=" + SessionKey;

			#region .:[Enumerate "Child Application" Meta Data (Relative to Vfs)]:.

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
			this.HttpUrl = "http://" + ip_address + "/NXS/Applications?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_ENUM) + sessionKey;
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_ENUM) + sessionKey;
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_DOUBLE_NULL);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			pvcHttpRequest.GetAppListResponse(out ApplicationList);

			#endregion
		}

		/// <summary>
		/// Asks for ApplicationName and Status of every device in one property-block request and
		/// reports the application whose Status equals One. Both outputs stay empty if no device is
		/// listed or none reports that status.
		/// </summary>
		public void GetLoadedAppName(string ip_address, List<Device> devices, out String LoadedApplicationName, out String LoadedApplicationId)
		{
			String sessionKey = "&key=" + SessionKey;
			String strPropertyBlock = String.Empty;

			LoadedApplicationName = String.Empty;
			LoadedApplicationId = String.Empty;

			if (devices.Count > NumericalDefinitions.ZeroIndex)
			{
				List<PVcApplicationInfo> appInfoList;

				List<String> propIdList = new List<string>();
				propIdList.Add("ApplicationName");
				propIdList.Add("Status");

				List<Int32> deviceIdList = new List<Int32>();

				foreach (Device device in devices)
				{
					deviceIdList.Add(device.Id);
				}

				// For devices 3 and 7 the block is [[3,7],["ApplicationName","Status"]]: integers
				// are written in invariant culture and strings as JSON literals.
				strPropertyBlock = "[[" + ConvertCommaSeparatedString<Int32>(deviceIdList) + "],[" + ConvertCommaSeparatedString<String>(propIdList) + "]]";

				#region .:[Determine Loaded Application (Via HTTP)]:.

				this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.POST);
				this.HttpUrl = "http://" + ip_address + "/NXS/Applications?" + EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_GETPROPERTYBLOCK) + sessionKey;
				this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_GETPROPERTYBLOCK) + sessionKey;
				this.HttpParam = strPropertyBlock;

				PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

				pvcHttpRequest.GetAppInfoListResponse(out appInfoList);

				// Result i is matched to deviceIdList[i], so this relies on the replies coming
				// back in request order. If several report Status One, the last one wins.
				if (appInfoList.Count > NumericalDefinitions.ZeroIndex)
				{
					for (int i = NumericalDefinitions.ZeroIndex; i < appInfoList.Count; i++)
					{
						if (appInfoList[i].Status == NumericalDefinitions.One)
						{
							LoadedApplicationName = appInfoList[i].ApplicationName;
							LoadedApplicationId = deviceIdList[i].ToString();
						}
					}
				}

				#endregion
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Writes one dot per progress event, so the dot count reflects how often the event fired,
		/// not a percentage.
		/// </summary>
		private void wc_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
		{
			this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, ".", false);
		}

		private void wc_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
		{
			// Sets the UI culture of the thread running this handler so the resource messages
			// below come out in the chosen language.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(CultureInfoString);

			byte[] inBuffer = null;

			try
			{
				// Reading e.Result throws when the upload failed or was cancelled, and the
				// underlying error is in InnerException. That failure path reports the error, ends
				// the session and returns without refreshing the list.
				inBuffer = e.Result;
			}
			catch (Exception ex)
			{
				if (ex.InnerException.Message != String.Empty)
				{
					String appendString = "\n" + ex.InnerException.Message;
					this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, appendString, false);
				}

				this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, PVcFileTransferLibrary.DisconnectFromTerminal, false);

				DisconnectPVcTerminal(this.WebRequestIPAddress);

				return;
			}

			// The terminal's HTML reply is read as ASCII and scanned by GetDownloadResult for a
			// status number.
			string responseText = Encoding.ASCII.GetString(inBuffer);

			string downloadResultMessage = String.Empty;
			int errorCode = GetDownloadResult(responseText, out downloadResultMessage);

			// This is the code the handler treats as "file already exists". The question box is
			// owned by the current process's main window through a NativeWindow handle, so it
			// appears over that window.
			if (errorCode == -2147219702)
			{
				string warningMessage = PVcFileTransferLibrary.FileOverwrite;
				string caption = PVcFileTransferLibrary.Confirm;

				System.Windows.Forms.NativeWindow window = new System.Windows.Forms.NativeWindow();

				window.AssignHandle(Process.GetCurrentProcess().MainWindowHandle);

				DialogResult diaResult = MessageBox.Show(
					window,
					warningMessage,
					caption,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question
					);

				if (diaResult == DialogResult.Yes)
				{
					// A Yes answer starts the upload again with overwrite on, using the remembered
					// target fields; that upload raises this handler again when it completes.
					errorCode = DownloadAppFromPCToDevice(this.WebRequestIPAddress, this.WebRequestApplicationSourcePath, this.WebRequestApplicationName, true);

					errorCode = -1;
				}
				else
				{
					this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, PVcFileTransferLibrary.DownloadAborted, false);
				}
			}
			else
			{
				this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, downloadResultMessage, false);
			}

			// Runs on every path that got a reply, including after a new upload was started.
			RefreshAppList(this.WebRequestIPAddress);

			// errorCode is -1 when the user chose to overwrite the file and a new upload was started.
			// In this situation the disconnect is left to the completion of that upload.
			if (errorCode != -1)
			{
				Boolean bDisconnected = DisconnectPVcTerminal(this.WebRequestIPAddress);

				if (!bDisconnected)
				{
					this.WriteToOutputWindowGeneralPane(this.WebRequestVsOutputWindow, PVcFileTransferLibrary.UnableToDisconnect, false);
				}
			}
		}

		/// <summary>
		/// Scans the reply for blocks of the exact form &lt;div id="Status"&gt;, a signed number
		/// and &lt;/div&gt;, then maps the number to a resource message. If several blocks match,
		/// the last one decides both outputs. With no block, the result is 0 and the success
		/// message.
		/// </summary>
		private int GetDownloadResult(string responseText, out string downloadResultMessage)
		{
			int errorNumber = 0;
			downloadResultMessage = String.Empty;
			HttpUtility.HtmlDecode(responseText);

			String regStruct = @"(<)"; // (<)
			String regDiv = @"(div)"; // (div)
			String regSpace = @"( )"; // ( )
			String regId = @"(id)"; // (id)
			String regEqual = @"(=)"; // (=)
			String regStatus = @"(""Status"")"; // ("Status")
			String regEndStruct = @"(>)"; // (>)
			// The sign is required, so an unsigned number does not match. For example, <div
			// id="Status">+37</div> gives group 8 "+37", which parses to 37 and selects
			// ConnectionToServerLost.
			String regErrorCode = @"([-+]\d+)"; // ([-+]\d+)
			String regEndBlock = @"(<\/div>)"; // (<\/div>)

			MatchCollection matches = Regex.Matches(responseText,
				regStruct + regDiv + regSpace + regId + regEqual + regStatus + regEndStruct + regErrorCode + regEndBlock,
				RegexOptions.Singleline);

			foreach (Match match in matches)
			{
				// $0 => Full status block
				// $1 => bracket
				// $2 => div
				// $3 => space
				// $4 => id
				// $5 => equal
				// $6 => "Status"
				// $7 => end bracket
				// $8 => Error Number
				// $9 => End Block
				String errorNumberString = match.Groups[8].Value;
				errorNumber = 0;
				// If the digits overflow an int, TryParse leaves 0 and the default branch reports
				// "[0]".
				int.TryParse(errorNumberString, out errorNumber);

				switch (errorNumber)
				{
					// Both codes leave the message empty. For the first one wc_UploadFileCompleted
					// asks about overwriting; for the second it writes the empty text, so nothing
					// visible is added.
					case -2147219702:
					case -2147219690:
					{
						downloadResultMessage = String.Empty;
						break;
					}
					case -2147219703:
					{
						downloadResultMessage = PVcFileTransferLibrary.CannotOverwriteLoadedApplication;
						break;
					}
					case -2147219701:
					{
						downloadResultMessage = PVcFileTransferLibrary.FileNotFound;
						break;
					}
					case -2147467259:
					{
						downloadResultMessage = PVcFileTransferLibrary.ErrorHasOccurred;
						break;
					}
					case -2147219691:
					case -2147024891:
					{
						downloadResultMessage = PVcFileTransferLibrary.InsufficientDiskSpace;
						break;
					}
					case 37:
					{
						downloadResultMessage = PVcFileTransferLibrary.ConnectionToServerLost;
						break;
					}
					// An unlisted code is shown in brackets through the AnErrorHasOccurred format,
					// so a block holding -5 shows "[-5]".
					default:
					{
						downloadResultMessage = String.Format(PVcFileTransferLibrary.AnErrorHasOccurred, "[" + errorNumber + "]");
						break;
					}
				}
			}

			if (matches.Count == 0)
			{
				downloadResultMessage = PVcFileTransferLibrary.AppDownloadedSuccessfully;
			}

			return errorNumber;
		}

		/// <summary>
		/// See MSDN Documentation for more information:
		///  http://msdn.microsoft.com/en-us/library/bb166424.aspx
		/// </summary>
		/// <param name="localizedStringToOutput"></param>
		public void WriteToOutputWindowGeneralPane(IVsOutputWindow iVsOutputWindow, string localizedStringToOutput, bool clearWindow)
		{
			// Always writes to the download pane identified by
			// PVcGuid.GuidPVcDownloadOutputWindowPane.
			OutputToWindowPane(PVcGuid.GuidPVcDownloadOutputWindowPane, iVsOutputWindow, localizedStringToOutput, clearWindow);
		}

		/// <summary>
		/// Writes a message to one of the Visual Studio output panes.
		/// </summary>
		/// <param name="guid">GUID of the output pane.</param>
		/// <param name="localizedStringToOutput">Message to output.</param>
		/// <param name="clearWindow">Clear current output string.</param>
		internal static void OutputToWindowPane(Guid guid, IVsOutputWindow vsOutputWindow, string localizedStringToOutput, bool clearWindow)
		{
			// Without an output window every write is silently skipped, so the class also works
			// with WebRequestVsOutputWindow left null.
			if (vsOutputWindow == null)
			{
				return;
			}

			// Make sure the pane exists and retrieve a reference to it.
			IVsOutputWindowPane pane;
			// If the pane is missing, it is created under the GraphicTerminal title; the two
			// Convert.ToInt32(true) values pass 1 for "initially visible" and "clear with
			// solution".
			if (ErrorHandler.Failed(vsOutputWindow.GetPane(ref guid, out pane)))
			{
				// Pane doesn't exist, create it.
				if (ErrorHandler.Succeeded(vsOutputWindow.CreatePane(ref guid, PVcFileTransferLibrary.GraphicTerminal, Convert.ToInt32(true), Convert.ToInt32(true))))
				{
					// Retrieve a reference to the newly created pane.
					vsOutputWindow.GetPane(ref guid, out pane);
				}
			}

			// pane is still null when creation or the second lookup failed.
			if (pane == null)
			{
				return;
			}

			if (clearWindow)
			{
				pane.Clear();
			}

			// A null string lets a caller only clear the pane.
			if (localizedStringToOutput == null)
			{
				return;
			}

			// Add text to pane.
			pane.OutputString(localizedStringToOutput);
		}

		/// <summary>
		/// Builds a GET request to the terminal root with the Vfs init command and reports true
		/// whatever happens. InitializePVcVFS learns the real Vfs state from the polling loop that
		/// follows.
		/// </summary>
		private Boolean InitVfs(string ip_address)
		{
			#region .:[Initialize Vfs (Via HTTP)]:.

			this.HttpMethod = EnumEx.GetDescriptionFromEnum(EnumHttpMethod.GET);
			this.HttpUrl = "http://" + ip_address + "/";
			this.HttpData = EnumEx.GetDescriptionFromEnum(EnumHttpData.CMD_INIT_VFS);
			this.HttpParam = EnumEx.GetDescriptionFromEnum(EnumHttpParam.PARAM_SINGLE_NULL);

			PVcHttpRequest pvcHttpRequest = new PVcHttpRequest(this.HttpUrl, this.HttpMethod, this.HttpData, this.HttpParam);

			#endregion

			return true;
		}

		/// <summary>
		/// Joins items with commas and no spaces. The flag holds back the comma before the first
		/// item, and an empty list gives "". A null item becomes "", a string becomes a JSON
		/// literal, and any other value goes through ConvertPropValueToString; "ApplicationName"
		/// and "Status" give "ApplicationName","Status".
		/// </summary>
		private string ConvertCommaSeparatedString<T>(List<T> objects)
		{
			string str = string.Empty;
			// This is simply typeof(string), taken from the empty string, so only exact string
			// items are JSON-quoted.
			Type type = str.GetType();
			bool flag = true;
			StringBuilder sb = new StringBuilder();

			foreach (T t in objects)
			{
				object propValue = t;

				if (flag)
				{
					flag = false;
				}
				else
				{
					sb.Append(",");
				}

				if (propValue == null)
				{
					sb.Append("\"");
					sb.Append("\"");
				}
				else if (propValue.GetType() == type)
				{
					string value = (string)propValue;
					value = ConvertToJsonValue(value);
					sb.Append(value);
				}
				else
				{
					string propValueString = ConvertPropValueToString(propValue);
					sb.Append(propValueString);
				}
			}

			str = sb.ToString();

			return str;
		}

		/// <summary>
		/// Json.NET writes the value as a quoted, escaped JSON string, so a"b becomes "a\"b" and
		/// the quotes inside cannot break the property block.
		/// </summary>
		private string ConvertToJsonValue(string value)
		{
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);

			using (JsonWriter jsonWriter = new JsonTextWriter(sw))
			{
				jsonWriter.WriteValue(value);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Formattable values such as numbers use the invariant culture, so 1234.5 is always
		/// written as 1234.5 and never as 1234,5 under a comma-decimal UI culture. Other objects
		/// fall back to ToString.
		/// </summary>
		private string ConvertPropValueToString(object propValue)
		{
			string str = string.Empty;

			IFormattable formattable = propValue as IFormattable;

			if (formattable != null )
			{
				if (propValue is Enum)
				{
					// convert enum values to ints, formatting them as strings causes issues if enums are not simple increments
					str = ((int)propValue).ToString(null, CultureInfo.InvariantCulture);
				}
				else
				{
					str = formattable.ToString(null, CultureInfo.InvariantCulture);
				}
			}
			else
			{
				// call ToString if no formatting is possible
				str = propValue.ToString();
			}

			return str;
		}
		#endregion
	}
}
