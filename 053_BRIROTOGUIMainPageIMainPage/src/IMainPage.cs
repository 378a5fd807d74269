using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.MainPage.IMainPage
{
    /// <summary>
    /// All device pages implement this interface.
    /// </summary>
    public interface IMainPage
    {
        #region Public properties

        /// <summary>
        /// The host must implement the IUDCHost interface to enable the device page to send
        /// user code commands to the appropriate UDC.
        /// </summary>
        IUDCHost UdcHost { get; set; }

        /// <summary>
        /// A window wrapper to integrate with the WPF code and make sure all modal dialogs
        /// are properly modal - ensure that the window is in focus and fully enabled.
        /// NOTE: THIS MUST BE PROPERLY SET FOR MODE CHANGES TO WORK PROPERLY
        /// </summary>
        IWin32Window Win32Window { get; set; }

        /// <summary>
        /// Concrete page type.
        /// </summary>
        Type DevicePageType { get; }

        /// <summary>
        /// This exposes the root node of interest (i.e. System or DSM)
        /// </summary>
        INode DeviceRootNode { get; set; }

        List<ModulePort> ModuleList { get; }

        Label TitleLabel { get; }
        Button ConnectButton { get; }
        Label ConnectedLabel { get; }
        PictureBox LockedImage { get; }

        /// <summary>
        /// Set by the host to be notified when the page's node changes.
        /// </summary>
        Action<Node> NodeChange { get; set; }
        /// <summary>
        /// Receives all port changes from one operation together as a list.
        /// </summary>
        Action<List<GenericPortChange>> PortChange { get; set; }

        /// <summary>
        /// When true, AddTabPage supplies the tab for adding another page.
        /// </summary>
        bool CanAddPage { get; }
        TabPage AddTabPage { get; }
        #endregion

        #region Functions

        void CustomDispose();
        void DeleteSlot(int slot);

        /// <summary>
        /// Closes the "connection" to the device. Internally, some device pages will send
        /// command to prepare the UI for disconnect (i.e. can not clean away links or
        /// resources at this point).
        /// </summary>
        void DisconnectWithoutUpload();

        /// <summary>
        /// Accept currently connected device as the one this device page was supposed to be
        /// connected to. This will only ever be called if the serial numbers and node type match.
        /// Principally this is about checking if it is the correct expected variant.
        /// </summary>
        bool AcceptReconnection(INode node);

        /// <summary>
        /// Returns the WPF-based bar, not the ToolStrip variant.
        /// </summary>
        ControlBarWpf CreateControlBar(ModulePort currentModulePort);

        /// <summary>
        /// uploadRequested asks for device data to be uploaded before disconnecting; allowCancel
        /// lets the user abort, reported through the returned ResultInfo.
        /// </summary>
        ResultInfo Disconnect(Boolean uploadRequested, Boolean allowCancel, IWin32Window topWindow, Action<Node> nodeChanged);

        /// <summary>
        /// Raised when the page asks its host to delete the page's node.
        /// </summary>
        event EventHandler<EventArgs<INode>> DeleteRequested;

        #endregion

        Module GetModuleForModulePort(ModulePort modulePort);
        bool VerifyConnection();
        /// <summary>
        /// QueryCommand tells whether a command is available now; ExecuteCommand carries it out.
        /// </summary>
        void ExecuteCommand(GeneralCommandTypes command);
        bool QueryCommand(GeneralCommandTypes command);
    }
}
