using System;
using System.IO;
using Extensibility;
using EnvDTE;
using ElnoVan;
using EnvDTE80;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using System.Windows.Forms;
using SELDALOR.CatalogService;
using SELDALOR.DeviceManager;

namespace SELDALOR.ImportDnoAddin
{
    /// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	public partial class Connect : IDTExtensibility2, IDTCommandTarget
	{
        private ThreadInvoker m_mainInvoker;
        private DTE2 m_applicationObject;
		private AddIn m_addInInstance;
        private IDeviceCatalog m_deviceCatalog;

		/// <summary>Implements the constructor for the Add-in object.</summary>
		public Connect()
		{
            // Captured here because the add-in object is built on the host's UI thread;
            // NodeCreated later marshals results back to this invoker.
            this.m_mainInvoker = ThreadInvoker.Current;
            this.m_deviceCatalog = new UdcCatalogService();
		}
		
		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			this.m_applicationObject = (DTE2)application;
			this.m_addInInstance = (AddIn)addInInst;
			// When loaded after the host has started, OnStartupComplete does not fire, so the UI
			// is set up here; during startup it is set up in OnStartupComplete instead.
			if (connectMode == ext_ConnectMode.ext_cm_AfterStartup)
			{
                this.InitUI();
			}
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
		}
		
		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnAddInsUpdate(ref Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref Array custom)
		{
            this.InitUI();
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref Array custom)
		{
		}
		
		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
            // The name compared must match the command's full name, which is the add-in's ProgID
            // followed by ".ConnectImportDno"; any other command leaves status unchanged.
            if ((neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone) && commandName == (m_addInInstance.ProgID + ".ConnectImportDno"))
			{
                status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
			}
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <seealso class='Exec' />
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Stays false unless this add-in's own command ran with the default option, so the
			// host can route other commands elsewhere.
			handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault && commandName == (m_addInInstance.ProgID + ".ConnectImportDno"))
			{
                this.ImportFile();
                handled = true;
                return;
			}
		}

        private void ImportFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The filter comes from FileNodeCreator so the selectable file types match those the
            // node creator handles.
            dialog.Filter = FileNodeCreator.GetOpenFileFilter();
            // The dialog rejects names of files that do not exist, so the path handed to the
            // catalog refers to an existing file when chosen.
            dialog.CheckFileExists = true;
            dialog.Multiselect = false;
            // Nothing is imported unless the user confirms; cancelling the dialog leaves the
            // catalog unchanged.
            if (dialog.ShowDialog(Win32WindowWrapper.CurrentProcessWindow) == DialogResult.OK)
            {
                FileInfo fileInfo = new FileInfo(dialog.FileName);
                // The chosen file is passed as a FileInfo with the MelvizaCamLibrary type, so the
                // catalog service creates that kind of entry from it.
                this.m_deviceCatalog.CreateFromObject(fileInfo, typeof(MelvizaCamLibrary));
            }
        }

        private void LoadFile(string strFileName)
        {
            FileNodeCreator creator = new FileNodeCreator();
            // The file is loaded with a LongTaskData built from null, and the resulting response
            // goes straight to NodeCreated.
            this.NodeCreated(creator.CreateNode(new LongTaskData(null), strFileName));
        }

        private void NodeCreated(ResponseMessage<INode> node)
        {
            // The response is handed to the invoker captured in the constructor so that
            // NodeCreated2 and its dialog run on that thread; the call waits for at most three
            // minutes.
            this.m_mainInvoker.TryThreadInvoke(new TimeSpan(0, 3, 0), new Action<ResponseMessage<Node>>(this.NodeCreated2), new object[] { node });
        }

        public void NodeCreated2(ResponseMessage<Node> response)
        {
            // A cancelled load is not an error, so no report is shown.
            if (response.ResultInfo.IsCanceled)
            {
                return;
            }
            // Only failures produce visible output; a successful load returns silently.
            if (!response.ResultInfo.IsSuccess)
            {
                new ResultInfoForm(response.ResultInfo).ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
                return;
            }
        }
    }
}
