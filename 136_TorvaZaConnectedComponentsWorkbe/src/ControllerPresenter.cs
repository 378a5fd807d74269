#region using
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
#endregion


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
	/// <summary>
	/// This is the shell presenter for controller, which contains information about Controller device and its Slots.
	/// </summary>
	public sealed class ControllerPresenter : ConfigPresenter
	{
		public delegate void dlgUpdateUserDefinedName();
		public event dlgUpdateUserDefinedName evtdlgUpdateUserDefinedName;

        /// <summary>
        /// Logger 
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                return logger ?? (logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
            }
        }
        private static CCWLogger logger;

        private static ControllerPresenter instance = new ControllerPresenter();
        private object syncLock = new object();
        /// <summary>
        /// Property
        /// </summary>
        public static ControllerPresenter Instance
        {
            get
            {
                return instance;
            }
        }

		#region constants
		/// <summary>
		/// plugin
		/// </summary>
		public const string OverlayCategoryPlugin = "plugin";

		/// <summary>port</summary>
		private const string OverlayCategoryPort = "port";
        /// <summary>serial</summary>
        private const string OverlaySubCatPortSerial = "serial";
        /// <summary>USB</summary>
        private const string OverlaySubCatPortUSB = "USB";
        /// <summary>ethernet</summary>
        private const string OverlaySubCatPortEthernet = "ethernet";

        /// <summary>embeddedIO</summary>
        private const string OverlayCategoryEmbIO = "embeddedIO";
        /// <summary>LCD</summary>
        private const string OverlayCategoryLCD = "LCD";

        /// <summary>LED</summary>
        private const string OverlayCategoryLED = "LED";
        /// <summary>power</summary>
        private const string OverlaySubCatLEDPower = "power";
        /// <summary>run</summary>
        private const string OverlaySubCatLEDRun = "run";
        /// <summary>fault</summary>
        private const string OverlaySubCatLEDFault = "fault";
        /// <summary>force</summary>
        private const string OverlaySubCatLEDForce = "force";
        /// <summary>comm</summary>
        private const string OverlaySubCatLEDComm = "comm";
        /// <summary>expansionIO</summary>
        public const string OverLayCategoryExpIO = "expansionIO";
        /// <summary>expansionIO</summary>
        public const string OverLayCategoryExpIOGap = "expansionIOGap";
        /// <summary>ethernet link state</summary>
        private const string OverlayCategoryEthernetState = "ethernetState";
        /// <summary>USB link state</summary>
        private const string OverlayCategoryUSBState = "usbState";

        /// <summary>
        /// Memory card
        /// </summary>
        private const string OverlayCategoryMemoryCard = "SDCard";

        /// <summary>
        /// CCW help directory
        /// </summary>
        public const string HelpDirectory = "\\Fenlevio\\Help";
        
        /// <summary>default image for disabled ethernet port</summary>
        private const string ethernetDisabledCatalog = "EthernetDisabled";
        /// <summary>default image for ACD</summary>
        private const string acdErrorCatalog = "ACD";
        /// <summary>default image for disabled USB port</summary>
        private const string usbDisabledCatalog = "USBDisabled";
        #endregion

        #region Customized PropDescriptor
        /// <summary>
        /// This property gets the product family name
        /// </summary>
        public PropDescriptor<string> ProductFamilyProp
        {
            get;
            private set;
        }

        /// <summary>
        /// This property show axis monitor button or not 
        /// </summary>
        public PropDescriptor<bool> IsAxisMonitorButtonVisibleProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="PropDescriptor{List{int}}"/>
        /// the slots that support serial port diagnose
        /// </summary>
        public PropDescriptor<List<int>> SlotsSupportDiagnoseProp
        {
            get;
            private set;
        }

        /// <summary>
        /// This property show serial port diagnose is supported or not 
        /// </summary>
        public PropDescriptor<bool> IsCommunicationSupportedProp
        {
            get;
            private set;
        }




        /// <summary>
        /// Gets a <see cref="PropDescriptor{string}"/>
        /// the user friendly name of controller
        /// </summary>

        public PropDescriptor<string> UserDefinedNameProp
        {
            get;
            private set;
        }

        
        /// <summary>
        /// boot firmware version(OR Boot Revision) is indicated using a Version class of major and minor revision number fields in C#
        /// </summary>
        public PropDescriptor<Version> BootRevProp
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets a <see cref="PropDescriptor{string}"/>
        /// the user description of controller
        /// </summary>
        public PropDescriptor<string> UserDescriptionProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="PropDescriptor{string}"/>
        /// the device's user manual path name
        /// </summary>
        public PropDescriptor<string> UserManualPathProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="PropDescriptor{Bitmap}"/>
        /// the image depicting main component of device
        /// </summary>
        public PropDescriptor<Image> ControllerImageProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an <see cref="IndexedPropDescriptor{OverlayRegion}"/>
        /// the i-th <see cref="OverlayRegion"/> of device
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IndexedPropDescriptor<OverlayRegion> OverlayRegionProp
        {
            get
            {
                return overlayRegionProp ?? (overlayRegionProp = new IndexedPropDescriptor<OverlayRegion>(this)
                {
                    IsReadOnly = true,
                    GetMaxIndex = () => (OverlayRegions.Count - 1)
                });
            }
        }
        private IndexedPropDescriptor<OverlayRegion> overlayRegionProp;

        /// <summary>
        /// Gets an <see cref="IndexedPropDescriptor{Image}"/>
        /// the i-th <see cref="OverlayRegion" /> of device LCD
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IndexedPropDescriptor<Image> OverlayImageProp
        {
            get
            {
                return overlayImageProp ?? (overlayImageProp = new IndexedPropDescriptor<Image>(this)
                {
                    IsReadOnly = true,
                    GetMaxIndex = () => (OverlayRegions.Count - 1)
                });
            }
        }
        private IndexedPropDescriptor<Image> overlayImageProp;

        /// <summary>
        /// Gets a <see cref="PropDescriptor{bool}"/>
        /// indicates if device is Micro810 or not
        /// </summary>
        public PropDescriptor<bool> IsMicro810Prop
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="PropDescriptor{bool}"/>
        /// indicates if the device is online or no
        /// </summary>
        public PropDescriptor<bool> IsOnlineProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="ActionDescriptor"/>
        /// the action to launch user manual
        /// </summary>
        public ActionDescriptor ShowUserManualsAction
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="ActionDescriptor"/>
        /// the action to launch help
        /// </summary>
        public ActionDescriptor ShowHelpAction
        {
            get;
            private set;
        }
        #endregion

        #region Configuration Objects
        /// <summary>
        /// The controller image object that contains medatadata about presenting the 
        /// device.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ControllerImage ControllerImage
        {
            get
            {
                // The image is looked up once by catalog ID and cached until ResetConfigObjects
                // runs. Changing the catalog without a reset keeps the old image.
                if (controllerImage == null)
                {
                    string catalogID = GetValue(this.CatalogIDProp, (string)null);
                    controllerImage = ControllerImage.Get(catalogID);
                }

                return controllerImage;
            }
        }
        private ControllerImage controllerImage;

        /// <summary>
        /// The identity object that represents the Project Status File guid
        /// </summary>
        protected override IdentityObject IdentityObject
        {
            get
            {
                if (identityObj == null)
                {
                    //Try and update the identities
                    UpdateIdentityObject(null);
                }

                return identityObj; 
            }
            set
            {
                bool changed = false;
                // A null identity is ignored, so a failed lookup never clears one already cached.
                if (value == null)
                    return;

                lock (syncLock)
                {
                    if (value != identityObj)
                    {
                        identityObj = value;
                        changed = true;
                    }
                }
                // OnDataRefreshed is raised outside the lock, so handlers that read back through
                // this presenter do not run while syncLock is held.
                if (changed)
                {
                    OnDataRefreshed(EventArgs.Empty);
                }
            }
        }
        private IdentityObject identityObj;

        /// <summary>
        /// The SystemStatus object that represents the System Status File guid
        /// </summary>
        private SystemStatus SystemStatus
        {
            get
            {
                if (systemStatus == null)
                {
                    //Try and update the system status
                    UpdateSystemStatus(null);
                }

                return systemStatus;
            }
            set
            {
                bool changed = false;
                lock (syncLock)
                {
                    // A null value clears the cached status and returns early, inside the lock,
                    // without raising a refresh. The next read of SystemStatus then reloads it
                    // through UpdateSystemStatus.
                    if (value == null)
                    {
                        systemStatus = null;
                        return;
                    }

                    if (systemStatus == null)
                    {
                        // The first status ever stored records the current online state as the
                        // baseline. The comparison below depends on that baseline.
                        lastOnlineState = this.IsOnline;
                        systemStatus = value;
                        changed = true;
                    }
                    else if (value != systemStatus)
                    {
                        // A different SystemStatus instance is accepted only if the boot major or
                        // minor version differs, or if the online state has changed since the last
                        // accepted status. Any other replacement is dropped and raises no refresh.
                        if(value.BootMajorVer != systemStatus.BootMajorVer ||
                                 value.BootMinorVer != systemStatus.BootMinorVer ||
                                 lastOnlineState != IsOnline)
                        {
                            systemStatus = value;
                            lastOnlineState = IsOnline;
                            changed = true;
                        }
                    }
                }
                if (changed)
                {
                    OnDataRefreshed(EventArgs.Empty);
                }
            }
        }
        private SystemStatus systemStatus;

        private bool IsOnline
        {
            get { return isOnline; }
        }
        #endregion

        #region local variables
        /// <summary>
        /// is device online at the specific time
        /// </summary>
        private bool isOnline;

        /// <summary>
        /// A field to keep track of connect last Online Change State 
        /// </summary>
        private bool lastOnlineState;

        /// <summary>
        /// Whether this presenter has been disposed
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// A collection of <see cref="OverlayRegion" /> defining the controller's LCD overlay as they
        /// appear on the Micro810 controller image.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<OverlayRegion> OverlayRegions
        {
            get
            {
                // The regions are built once from the controller image metadata and cached.
                // ResetConfigObjects clears the cache so it is rebuilt for the next controller.
                if (overlayRegions == null)
                {
                    overlayRegions = ControllerImage.OverlayRegions;
                    foreach (OverlayRegion region in overlayRegions)
                    {
                        switch (region.Category)
                        {
                            // Plugin and expansion regions are named by their metadata index. For
                            // example, a plugin region with Index 2 becomes "Slot2". Their context
                            // menus are also populated using that same index.
                            case OverlayCategoryPlugin:
                                region.Name = "Slot" + region.Index;
                                region.PopulateContextMenu = (reg, ctxtMenu) =>
                                {
                                    ctxtMenu.PopulateWithUPCategories(reg.Index);
                                };
                                break;
                            case OverlayCategoryPort:
                                {
                                    switch (region.Subcategory)
                                    {
                                        case OverlaySubCatPortSerial:
                                            region.Name = "SerialPort";
                                            break;
                                        case OverlaySubCatPortUSB:
                                            region.Name = "USBPort";
                                            break;
                                        case OverlaySubCatPortEthernet:
                                            region.Name = "Ethernet";
                                            break;
                                    }
                                }
                                break;
                            case OverlayCategoryEmbIO:
                                region.Name = "EmbeddedIO";
                                break;
                            case OverlayCategoryMemoryCard:
                                region.Name = OverlayCategoryMemoryCard;
                                break;
                            case OverlayCategoryLCD:
                                region.Name = "LCDModule";
                                region.PopulateContextMenu = (reg, ctxtMenu) =>
                                    {
                                        ctxtMenu.PopulateWithLCD();
                                    };
                                break;
                            case OverLayCategoryExpIO:
                                region.Name = "ExpansionIO" + region.Index;
                                region.PopulateContextMenu = (reg, ctxtMenu) =>
                                {
                                    ctxtMenu.PopulateWithExpnCategories(reg.Index, true);
                                };
                                break;
                            // Expansion gap and LED regions are left unnamed and get no context
                            // menu.
                            case OverLayCategoryExpIOGap:
                            case OverlayCategoryLED:
                                break;
                        }
                    }
                }

                return overlayRegions;
            }
        }
        private IList<OverlayRegion> overlayRegions;

        /// <summary>
        /// lastState of operating mode changed
        /// </summary>
        private OperatingState lastOperateState;
        #endregion

        #region Constructors
        /// <summary>Initializes a new instance of the <see cref="ControllerPresenter"/> class</summary>
        /// <remarks>Private constructor since this presenter is a singleton</remarks>
        private ControllerPresenter()
        {
            #region Properties
            // Controller Product Family
            ProductFamilyProp = new PropDescriptor<string>(this)
            {
                Text = PresentationAndUIRes.ControllerProductFamilyCaption,
                // Since read-only properties are never supposed to change, specify IsReadOnly
                // so that the view does not register for changes to this property.
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(ProductFamilyProp);


            // The user defined property for controller
            UserDefinedNameProp = new PropDescriptor<string>(this)
            {
                Text = PresentationAndUIRes.ControllerUserDefinedNameCaption,
                IsReadOnly = false,
            };
            this.SupportedProperties.Add(UserDefinedNameProp);


            // The user description property for controller
            UserDescriptionProp = new PropDescriptor<string>(this)
            {
                Text = PresentationAndUIRes.PresentationAndUIDescriptionCaption,
                IsReadOnly = false,
            };
            this.SupportedProperties.Add(UserDescriptionProp);

            // The user manual path property for controller
            UserManualPathProp = new PropDescriptor<string>(this)
            {
                Text = PresentationAndUIRes.ControllerUserManualPathCaption,
            };
            this.SupportedProperties.Add(UserManualPathProp);

            // The device's total image that is without any overlay
            ControllerImageProp = new PropDescriptor<Image>(this)
            {
                Text = PresentationAndUIRes.ControllerImageCaption,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(ControllerImageProp);

            // Indexed property denoting the presence of a controller slot.
            this.SupportedProperties.Add(OverlayRegionProp);

            // this indicates if the image corresponding to this presenter is micro810 or not.
            IsMicro810Prop = new PropDescriptor<bool>(this)
            {
                Text = PresentationAndUIRes.ControllerIsMicro810Caption,
                IsReadOnly = true,
            };
            this.SupportedProperties.Add(IsMicro810Prop);


            // boot firmware version(OR Boot Revision) is indicated using a Version class of major and minor revision number fields in C#
            // I choose to present boot revison information as Version on UI and convert from or to other data type when transferring data
            BootRevProp = new PropDescriptor<Version>(this)
            {
                Text = PresentationAndUIRes.ControllerBootRevisionCaption,
                IsReadOnly = true,
                Format = CCWVersionFormat,
            };
            this.SupportedProperties.Add(BootRevProp);


            // The online property tells if we are online with a device.
            IsOnlineProp = new PropDescriptor<bool>(this)
            {
                Text = PresentationAndUIRes.PresentationAndUIIsOnlineCaption,
            };

            //New axis monitor
            IsAxisMonitorButtonVisibleProp = new PropDescriptor<bool>(this);

            //New diagnose function
            SlotsSupportDiagnoseProp = new PropDescriptor<List<int>>(this);
            IsCommunicationSupportedProp = new PropDescriptor<bool>(this);

            this.SupportedProperties.Add(IsOnlineProp);

            #endregion

            #region Subscribe the Evts
            ConnectedController.Instance.IsOnlineChanged += this.Controller_IsOnlineChanged;
            ConnectedController.Instance.SystemStatusChanged += Controller_SystemStateChanged;
            ConnectedController.Instance.ControllerStateChanged += Controller_ControllerStateChanged;
            ConnectedController.Instance.IsDownloadingModeChanged += Controller_ControllerDownloadModeChanged;

            //Set Up the Connect to Online State
            Controller_IsOnlineChanged(this, EventArgs.Empty);

            // Hook to the property changed events of the other presenters
            UPConfigPresenter.Instance.ValueChanged += externalPresenter_ValueChanged;
            LCDPresenter.Instance.ValueChanged += externalPresenter_ValueChanged;
            ExpansionIOPresenter.Instance.ValueChanged += externalPresenter_ValueChanged;



            #endregion

            #region Create Actions
             // Create properties to support the quick filter capability provided by the property grid.
            // Since the Controller Presenter is a singleton, the collection of action descriptors is created here rather than as a PropertyGrid ... line of code above.
            this.ShowUserManualsAction = new ActionDescriptor(this, PresentationAndUIRes.ControllerUserManualsCaption);
            this.ShowHelpAction = new ActionDescriptor(this, PresentationAndUIRes.PresentationAndUIHelpCaption);
            #endregion

            //Update the system status
            UpdateSystemStatus(null);
            UpdateIdentityObject(null);
        }
        #endregion

        private void UpdateIdentityObject(object state)
        {
            IdentityObject ident = null;
            
                if (ident == null)
                {
                    ident = DeviceInfo.Instance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
                }
            
            IdentityObject = ident;
        }
        private bool IsAxisMonitorButtonVisible()
        {
            return SuperTDB.Instance.IsAxisMonitorSupported;
        }
        private void UpdateSystemStatus(object state)
        {
            SystemStatus status = null;
            // When online, the status comes from the change event if one is passed in, otherwise
            // from an ad hoc upload. If both give nothing, or when offline, the project's
            // downloaded status file is used. The result can still be null if the project has
            // none.
            if (IsOnline)
            {
                if (state != null)
                {
                    // System status was passed in with state
                    // Converted from fault object

                    SystemStatusChange change = state as SystemStatusChange;

                    if (change != null)
                    {
                        status = change.GetCopyOfCurrStatus();
                    }
                }
                // No fault object passed in, try uploading 
                else if (!DeviceInfo.AdHocUploadSystemStatus(out status))
                {
                    status = null;
                }
            }

            if (status == null)
            {
                // Use the downloaded system status
                status = DeviceInfo.Instance.FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile);
            }
            
            SystemStatus = status;
        }

        #region Embedded I/O

        #region methods to obtain overlay region images
        private EthernetLinkObject GetEthernetLinkObject()
        {
            var ethernetLink = new EthernetLinkObject();
            if (IsOnline)
            {
                if (!DeviceInfo.AdHocUploadCIPObject(ethernetLink))
                {
                    ethernetLink = null;
                }
            }
            else
            {
                ethernetLink = null;
            }
            return ethernetLink;
        }

        private TCPIPObject GetTCPIPObject()
        {
            var TCPIP = new TCPIPObject();
            if (IsOnline)
            {
                if (!DeviceInfo.AdHocUploadCIPObject(TCPIP))
                {
                    TCPIP = null;
                }
            }
            else
            {
                TCPIP = null;
            }
            return TCPIP;
        }

        private USBComDriverObject GetUSBComObject()
        {
            var usbCom = new USBComDriverObject();
            if (IsOnline)
            {
                if (!DeviceInfo.AdHocUploadCIPObject(usbCom))
                {
                    usbCom = null;
                }
            }
            else
            {
                usbCom = null;
            }
            return usbCom;
        }

        private bool IsEthernetPortDisabled()
        {
            EthernetLinkObject ethernet = GetEthernetLinkObject();
            // If no link object could be uploaded, or the device is offline, the port is treated
            // as enabled.
            if (ethernet == null)
            {
                return false;
            }
            else
            {
                return (ethernet.AdminState == EthernetLinkObject.eAdminState.Off);
            }
        }

        public bool IsUsbPortDisabled()
        {
            USBComDriverObject USB = GetUSBComObject();
            if (USB == null)
            {
                return true;
            }
            else
            {
                return (USB.Status == USBComDriverObject.eStatus.UserDisabled);
            }
        }

        public bool AreAllSerialPortsDisabled()
        {
            List<ICIPConfigObject> serialPorts = DeviceInfo.Instance.FindObjects(SuperTDBConstants.GUID_SerialPort);
            // An empty list counts as all ports disabled. Only a BHC-driver port with instance 2
            // counts as enabled.
            if (serialPorts.Count == 0) //no serial ports
            {
                return true;
            }
            foreach (ICIPConfigObject so in serialPorts)
            {
                SerialPortObject sp = so as SerialPortObject; 
                // check the serial port driver, only have BHC onboard serial port;
                if (sp != null && sp.ComDriver == SerialPortObject.id.BHC && sp.Instance == 2)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsACDImageShown()
        {
            var tcp = GetTCPIPObject();
            if (tcp == null)
            {
                return false;
            }
            else
            {
                return tcp.Status.AcdFault && tcp.SelectACD;
            }
        }

        private Image GetEthernetPortDisabledImage()
        {
            var img = NonTDBDeviceImage.Get(ethernetDisabledCatalog);
            if (img != null)
            {
                if (img.Image != null)
                {
                    return img.Image;
                }
            }
            return null;
        }

        private Image GetUSBPortDisabledImage()
        {
            var img = NonTDBDeviceImage.Get(usbDisabledCatalog);
            if (img != null)
            {
                if (img.Image != null)
                {
                    return img.Image;
                }
            }
            return null;
        }

        private Image GetACDImage()
        {
            var img = NonTDBDeviceImage.Get(acdErrorCatalog);
            if (img != null)
            {
                if (img.Image != null)
                {
                    return img.Image;
                }
            }
            return null;
        }

        private Image GetEthernetOverlayRegionImage(object sender)
        {
            if (sender == null)
            {
                return null;
            }
            var ethernetVm = sender as EthernetControlViewModel;
            if (ethernetVm == null)
            {
                return null;
            }
            else
            {
                if (ethernetVm.ShowPortDisabledImage)
                {
                    return GetEthernetPortDisabledImage();
                }
                else if (ethernetVm.ShowACDErrorIcon)
                {
                    return GetACDImage();
                }
                else
                {
                    return null;
                }
            }
        }

        private Image GetUSBOverlayRegionImage(object sender)
        {
            if (sender == null)
            {
                return null;
            }
            var usbPortVm = sender as DeviceConfigurationPresenterInterface.USBPort.USBPortViewModel;
            if (usbPortVm == null)
            {
                return null;
            }
            else
            {
                // The USB disabled image is shown only after the communications configuration has
                // been downloaded successfully.
                if (usbPortVm.ShowPortDisabledImage && ConnectedController.Instance.DownloadCommsConfigurationSuccess)
                {
                    return GetUSBPortDisabledImage();
                }
                else
                {
                    return null;
                }
            }
        }

        private Image GetOverlayRegionImage(int index)
        {
            Image img = null;
            // The index refers to a position in OverlayRegions, not to region.Index. It must lie
            // between 0 and Count - 1, as GetMaxIndex reports.
            OverlayRegion region = OverlayRegions[index];
            switch (region.Category)
            {
                case OverlayCategoryPlugin:
                    img = UPConfigPresenter.Instance.PluginImageProp.GetCurrValue(region.Index);
                    break;
                case OverlayCategoryLCD:
                    img = LCDPresenter.Instance.IsLCDPresentProp.GetCurrValue() ? LCDPresenter.Instance.LCDImageProp.GetCurrValue() : null;
                    break;
                case OverlayCategoryEthernetState:
                    {
                        if (IsEthernetPortDisabled())
                        {
                            img = GetEthernetPortDisabledImage();
                            break;
                        }
                        if (IsACDImageShown())
                        {
                            img = GetACDImage();
                            break;
                        }
                    }
                    break;
                case OverlayCategoryUSBState:
                    {
                        // A USB disabled image is shown only on USB-capable controllers while
                        // online. Offline, IsUsbPortDisabled would return true because there is no
                        // uploaded object, so this online check keeps the overlay off when
                        // offline.
                        if (SuperTDB.Instance.IsUSBSupported)
                        {
                            if (IsOnline)
                            {
                                if (IsUsbPortDisabled())
                                {
                                    img = GetUSBPortDisabledImage();
                                }
                            }
                        }
                    }
                    break;
                case OverLayCategoryExpIO:
                    img = ExpansionIOPresenter.Instance.ExpansionIOImageProp.GetCurrValue(region.Index);
                    break;
                case OverlayCategoryLED:
                    switch(region.Subcategory)
                    {
                        case OverlaySubCatLEDPower:
                            break;
                        case OverlaySubCatLEDRun:
                            break;
                        case OverlaySubCatLEDFault:
                            break;
                        case OverlaySubCatLEDForce:
                            break;
                        case OverlaySubCatLEDComm:
                            break;
                    }
                    break;
            }
            return img;
        }

        /// <summary>
        /// Update a overlay region image at specified index
        /// </summary>
        /// <param name="index">Overlay region index</param>
        /// <param name="initiator">initiator</param>
        private void ChangeImage(int index, object initiator)
        {
            IdentifiedValue identValue = new IdentifiedValue(OverlayImageProp, index, GetOverlayRegionImage(index));
            ChangeValue(identValue, initiator);
        }
        #endregion
        #endregion

        #region private methods

        /// <summary>
        /// Construct the user manual full path name
        /// </summary>
        /// <param name="defaultPath">specifiy user manual default path</param>
        /// <param name="manualFileName">user manual file name</param>
        /// <param name="defaultName">user manual default name</param>
        /// <returns>full user manual file path name</returns>
        private string GetUserManualFileFullName(string defaultPath, string manualFileName, string defaultName)
        {
            // The resource file name is a format string filled with the upper-case two-letter UI
            // language. For example, "ES" under a Spanish UI. If that localized file does not
            // exist, the default name is used.
            string lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant();
            string path = defaultPath + string.Format(manualFileName, lang);
            //If file not exist, go back to default
            if (!File.Exists(path.ToString()))
            {
                path = defaultPath + defaultName;
            }
            return path;
        }

        /// <summary>
        /// Get slots that support diagnose
        /// </summary>
        /// <returns>slots</returns>
        private List<int> GetSlotsSupportDiagnoseList()
        {
            List<int> list = new List<int>();
            // Slots are numbered from 0 to NumUPM - 1, and only those that report serial diagnose
            // support are kept.
            for (int i = 0; i < SuperTDB.Instance.NumUPM; i++)
            {
                bool isSupported = CommonDiagnoseFunction.IsPluginSerialDiagnoseSupported(i);
                if (isSupported)
                {
                    list.Add(i);
                }
            }
            return list;
        }

        #endregion

        #region override methods

        protected override void ResetConfigObjects()
        {
            Logger.Debug("Setting Config Objects to null");
            overlayRegions = null;
            controllerImage = null;
            systemStatus = null;
            identityObj = null;

            base.ResetConfigObjects();
        }

        protected override void GetConfigObjects()
        {
            Logger.Debug("Getting Config Objects");
            // The base objects are fetched first. The status and identity are then read directly
            // from the project, bypassing the setters, so no refresh event is raised here.
            base.GetConfigObjects();
            systemStatus = DeviceInfo.Instance.FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile);
            identityObj = DeviceInfo.Instance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
        }

        /// <summary>Gets the raw value of the specified property</summary>
        /// <param name="propDesc">The <see cref="PropDescriptor"/> identifying the property whose value</param>
        /// is being retrieved.
        /// <returns>the value associated with a specified property, or <value>null</value> if the property is not found</returns>
        /// Value should be null iff the device does not define the component, i.e., index out of range.
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object val = null;
            bool handled = false;

            if (propDesc == ProductFamilyProp)
            {
                val = DeviceInfo.Instance.Controller.ProductFamilyName;
                handled = true;
            }
            else if (propDesc == IsAxisMonitorButtonVisibleProp)
            {
                val = IsAxisMonitorButtonVisible();
                handled = true;
            }
            else if (propDesc == SlotsSupportDiagnoseProp)
            {
                val = GetSlotsSupportDiagnoseList();
                handled = true;
            }
            else if (propDesc == IsCommunicationSupportedProp)
            {
                //Right view section depends on this value heavily, be careful
                val = CommonDiagnoseFunction.IsCommunicationDiagnoseAvailable();
                handled = true;
            }
            else if (propDesc == UserDefinedNameProp)
            {
                val = (this.IdentityObject != null) ? this.IdentityObject.Assigned_Name : string.Empty;
                handled = true;
            }
            else if (propDesc == UserDescriptionProp)
            {
                val = (this.IdentityObject != null) ? this.IdentityObject.Assigned_Description : string.Empty;
                handled = true;
            }
            else if (propDesc == UserManualPathProp)
            {
                RegistryKey hklm;
                // The help root comes from the registry value CCWINSTALLDIR. If the key or the
                // value is missing, it falls back to Common Program Files plus HelpDirectory.
                string hklmPath = @"SOFTWARE\" + @"TorvaZa\" + @"Common\" + @"Help";
                hklm = Registry.LocalMachine.OpenSubKey(hklmPath, false);
                if (hklm != null)
                {
                    val = hklm.GetValue("CCWINSTALLDIR", null);
                }

                if (val == null)
                {
                    val = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + HelpDirectory;
                }
                
                if (DeviceInfo.Instance.Controller.IsMicro810())
                {
                    val = GetUserManualFileFullName(val.ToString(), PresentationAndUIRes.Controller810UserManualName, PresentationAndUIRes.Controller810DefaultUserManualName);
                    handled = true;
                }
                else if (DeviceInfo.Instance.Controller.IsMicro820())
                {
                    val = GetUserManualFileFullName(val.ToString(), PresentationAndUIRes.Controller820UserManualName, PresentationAndUIRes.Controller820DefaultUserManualName);
                    handled = true;
                }
                else if (DeviceInfo.Instance.Controller.IsMicro830())
                {
                    val = GetUserManualFileFullName(val.ToString(), PresentationAndUIRes.Controller830UserManualName, PresentationAndUIRes.Controller830DefaultUserManualName);
                    handled = true;
                }
                else if (DeviceInfo.Instance.Controller.IsMicro850() || DeviceInfo.Instance.Controller.IsMicro870())
                {
                    val = GetUserManualFileFullName(val.ToString(), PresentationAndUIRes.Controller850UserManualName, PresentationAndUIRes.Controller850DefaultUserManualName);
                    handled = true;
                }  
                else
                {
                    val = null;
                }
            }
            else if (propDesc == ControllerImageProp)
            {
                val = (this.ControllerImage != null) ? this.ControllerImage.Image : null;
                handled = true;
            }
            else if (propDesc == IsMicro810Prop)
            {
                val = DeviceInfo.Instance.Controller.IsMicro810();
                handled = true;
            }
            else if (propDesc == BootRevProp)
            {
                // The boot revision is built from the status file's major and minor fields. For
                // example, major 2 and minor 7 gives Version 2.7. It is null when there is no
                // status.
                val = (this.SystemStatus != null) ? new Version(this.SystemStatus.BootMajorVer, this.SystemStatus.BootMinorVer) : null;
                handled = true;
            }
            else if (propDesc == IsOnlineProp)
            {
                val = this.IsOnline;
                handled = true;
            }

            if (!handled)
            {
                val = base.GetRawValue(propDesc);
            }

            return val;
        }

        /// <summary>Gets the raw value of the specified indexed property</summary>
        /// <param name="propDesc">The indexed <see cref="PropDescriptor"/> identifying the property whose value</param>
        /// <param name="index">The index at which the corresponding value is desired</param>
        /// is being retrieved.
        /// <returns>the value associated with a specified indexed property, or <value>null</value> if the indexed property is not found</returns>
       /// Value should be null iff the device does not define the component, i.e., index out of range.
        protected override object GetRawValue(IndexedPropDescriptor propDesc, int index)
        {
            object val = null;
            bool handled = false;

            if (propDesc == this.OverlayRegionProp)
            {
                val = OverlayRegions[index];
                handled = true;
            }
            else if (propDesc == this.OverlayImageProp)
            {
                val = GetOverlayRegionImage(index);
                handled = true;
            }
            
            if (!handled)
            {
                val = base.GetRawValue(propDesc, index);
            }

            return val;
        }

        /// <summary>Handles the specified value change</summary>
        /// <param name="value">The <see cref="IdentifiedValue"/> to be handled.</param>
        /// <param name="initiator">The source of the change.</param>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            Utility.VerifyParamNotNull(value, "value");

            if (value.PropDesc == UserDefinedNameProp)
            {
                var newIdenName = value.Value as string;
                // An ordinal comparison means a name that differs only in case counts as a change.
                // An unchanged name clears ChangedCIPObject, so nothing is marked to be written.
                // The subscriber event is raised either way.
                if (string.Compare(this.IdentityObject.Assigned_Name, newIdenName, StringComparison.Ordinal) == 0)
                {
                    this.ChangedCIPObject = null;
                }
                else
                {
                    this.IdentityObject.Assigned_Name = (string)value.Value;
                    this.ChangedCIPObject = this.IdentityObject;
                }

                if (this.evtdlgUpdateUserDefinedName != null)
                {
                    this.evtdlgUpdateUserDefinedName();
                }
                
            }
            else if (value.PropDesc == UserDescriptionProp)
            {
                // The description is always marked as changed, with no equality check. Like the
                // name branch, this needs a non-null IdentityObject.
                this.IdentityObject.Assigned_Description = (string)value.Value;
                this.ChangedCIPObject = this.IdentityObject;
            }

            base.ChangeValue(value, initiator);
        }

        public void ChangeEthernetImage(object sender)
        {
            int index = -1;
            // Only these controller families get the Ethernet state overlay looked up. For any
            // other family, or when no matching region exists, the index stays -1 and the call
            // does nothing.
            if (DeviceInfo.Instance.Controller.IsMicro850() || DeviceInfo.Instance.Controller.IsMicro870() || DeviceInfo.Instance.Controller.IsMicro820())
            {
                index = OverlayRegions.IndexOfFirst(region => region.Category == OverlayCategoryEthernetState);
            }
            if (index < 0)
            {
                return;
            }
            IdentifiedValue identValue = new IdentifiedValue(OverlayImageProp, index, GetEthernetOverlayRegionImage(sender));
            ChangeValue(identValue, sender); 
        }

        public void ChangeUSBStatusImage(object sender)
        {
            int index = -1;
            // The USB overlay is limited to these families. The return below also skips the update
            // when the image metadata has no usbState region.
            if (DeviceInfo.Instance.Controller.IsMicro850() || DeviceInfo.Instance.Controller.IsMicro870() || DeviceInfo.Instance.Controller.IsMicro830())
            {
                index = OverlayRegions.IndexOfFirst(region => region.Category == OverlayCategoryUSBState);
            }
            if (index < 0)
            {
                return;
            }
            IdentifiedValue identValue = new IdentifiedValue(OverlayImageProp, index, GetUSBOverlayRegionImage(sender));
            ChangeValue(identValue, sender); 
        }

        /// <summary>Performs the specified action</summary>
        /// <param name="action">The <see cref="ActionDescriptor"/> identifying the action to be performed.</param>
        /// <returns>the result of the specified <param name="action"/></returns>
        protected override IdentifiedValue ExecuteAction(ActionDescriptor action)
        {
            IdentifiedValue result = null;

            if (action == ShowUserManualsAction)
            {
                Logger.DebugFormat("Executing ShowUserManualsAction.");

                // ASsume that this action is to display user manual.
                // 1. Read the path from the device info object.
                // 2. Show the document.

                string userManualPath = this.GetValue(UserManualPathProp, String.Empty);
                DeviceInfo.Instance.OpenManualFile(userManualPath);
            }
            else if (action == ShowHelpAction)
            {
                Logger.DebugFormat("Executing ShowHelpAction.");

                string helpContentMappingId = "Micro800DeviceDetails";
                CCWHelpContextProvider.Instance.DisplayHelp(helpContentMappingId);
            }
            else
            {
                result = base.ExecuteAction(action);
            }

            return result;
        }
        #endregion


        #region Evt Handlers
        /// <summary>
        /// Raised when the interrupt state changes
        /// </summary>
        public event EventHandler<EventArgs> InterrputChanged;

        /// <summary>
        /// Controller_IsOnlineChanged - respond to event handler indicating the
        /// controller online state has changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void Controller_IsOnlineChanged(object sender, EventArgs e)
        { 
            // The identity and status updates run inside this lock. Both setters lock syncLock
            // again, which works because Monitor locks are re-entrant on the same thread.
            lock (syncLock)
            {
                // lastOnlineState is set to the old value before isOnline changes. The
                // SystemStatus setter then sees a difference and accepts the newly loaded status,
                // even when the boot version is the same.
                lastOnlineState = isOnline;
                isOnline = ConnectedController.Instance.IsOnline;

                // Indicate to listening views that the IsOnlineStatus of the controller
                // has changed.
                this.ChangeValue(this.IsOnlineProp, isOnline, this);

                //Update Identity Object
                this.UpdateIdentityObject(null);

                //Update System Status
                this.UpdateSystemStatus(null);
            }

        }

        /// <summary>
        /// Controller_SystemStateChanged - respond to event indicating the controller system
        /// status has changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argruments</param>
        private void Controller_SystemStateChanged(object sender, EventArgs e)
        {
            SystemStatusChange change = e as SystemStatusChange;
            
            this.UpdateSystemStatus(change);
        }

        /// <summary>
        /// Controller state operating mode changed
        /// </summary>
        private void Controller_ControllerStateChanged(object sender, EventArgs e)
        {
            // The cast assumes the event always carries a ControllerStateChange. A different
            // EventArgs type would throw a NullReferenceException at the next line.
            ControllerStateChange change = e as ControllerStateChange;
            // The identity is reloaded only when the controller leaves Program mode. In that case
            // lastOperateState is deliberately left as Program, so each later change away from
            // Program reloads it again until a change arrives whose state is Program.
            if (lastOperateState == OperatingState.Program)
            {
                if (change.CurrentOperatingState != OperatingState.Program)
                {
                    UpdateIdentityObject(null);
                    return;
                }
            }
            lastOperateState = change.CurrentOperatingState;
        }

        /// <summary>
        /// Handle sub presenter's value change event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void externalPresenter_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            int index = -1;
            // A change to a plugin catalog, LCD presence or expansion catalog redraws the matching
            // overlay image. Other property changes are ignored.
            if (e.NewValue.PropDesc == UPConfigPresenter.Instance.PluginCatalogIDProp)
            {
                index = OverlayRegions.IndexOfFirst(region => (region.Category == ControllerPresenter.OverlayCategoryPlugin) && (region.Index == e.NewValue.Index));
            }
            else if (e.NewValue.PropDesc == LCDPresenter.Instance.IsLCDPresentProp)
            {
                index = OverlayRegions.IndexOfFirst(region => region.Category == ControllerPresenter.OverlayCategoryLCD);
            }
            else if (e.NewValue.PropDesc == ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp)
            {
                index = OverlayRegions.IndexOfFirst(region => (region.Category == ControllerPresenter.OverLayCategoryExpIO) && (region.Index == e.NewValue.Index));
            }
            if (index >= 0)
            {
                ChangeImage(index, sender);
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// OnInterruptChanged
        /// </summary>
        public void OnInterruptChanged()
        {
            // CompareExchange with null for both values only reads the delegate field atomically.
            // The handler then stays the same local copy even if a subscriber detaches between the
            // null check and the call.
            EventHandler<EventArgs> handler = Interlocked.CompareExchange(ref InterrputChanged, null, null);
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion

        private void Controller_ControllerDownloadModeChanged(object sender, EventArgs e)
        {
            DownloadUploadChangeArgs args = e as DownloadUploadChangeArgs;
            if (args == null)
                return;
           
            // The data is refreshed only when a download or upload finishes, not when one starts.
            if (!args.IsInProcess)
            {
                OnDataRefreshed(EventArgs.Empty);
            }            
        }

        protected override void Dispose(bool isDisposing)
        {
            // The base call receives the isDisposing argument. The unsubscribe block
            // below still runs only once, guarded by isDisposed.
            base.Dispose(isDisposing);

            if (!isDisposed)
            {
                if (isDisposing)
                {
                    ConnectedController.Instance.IsOnlineChanged -= this.Controller_IsOnlineChanged;
                    ConnectedController.Instance.SystemStatusChanged -= Controller_SystemStateChanged;
                    ConnectedController.Instance.ControllerStateChanged -= Controller_ControllerStateChanged;
                    ConnectedController.Instance.IsDownloadingModeChanged -= Controller_ControllerDownloadModeChanged;

                   // plugin change, lcd change, expansion io change
                    UPConfigPresenter.Instance.ValueChanged -= externalPresenter_ValueChanged;
                    LCDPresenter.Instance.ValueChanged -= externalPresenter_ValueChanged;
                    ExpansionIOPresenter.Instance.ValueChanged -= externalPresenter_ValueChanged;
                }

                isDisposed = true;
            }
        }

    }
}
