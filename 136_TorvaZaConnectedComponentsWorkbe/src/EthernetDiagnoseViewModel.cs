/*
 * Uploads the controller's Ethernet link CIP object on each poll and exposes its port state, MAC
 * address, speed, duplex, and interface and media counters as bindable values. UpdateCommObject
 * fills a new EthernetLinkObject through AdHocUploadCIPObject. Only on success does it replace the
 * stored object and raise notifications for every display property through Refresh. The getters
 * return an empty string or 0 while offline or before the first successful upload. ResetCounters
 * reads and clears the device counters through the stored object, and polling is driven by the
 * base class from online state and view visibility.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using SELDALOR.Micro800.Globalization;
    using System.Text;
    using SELDALOR.Micro800Controller;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using System;

    /// <summary>
    /// Displays Ethernet link diagnostic data uploaded from the device.
    /// </summary>
    public class EthernetDiagnoseViewModel : NetworkDiagnosePortViewModelBase
    {
        /// <summary>
        /// Value that every counter getter returns while offline or before any upload.
        /// </summary>
        private const uint diagnosticOfflineValue = 00;

        /// <summary>
        /// UpdateCommObject writes this field directly, bypassing the setter, so no notification is
        /// raised for EthernetLinkOnlineObject itself; Refresh notifies the derived properties
        /// instead.
        /// </summary>
        private EthernetLinkObject ethernetLinkOnlineObject;

        public EthernetLinkObject EthernetLinkOnlineObject
        {
            get
            {
                return this.ethernetLinkOnlineObject;
            }

            set
            {
                // Notifies only when the reference differs, so assigning the same object raises
                // nothing.
                if (value != this.ethernetLinkOnlineObject)
                {
                    this.ethernetLinkOnlineObject = value;
                    this.NotifyPropertyChanged("EthernetLinkOnlineObject");
                }
            }
        }

        public string PortStateValue
        {
            get
            {
                // Unlike the other display values, this one depends only on whether an object was
                // uploaded and does not check IsOnline.
                if (EthernetLinkOnlineObject == null)
                {
                    return string.Empty;
                }

                // Admin states other than Enable and Disable show as an empty string.
                switch (EthernetLinkOnlineObject.AdminState)
                {
                    case EthernetLinkObject.eAdminState.Enable:
                        return PresentationAndUIRes.EthernetLinkStateEnableRangeValue;
                    case EthernetLinkObject.eAdminState.Disable:
                        return PresentationAndUIRes.EthernetLinkStateDisableRangeValue;
                    default:
                        return string.Empty;
                }
            }
        }

        public string MACAddressValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return string.Empty;
                }

                // Each byte becomes two uppercase hex digits. All bytes but the last are followed
                // by a hyphen, and the last is appended alone; for example, bytes 0x0A and 0xFF
                // give "0A-FF".
                var address = this.EthernetLinkOnlineObject.PhysicalAddress;
                StringBuilder bld = new StringBuilder();
                for (int i = 0; i < address.Length - 1; i++)
                {
                    string aByte = string.Format("{0:X2}", address[i]);
                    bld.Append(aByte);
                    bld.Append("-");
                }

                {
                    string aByte = string.Format("{0:X2}", address[address.Length - 1]);
                    bld.Append(aByte);
                }

                return bld.ToString();
            }
        }

        public string ConnectionSpeedValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return string.Empty;
                }

                // Speed is shown only for an enabled port. Any other admin state shows the
                // localized unknown text.
                if (EthernetLinkOnlineObject.AdminState != EthernetLinkObject.eAdminState.Enable)
                {
                    return PresentationAndUIRes.EthernetOnlineUnknownValue;
                }

                // Speed_None shows "0", and Speed_10M and Speed_100M show "10" and "100". Any
                // other value shows the unknown text.
                switch (EthernetLinkOnlineObject.InterfaceSpeed)
                {
                    case EthernetLinkObject.eInfSpeed.Speed_None:
                        return "0";
                    case EthernetLinkObject.eInfSpeed.Speed_10M:
                        return "10";
                    case EthernetLinkObject.eInfSpeed.Speed_100M:
                        return "100";
                    default:
                        return PresentationAndUIRes.EthernetOnlineUnknownValue;
                }
            }
        }

        public string ConnectionDuplexValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return string.Empty;
                }

                // Duplex, like speed, is shown only for an enabled port.
                if (EthernetLinkOnlineObject.AdminState != EthernetLinkObject.eAdminState.Enable)
                {
                    return PresentationAndUIRes.EthernetOnlineUnknownValue;
                }

                // Half and Full map to localized captions; anything else shows the unknown text.
                switch (EthernetLinkOnlineObject.InterfaceFlags.DuplexMode)
                {
                    case EthernetLinkObject.eDuplexMode.Half:
                        return PresentationAndUIRes.EthernetLinkDupHalfRangeValue;
                    case EthernetLinkObject.eDuplexMode.Full:
                        return PresentationAndUIRes.EthernetLinkDupFullRangeValue;
                    default:
                        return PresentationAndUIRes.EthernetOnlineUnknownValue;
                }
            }
        }

        public uint InOctetsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                // Interface counters are passed through as the unsigned 32-bit values from the
                // last successful upload.
                return this.EthernetLinkOnlineObject.InterfaceCounters.InOctets;
            }
        }

        public uint OutOctetsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.OutOctets;
            }
        }

        public uint InUcastPacketsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.InUcastPackets;
            }
        }

        public uint OutUcastPacketsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.OutUcastPackets;
            }
        }

        public uint InNUcastPacketsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.InNUcastPackets;
            }
        }

        public uint OutNUcastPacketsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.OutNUcastPackets;
            }
        }

        public uint InDiscardsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.InDiscards;
            }
        }

        public uint OutDiscardsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.OutDiscards;
            }
        }

        public uint InErrorsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.InErrors;
            }
        }

        public uint OutErrorsValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.OutErrors;
            }
        }

        public uint InUnknownProtosValue
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.InterfaceCounters.InUnknownProtos;
            }
        }

        public uint AlignmentErrors
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                // Media counters follow the same pattern: 0 while offline or before the first
                // upload, and otherwise the value from the last upload.
                return this.EthernetLinkOnlineObject.MediaCounters.AlignmentErrors;
            }
        }

        public uint LateCollisions
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.LateCollisions;
            }
        }

        public uint FCSErrors
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.FCSErrors;
            }
        }

        public uint ExcessiveCollisions
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.ExcessiveCollisions;
            }
        }

        public uint SingleCollisions
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.SingleCollisions;
            }
        }

        public uint MACTransmitErrors
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.MACTransmitErrors;
            }
        }

        public uint MultipleCollisions
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.MultipleCollisions;
            }
        }

        public uint MACReceiveErrors
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.MACReceiveErrors;
            }
        }

        public uint SQETestErrors
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.SQETestErrors;
            }
        }

        public uint CarrierSenseErrors
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.CarrierSenseErrors;
            }
        }

        public uint DeferredTransmissions
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.DeferredTransmissions;
            }
        }

        public uint FrameTooLong
        {
            get
            {
                if (!this.IsOnline || EthernetLinkOnlineObject == null)
                {
                    return diagnosticOfflineValue;
                }
                return this.EthernetLinkOnlineObject.MediaCounters.FrameTooLong;
            }
        }

        public override bool SupportResetCounters
        {
            get
            {
                // Overrides the base default of false. ResetCounters below is the matching
                // implementation.
                return true;
            }
        }

        public override void UpdateCommObject()
        {
            // A new object is filled on every poll, so a failed upload is discarded and never
            // replaces the stored object.
            EthernetLinkObject tmpEthernetLinkOnlineObject = new EthernetLinkObject();

            // When offline or after a failed upload, the method returns without Refresh, leaving
            // the previous object and the displayed values unchanged.
            if (!this.IsOnline || !Micro800DeviceDetailsDataModel.DeviceInfo.AdHocUploadCIPObject(tmpEthernetLinkOnlineObject))
            {
                return;
            }

            this.ethernetLinkOnlineObject = tmpEthernetLinkOnlineObject;
            this.Refresh();
        }

        public override void ResetCounters()
        {
            // Nothing is cleared before the first successful upload.
            if (this.EthernetLinkOnlineObject == null)
            {
                return;
            }

            // The stored object is not re-read here. The displayed counters change on the next
            // poll's Refresh.
            Micro800DeviceDetailsDataModel.DeviceInfo.AdHocGetandClearCIPObject(this.EthernetLinkOnlineObject);
        }

        #region Override
        public override void Refresh()
        {
            // Each name must match a property exactly. EthernetLinkOnlineObject itself is not in
            // the list.
            this.NotifyPropertyChanged("PortStateValue");
            this.NotifyPropertyChanged("MACAddressValue");
            this.NotifyPropertyChanged("ConnectionSpeedValue");
            this.NotifyPropertyChanged("ConnectionDuplexValue");
            this.NotifyPropertyChanged("InOctetsValue");
            this.NotifyPropertyChanged("OutOctetsValue");
            this.NotifyPropertyChanged("InUcastPacketsValue");
            this.NotifyPropertyChanged("OutUcastPacketsValue");
            this.NotifyPropertyChanged("InNUcastPacketsValue");
            this.NotifyPropertyChanged("OutNUcastPacketsValue");
            this.NotifyPropertyChanged("InDiscardsValue");
            this.NotifyPropertyChanged("OutDiscardsValue");
            this.NotifyPropertyChanged("InErrorsValue");
            this.NotifyPropertyChanged("OutErrorsValue");
            this.NotifyPropertyChanged("InUnknownProtosValue");
            this.NotifyPropertyChanged("AlignmentErrors");
            this.NotifyPropertyChanged("LateCollisions");
            this.NotifyPropertyChanged("FCSErrors");
            this.NotifyPropertyChanged("ExcessiveCollisions");
            this.NotifyPropertyChanged("SingleCollisions");
            this.NotifyPropertyChanged("MACTransmitErrors");
            this.NotifyPropertyChanged("MultipleCollisions");
            this.NotifyPropertyChanged("MACReceiveErrors");
            this.NotifyPropertyChanged("SQETestErrors");
            this.NotifyPropertyChanged("CarrierSenseErrors");
            this.NotifyPropertyChanged("DeferredTransmissions");
            this.NotifyPropertyChanged("FrameTooLong");
        }
        #endregion

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            // Polling follows only online state and visibility; configuration matching is not
            // consulted here, and CheckIsSameConfiguration returns true. The object is not cleared
            // on going offline, because the getters check IsOnline themselves.
            this.IsAutoUpdating = this.IsOnline && this.IsViewVisible;
        }

        protected override bool CheckIsSameConfiguration()
        {
            return true;
        }
    }
}
