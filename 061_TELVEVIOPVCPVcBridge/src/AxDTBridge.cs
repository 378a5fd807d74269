/*
 * Wraps the design-time COM engine in a COM-visible class. The constructor creates the version and
 * designer COM objects. Startup probes the engine with a metadata request until it answers,
 * AxProcessRequest forwards requests, and Shutdown sends a shutdown command. The running flag and
 * the object count are static, so every instance in the process shares them. Failures are mostly
 * recorded as HRESULTs read through GetLastAxErrorCode rather than thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using MvDesigntimeLib;

namespace TELVEVIO.PVC.PVcBridge
{
	/// <summary>
	/// CCW instantiating DesignerRuntime engine
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public class AxDTBridge : IObjectSafety, IDisposable, MvVersion, AxDesigner, IAxDesigner
	{
		#region Initialization Members
		private const int S_OK = 0;
		/// <summary>
		/// As signed ints these are -2147467259 and -2147467261, the decimal strings
		/// AxProcessRequest returns on failure.
		/// </summary>
		private const int E_FAIL = unchecked((int)0x80004005);
		private const int E_POINTER = unchecked((int)0x80004003);

		private bool m_Disposed = false; //to detect redundant calls
		private MvDesigntimeLib.MvVersion m_MvVersion;
		private MvDesigntimeLib.AxDesigner m_AxDesigner;
		private int m_AxReturnCode = 0;
		private uint m_StartupTries = 0;
		private const uint STARTUP_TRY_LIMIT = 10;
		private const int STARTUP_WAIT_INTERVAL = 10000;
		/// <summary>
		/// Static, so once any instance has started the engine, Startup on every other instance
		/// returns true at once.
		/// </summary>
		private static bool m_MvRTERunning = false; //runtime engine loaded and running
		/// <summary>
		/// Incremented only when the constructor creates both COM objects, and decremented by
		/// Cleanup.
		/// </summary>
		private static int m_ObjectCount = 0;

		#region IObjectSafety Members

		// Successfully called IsSafe
		const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;

		// Successfully obtained data from bound object
		const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;

		/// <summary>
		/// Reports both flags as supported and enabled, whatever interface is asked about.
		/// </summary>
		public int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions)
		{
			pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
			return S_OK;
		}

		/// <summary>
		/// Accepts any requested options and returns S_OK without storing them.
		/// </summary>
		public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
		{
			return S_OK;
		}

		#endregion

		protected bool Disposed
		{
			get
			{
				lock (this)
				{
					return m_Disposed;
				}
			}
		}


		/// <summary>
		/// forcibly shuts down the engine
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					// Dispose suppresses finalization after the first Cleanup, so the finalizer
					// does not call Cleanup a second time for this instance.
					Cleanup();
					m_Disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}

		protected virtual void Cleanup()
		{
			// Once the count reaches zero with the engine stopped, Cleanup returns early; a count
			// below zero is reset to zero.
			m_ObjectCount--;
			if ((m_ObjectCount == 0) && !m_MvRTERunning)
				return;

			if (m_ObjectCount < 0)
			{
				Trace.WriteLine("(m_ObjectCount < 0) [Cleanup()]: Illegal call to Cleanup!");
				m_ObjectCount = 0; // OK, we really shouldn't use THIS integer for OTHER objects as it 
				// should be maintained per object (i.e. per instantiation)
			}
		}

		~AxDTBridge()
		{
			Cleanup();
		}

		public bool DisposeCheck()
	{
			// A null designer means the constructor's COM creation failed, so such an instance
			// fails every later call as if disposed.
			if (Disposed || (m_AxDesigner == null))
			{
				// Both reasons are recorded as E_POINTER for GetLastAxErrorCode.
				m_AxReturnCode = E_POINTER;
				Trace.WriteLine("[DisposeCheck()]: Object is already disposed!");
				return false;
			}

			return true;
		}

		/// <summary>
		/// major version of the Engine binary
		/// </summary>
		public uint EngineMajorVersion
		{
			get
			{
				return m_MvVersion.EngineMajorVersion;
			}
		}

		/// <summary>
		/// minor version of the Engine binary
		/// </summary>
		public uint EngineMinorVersion
		{
			get
			{
				return m_MvVersion.EngineMinorVersion;
			}

		}

		/// <summary>
		/// major version of the Design_Tool
		/// </summary>
		public uint PlatformMajorVersion
		{
			get
			{
				return m_MvVersion.PlatformMajorVersion;
			}
		}

		/// <summary>
		/// minor version of the Design_Tool
		/// </summary>
		public uint PlatformMinorVersion
		{
			get
			{
				return m_MvVersion.PlatformMinorVersion;
			}
		}

		#endregion

		#region IAxDesigner members

		/// <summary>
		/// Returns the engine's reply string, or an HRESULT as a decimal string when the object is
		/// unusable or the engine is not running.
		/// </summary>
		public string AxProcessRequest(string path, string qry, string request, string requestMethod)
		{
			if (!DisposeCheck())
				return E_POINTER.ToString();
			if (!m_MvRTERunning)
			{
				m_AxReturnCode = E_FAIL;
				return E_FAIL.ToString();
			}

			// Locking on the instance serializes requests made through the same bridge object.
			lock (this)
			{
				return m_AxDesigner.AxProcessRequest(path, qry, request, requestMethod);
			}
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Bridge constructor
		/// </summary>
		public AxDTBridge()
		{
			try
			{
				m_MvVersion = new MvDesigntimeLib.MvVersionClass();
				m_AxDesigner = new MvDesigntimeLib.AxDesignerClass();
				m_AxReturnCode = S_OK;
				m_ObjectCount++;
			}
			catch (COMException ex)
			{
				m_AxReturnCode = ex.ErrorCode;
				Trace.WriteLine("System.Runtime.InteropServices.COMException [AxDTBridge()] : " + ex.ErrorCode);
			}
		}

		/// <summary>
		/// Startup event
		/// </summary>
		public bool Startup()
		{
			if (!DisposeCheck())
				return false; //early breakdown

			if (m_MvRTERunning)
			{
				return m_MvRTERunning; //runtime engin is Running
			}


			// Up to ten attempts with a ten-second wait after each of the first nine failures,
			// about ninety seconds in all. The tenth failure shows a message box and returns
			// false.
			m_StartupTries = 0;

			bool bExceptionErr = true;
			do
			{
				try
				{
					m_AxReturnCode = S_OK;
					m_StartupTries += 1;
					// This metadata request is only a probe: success proves the engine answers,
					// and its reply is discarded.
					m_AxDesigner.AxProcessRequest("", "Cmd=MetaObjects&language=en", "", "GET");
					m_MvRTERunning = true;
				}
				catch (COMException ex)
				{
					Trace.WriteLine("System.Runtime.InteropServices.COMException [Startup()] : " + ex.ErrorCode);
					m_AxReturnCode = ex.ErrorCode;
					if (m_StartupTries >= STARTUP_TRY_LIMIT)
					{
						MessageBox.Show("PanelView Runtime Engine unable to load successfully due to low in resources.");
						bExceptionErr = false;
						break;
					}

					//otherwise
					this.Wait(STARTUP_WAIT_INTERVAL);
				}
			} while (!(m_MvRTERunning == true));

			return bExceptionErr;
		}

		/// <summary>
		/// Shutdown a plug_in
		/// </summary>

		public bool Shutdown()
		{
			if (!DisposeCheck())
				return false; //early breakdown
			//not running
			if (!m_MvRTERunning)
				return !m_MvRTERunning;

			m_AxReturnCode = S_OK;
			bool bRetVal = true;
			//send shutdown signal
			if ((m_AxDesigner != null) && m_MvRTERunning)
			{
				try
				{
					m_AxDesigner.AxProcessRequest("", "Cmd=Shutdown", "", "GET");
					m_MvRTERunning = false;
				}
				catch (COMException ex)
				{
					Trace.WriteLine("System.Runtime.InteropServices.COMException [Shutdown()] : " + ex.ErrorCode);
					m_AxReturnCode = ex.ErrorCode;
					// Only E_FAIL makes Shutdown return false; other COM errors still return true
					// and leave the running flag set.
					if (ex.ErrorCode == E_FAIL)
					{
						bRetVal = false;
					}
				}
			}
			return bRetVal;
		}

		#endregion

		public int GetLastAxErrorCode()
		{
			return m_AxReturnCode;
		}

		public void Wait(int ms)
		{
			// Blocks the calling thread, so Startup can hold its caller for the whole retry
			// period.
			Thread.Sleep(ms);
		}
	}
}
