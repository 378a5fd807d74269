using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Initial Windows Form of the OpcFrom2 Application class definition
  /// </summary>
  public class OpcForm : System.Windows.Forms.Form
  {
    #region Variable declarations
    /// <summary> 
    /// Required designer variable.
    /// </summary>
	  private System.ComponentModel.Container components = null;

    /// <summary>
    /// Initialisation of the logger
    /// </summary>
    public static readonly log4net.ILog OPCLog = log4net.LogManager.GetLogger(typeof(OpcForm));

    /// <summary>
    /// OPC DA Object
    /// </summary>
	  private ZalveliaOPCDa m_outProc;
		
    /// <summary>
    /// OPC server
    /// </summary>
    private IsaOpcServer m_opcServer;

    /// <summary>
    /// label saying the alpha version status
    /// </summary>
	  private System.Windows.Forms.Label label1;

    /// <summary>
    /// Syncro event, to let this form close from another class. Otherwise, we got a deadlock.
    /// </summary>
    public static System.Threading.AutoResetEvent m_closeEvent;

    /// <summary>
    /// Section parsing from registry.ini file
    /// </summary>
    /// <param name="section"></param>
    /// <param name="key"></param>
    /// <param name="def"></param>
    /// <param name="retVal"></param>
    /// <param name="size"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

    
    #endregion

    /// <summary>
    /// Force the application to shut itself down gracefully.  
    /// </summary>
    static long shuttingDown_ = 0;
    /// <summary>
    /// Cleared during startup if any of the four OPC redistributable files is missing from
    /// system32.
    /// </summary>
    public static bool opcRedistributableInstalled = true;
    static public bool ShuttingDown
    {
      get
      {
        long shutDown = 0;
        // Reads the flag via an atomic exchange into a local, so another thread's write is seen as
        // a whole value.
        System.Threading.Interlocked.Exchange(ref shutDown, shuttingDown_);
        return (shutDown != 0);
      }

      set
      {
        long shutDown = value ? 1 : 0;
        // Stores 1 or 0 atomically, because shutdown can be requested from a thread other than
        // Main's.
        System.Threading.Interlocked.Exchange(ref shuttingDown_, shutDown);
      }
    }

    /// <summary>
    /// OpcForm constructor
    /// </summary>
    /// <param name="anOutProc">ZalveliaOPCDa</param> 
	  public OpcForm(ZalveliaOPCDa anOutProc)
	  {
		  //
		  // Required for Windows Form Designer support
		  //
		  InitializeComponent();
      try
      {
        m_outProc = anOutProc;
        // If anOutProc is null, the exception is only logged and the form is still built without a
        // server.
        m_opcServer = m_outProc.IsaOpcServer;
      }
      catch(Exception ex)
      {
       OPCLog.Error("Error in OpcForm:" + ex.ToString());
      }
	  }

    /// <summary>
    /// Method called when the application terminates, to free ressources allocated
    /// </summary>
    protected override void Dispose( bool disposing )
    {
	    if( disposing )
	    {
		    if (components != null) 
		    {
			    components.Dispose();
		    }
	    }
	    base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
	    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpcForm));

	    this.label1 = new System.Windows.Forms.Label();

	    this.SuspendLayout();

	    this.label1.AutoSize       = true;
	    this.label1.Location       = new System.Drawing.Point(63, 9);
	    this.label1.Name           = "label1";
	    this.label1.Size           = new System.Drawing.Size(142, 13);
	    this.label1.TabIndex       = 1;
	    this.label1.Text           = " (Alpha Version 2009/05/13)";

	    this.AutoScaleBaseSize         = new System.Drawing.Size(5, 13);
	    this.ClientSize                = new System.Drawing.Size (272, 39);

	    this.Controls.Add(this.label1);

      this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));

	    this.Name      = "OpcForm";
	    this.Text      = "ZalveLia OPC DA";
	    
	    this.ResumeLayout(false);
	    this.PerformLayout();
    }
    #endregion Windows Form Designer generated code

    #region Public Methods
    /// <summary>
    /// The main entry point for the application.
    /// Three steps are executed :
    /// 1) OPC Toolkit configuration stage
    /// 2) OPC Toolkit initialisation stage and definition name space stage
    /// 3) Message loop 
    /// </summary>
    [STAThread]
    static void Main() 
    {
        // Some preparations
        m_closeEvent = new System.Threading.AutoResetEvent(false);

        // Check if we will use the default key for our registry or some thing else
        const string defaultSubKeyString = @"SOFTWARE\ZalveLia\CAMOPCServer";
        // The default key is used when Registry.ini is missing; a bad-format file also keeps the
        // default, but logs an error.
        string subKeyString = defaultSubKeyString;

        // NB, as the logger is not yet ready, we keep thESe strings for further use when logger is created.
        string errorString = "";
        // Messages are buffered here, because log4net is not configured until later in Main.
        System.Collections.ArrayList errorLogs = new System.Collections.ArrayList();
        string warningString = "";
        System.Collections.ArrayList warningLogs = new System.Collections.ArrayList();
        System.Diagnostics.Process thisProc = System.Diagnostics.Process.GetCurrentProcess();
        string exePath = thisProc.MainModule.FileName;
        // Strips the file name, leaving the executable's directory without a trailing backslash.
        exePath = exePath.Remove(exePath.LastIndexOfAny(new char[] { '\\', System.IO.Path.DirectorySeparatorChar }));
        string iniFile = exePath + @"\Registry.ini";
        System.IO.FileInfo fileReg = new System.IO.FileInfo(iniFile);
        if (fileReg.Exists)
        {

          System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
          // A result of 0, meaning a missing or empty Registry value, counts as bad format.
          if (GetPrivateProfileString("PRODUCT", "Registry", "", sb, 255, iniFile) > 0)
          {
            // OK, we use another KEY
            subKeyString = @"SOFTWARE\";
            // For example, an ini value "Foo\Bar" gives the key SOFTWARE\Foo\Bar.
            subKeyString += sb.ToString();
          }
          else
          {
            // Bad Format
            errorString = "Main : Registry.ini file bad format";
            errorLogs.Add(errorString);
          }
        }
        else
        {
          // No Ini File, so use the default KEY
          warningString = "Main : Registry.ini file not found :" + iniFile + ", using default key : " + subKeyString;
          warningLogs.Add(warningString);
        }

        // Initialize the server logger settings
        IsaOpcServer.SubKey = subKeyString;
        IsaOpcServer.InitializeLogger();

        try
        {
            // Build the path to the log configuration file
            string pathToLogFile = IsaOpcServer.UserParams.LogConfigPath + "\\" + IsaOpcServer.UserParams.LogConfigFile;

            // The XML config file is rewritten on disk before log4net reads it, so the new path
            // takes effect on this run.
            if (IsaOpcServer.UserParams.LogPath != null)
            {
                // OK, a Path has been given, replace it inside the XML LogConfigFile (Tag <file value=..>)
                SubstituteFilePathInXmlConfigFile(pathToLogFile, IsaOpcServer.UserParams.LogPath, errorLogs);
            }

            // Configure the logger
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(pathToLogFile));

            // Now, display the errors retrieved from above
            foreach (string st in errorLogs)
            {
                // Buffered messages are written only now, after Configure, so they are not lost.
                OPCLog.Error(st);
            }

            // Now, display the warnings retrieved from above
            foreach (string st in warningLogs)
            {
                OPCLog.Warn(st);
            }

            // some initial logging
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            System.TimeZone currentZone = System.TimeZone.CurrentTimeZone;
            // The compile time shown is default(DateTime), not the build time; the DST check runs
            // on that value.
            System.DateTime date = new System.DateTime();
            if (currentZone.IsDaylightSavingTime(date))
            {
                date = date.AddHours(1);
            }

            OPCLog.Info("Starting Fenlevio Gateway OPC Server (Version: " + version.Major + "." + version.Minor + "." + version.Build + "." + version.MinorRevision
                + ", Compiled: " + date + ")");

            string platformOPCServer = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            OPCLog.Info("Platform : " + platformOPCServer);

            // Check if we have the OPC Foundation redistributable installed and active
            string windowsLocation = Environment.GetEnvironmentVariable("WINDIR");
            // If WINDIR is unset, GetEnvironmentVariable returns null and .Length throws, which is
            // caught below and leads to a minidump.
            if (windowsLocation.Length > 0)
            {
                windowsLocation += @"\system32\";

                if (!System.IO.File.Exists(windowsLocation + "opcproxy.dll"))
                {
                    OPCLog.Error("OPC Foundation redistributable not installed");
                    opcRedistributableInstalled = false;
                }

                // After the first missing file is found, the later checks are skipped, so only one
                // error is logged.
                if (opcRedistributableInstalled && !System.IO.File.Exists(windowsLocation + "opccomn_ps.dll"))
                {
                    OPCLog.Error("OPC Foundation redistributable not installed");
                    opcRedistributableInstalled = false;
                }

                if (opcRedistributableInstalled && !System.IO.File.Exists(windowsLocation + "opcsec_ps.dll"))
                {
                    OPCLog.Error("OPC Foundation redistributable not installed");
                    opcRedistributableInstalled = false;
                }

                if (opcRedistributableInstalled && !System.IO.File.Exists(windowsLocation + "opcenum.exe"))
                {
                    OPCLog.Error("OPC Foundation redistributable not installed");
                    opcRedistributableInstalled = false;
                }
            }
        }
        catch (Exception)
        {
            // A startup failure here produces a dump but does not stop startup; execution
            // continues to the OPC setup.
            OpcCrashDump.CreateMiniDump("OpcForm3");
        }


