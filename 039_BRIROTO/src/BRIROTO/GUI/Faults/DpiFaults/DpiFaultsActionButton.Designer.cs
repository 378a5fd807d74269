namespace BRIROTO.GUI.Faults.DpiFaults
{
    public class DpiFaultsActionButton : BRIROTO.ActionButton.FaultActionButton, BRIROTO.DataModel.ICatalogObject
    {
        internal const string IDpiFaultsActionButton = "4CE07EDA-F2E5-4583-B8E5-056A7A7A3FE1";
        
        /// <summary>
        /// Sets module port to control
        /// </summary>
        public override BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;//base call
            }
            set
            {
                base.CurrentModulePort = value;
                if (value.Module is BRIROTO.StdDrive.DPI.DpiPort)
                {
                    BRIROTO.StdDrive.DPI.DpiPort dpiPort = value.Module as BRIROTO.StdDrive.DPI.DpiPort;
                    BRIROTO.DataModel.Module module = dpiPort.DefaultModule;
                    if (!ReferenceEquals(module, null)) // this should always be true here
                    {
                        // first: support Dpi Faults and edit the button's appearence
                        // note, the use of IDpiFaults data entry to test support is to promote polymorphism
                        // in the sense that any device that supports faults must have a faults data entry that satisfies at a
                        // minimum the terms of the IDpiFaults interface.  
                        BRIROTO.StdDrive.DPI.Faults.IDpiFaults dpiFault;
                        if (module.Data_TryGetValue(out dpiFault))
                        {
                            if ((module.Node as BRIROTO.BasicObjects.IEventSource).Connection.IsOnline && (module.Node as BRIROTO.BasicObjects.IEventSource).Connection.IsConnected)
                            {
                                this.Supported = true;
                                this.m_typeofUserControl = typeof(DpiFaults);
                                if (dpiPort.Number == 0)  // faults.  This support is based on port number because faults and events are found on every port...faults served and external drive faults on port zero, local drive faults on non-zero port numbers
                                {
                                    // finally, check if there are alarms and act accordingly
                                    BRIROTO.StdDrive.DPI.Alarms.IDpiAlarms dpiAlarms;
                                    if (module.Data_TryGetValue(out dpiAlarms))
                                    {
                                        this.Text = dpiAlarms.IsSupported ? this.faultsAlarmsTitle : this.faultsTitle;
                                        this.ToolTipText = dpiAlarms.IsSupported ? this.faultAlarmsToolTipText : this.faultsToolTipText;
                                    }
                                    else
                                    {
                                        this.Text = this.faultsTitle;
                                        this.ToolTipText = this.faultsToolTipText;
                                    }
                                    this.Image = this.faultImage;
                                }
                                else
                                {
                                    this.Text = this.eventsTitle;
                                    this.ToolTipText = this.eventsToolTipText;
                                    this.Image = this.eventImage;
                                }
                            }
                            else
                            {
                                this.Supported = false;
                            }
                        }
                        else
                        {
                            this.Supported = false;
                        }

                        BRIROTO.StdDrive.DPI.DeviceInfo.IDpiDeviceInfoClass dpiDevInfoClass = module.Data_GetValue<BRIROTO.StdDrive.DPI.DeviceInfo.IDpiDeviceInfoClass>();
                        bool inDownLoad = BRIROTO.StdDrive.DPI.DpiInterpreter.IsInBootMode(dpiDevInfoClass.SupportBits.LastRead.Value_Data);     // inDownload: I want a quick and reliable method of determining if the drive is in either bootStrap or appDownLoad, both of which are modes of Download...this function/method is driven by the Support Bits of the product and should reliably return true in both of these modes, and false in any other
                        if (inDownLoad)
                        {
                            this.Supported = false; // in download
                            return;
                        }
                    }
                    else
                    {
                        this.Supported = false; // no module detected
                    }
                }
                // else we ain't got a dpi port so we are done.
            }
        }

        /// <summary>
        /// Clone this instance without its associated data
        /// </summary>
        /// <returns>A NEW <see cref="BRIROTO.GUI.Faults.DpiFaults.DpiFaultsActionButton"/> object</returns>
        public BRIROTO.DataModel.ICatalogObject CloneWithoutData()
        {
            return new DpiFaultsActionButton();
        }
    }
}