#region Main OPC

		  ZalveliaOPCDa app = new ZalveliaOPCDa();
		  int rc = 0;  // return code

		  //////////////////////////////////////////////////////////////////////////
		  // OPC CUSTOM CONFIGURATION
		  {
          try
          {
              app.CreateOpcServer();

              IsaOpcServer srv = app.IsaOpcServer;

              // initalize base class
              int retInit = srv.Initialize();
              if (retInit != (int)ZalveLia.OPC.DA.RetCode.Ok)
              {
                  OPCLog.Error("IsaOpcServer : Fatal Error while initializing, will terminate");
                  srv = null;
                  // Returning from Main ends the process without calling Terminate.
                  return;
              }
              // OPC Toolbox Configuration
              // Initalize the OPC Toolkit with the creator object 
              MyCreator creator = new MyCreator();
              if (!Softing.OPCToolbox.ResultCode.SUCCEEDED(srv.Prepare(creator)))
              {
                  OPCLog.Error("IsaOpcServer : Fatal Error while preparing, will terminate");
                  srv = null;
                  return;
              }

              String str = System.Environment.CommandLine;
              // A command line that asks for registration or unregistration ends the process once
              // that work is done.
              rc = srv.ProcessCommandLine(str);
              if (rc != (int)ZalveLia.OPC.DA.RetCode.Ok)
              {
                  if (rc == (int)ZalveLia.OPC.DA.RetCode.CommandLineRegistration)
                  {
                      OPCLog.Info("OpcForm Main Registration succeeded");
                  }
                  else
                  {
                      OPCLog.Error("OpcForm Main Registration failed");
                  }

                  // Terminate runs on both success and failure, because the process exits right
                  // after.
                  srv.Terminate();
                  srv = null;
                  return;
              }

              if (OPCLog.IsInfoEnabled)
              {
                  srv.LogDllUsed();
              }

              //////////////////////////////////////////////////////////
              // BEGINNING OF OPC TOOLBOX APPLICATION CREATION SEQUENCE
              //////////////////////////////////////////////////////////		
              // Start the OPC Toolkit
              if (Softing.OPCToolbox.ResultCode.SUCCEEDED(srv.Start()))
              {
                  // Build the OPC Server name space
                  srv.BuildNameSpace();

                  // Declare server ready
                  srv.Ready();
              }
              /////////////////////////////////////////////////////
              // END OF OPC TOOLKIT APPLICATION CREATION SEQUENCE
              /////////////////////////////////////////////////////

              // Create the OpcForm
              OpcForm outForm = new OpcForm(app);

              bool bLoop = false;

              // Waits in 5 s slices, only until Shutdown sets m_closeEvent; the form is never
              // shown or run with a message loop.
              while (!bLoop)
              {
                  if (bLoop = m_closeEvent.WaitOne(5000, false))
                  {
                      OPCLog.Info("CloseEvent called");
                  }
              }
              OPCLog.Info("Closing ZalveLia OPC Server");

              // COM threads are closed before Stop and Terminate, in this order.
              creator.CloseComThreads();

              // stop the server
              srv.Stop();

              // terminate the server
              srv.Terminate();

              OPCLog.Info("OPC Server Closed");

              srv = null;
          }
          catch (Exception ex)
          {
              OPCLog.Error("Error in main:" + ex.ToString());
              OpcCrashDump.CreateMiniDump("OpcForm4");
          }
    }
		#endregion Main OPC		
	}

    /// <summary>
    /// Substitute file path value in xml file  (Tag <file value=..>)
    /// </summary>
    /// <param name="theXmlFile">input xml file</param>
    /// <param name="thePathToInsert">path to insert</param>
    /// <param name="theErrorLogs">error logs</param>
    static private void SubstituteFilePathInXmlConfigFile(string theXmlFile, string thePathToInsert, System.Collections.ArrayList theErrorLogs)
    {
        try
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(theXmlFile);
            if (fi.Exists)
            {
                // Load
                XmlDocument myDoc = new XmlDocument();
                // Null resolver stops the loader from fetching external DTDs or entities while
                // reading the config file.
                myDoc.XmlResolver = null;
                myDoc.Load(theXmlFile);

                // Seek, Change XML
                XmlNodeList nodes = myDoc.DocumentElement.SelectNodes("/log4net/appender/file");
                foreach (XmlNode node in nodes)
                {
                    XmlNode attr = node.Attributes.GetNamedItem("value");
                    if (attr != null)
                    {
                        attr.InnerXml = System.IO.Path.Combine(thePathToInsert, IsaOpcServer.UserParams.LogFile);
                    }
                }

                // Save modified XML
                myDoc.Save(theXmlFile);
            }
            else
            {
                // Default log4net.xml file not found....
                string error = "SubstituteFilePathInXmlConfigFile: XML file not found:" + theXmlFile;
                theErrorLogs.Add(error);
            }
        }
        catch (Exception tex)
        {
            tex.GetHashCode(); //Because thrown exception is empty.
            OpcCrashDump.CreateMiniDump("OpcForm5");
        }
    }

    /// <summary>
    /// Shut down event handler
    /// </summary>
    /// <returns>Status</returns>
    public static uint Shutdown()
    {
        OPCLog.Info("OPCForm Shutdown called");
        // Signals the wait loop in Main to leave and start the shutdown sequence; this method does
        // not wait for it.
        m_closeEvent.Set();
        return (uint)(RetCode.Ok);
    }
    


    #endregion Public Methods
    }
}
