/*
 * Exposes socket and packet counters read from the controller as read-only view-model properties.
 * UpdateCommObject uploads a fresh SocketCounterFile through DeviceInfo, keeps it only if the
 * upload succeeds, and calls Refresh to raise change notifications for every counter. Each counter
 * getter returns the stored file's value only while the controller is online and a file is
 * present; otherwise it returns zero. The last uploaded file is kept, so going offline shows zeros
 * without discarding data. Online changes also switch auto-updating, which requires the view to be
 * visible as well.
 */
using System;
using System.Linq;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class SocketCounterViewModel : NetworkDiagnosePortViewModelBase
    {
        /// <summary>
        /// Written directly by UpdateCommObject, which skips the property setter's own
        /// notification.
        /// </summary>
        SocketCounterFile socketCounterFileObject;
        /// <summary>
        /// Zero shown by every counter while offline or before the first successful upload; the
        /// UInt32 counters widen it to 0.
        /// </summary>
        private byte SocketCounterDefaultValue = 0;
        public SocketCounterFile SocketCounterFileObject
        {
            get
            {
                return socketCounterFileObject;
            }
            set
            {
                // Only a different reference raises a notification, and only for this property;
                // the counter properties are not re-announced until Refresh runs.
                if (value != socketCounterFileObject)
                {
                    socketCounterFileObject = value;
                    NotifyPropertyChanged("SocketCounterFileObject");
                }
            }
        }
        public byte AvaliableSocketInstance
        {
            get
            {
                // Both conditions are needed: the file can still be set after the controller goes
                // offline, and the counters must then read zero.
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.TotalAvailableSocket;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public byte UsedSocketInstance
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.CreatedSocketInstances;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
         }
        public byte TCPClientOpened
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.TCPClientConnections;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public byte TCPServerAccepted
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.TCPServersConnections;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public byte TCPNonconfigured
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.TCPNonconfigured;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public byte TCPConnection
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.TCPConnections;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public byte UDPDatagrams
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.UDPDatagrams;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        /// <summary>
        /// From here on the counters are 32-bit, but they follow the same online-and-present rule
        /// with a zero fallback.
        /// </summary>
        public UInt32 ReadUDPPacketSuccess
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.ReadUDPPacketSuccess;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 ReadTCPPacketDropped
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.ReadTCPPacketDropped;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 ReadTCPPacketsSuccess
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.ReadTCPPacketsSuccess;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 WriteTCPPacketsSuccess
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.WriteTCPPacketsSuccess;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 WriteTCPPacketDropped
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.WriteTCPPacketDropped;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 ReadUDPPacketDropped
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.ReadUDPPacketDropped;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 WriteUDPPacketSuccess
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.WriteUDPPacketSuccess;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }
        public UInt32 WriteUDPPacketsDropped
        {
            get
            {
                if (IsOnline && SocketCounterFileObject != null)
                {
                    return SocketCounterFileObject.WriteUDPPacketsDropped;
                }
                else
                {
                    return SocketCounterDefaultValue;
                }
            }
        }

        /// <summary>
        /// Update ViewModel's object get from device
        /// </summary>
        public override void UpdateCommObject()
        {
            // A new object is used for every upload, so a failed upload leaves the previously
            // stored file untouched.
            SocketCounterFile socketCounterFile = new SocketCounterFile();
            // Short-circuits, so no upload is attempted while offline.
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(socketCounterFile))
            {
                socketCounterFileObject = socketCounterFile;
                Refresh();
            }
        }

        /// <summary>
        /// Each name must match a counter property exactly, including the spelling of
        /// AvaliableSocketInstance, or the bound view will not update.
        /// </summary>
        public override void Refresh()
        {
            NotifyPropertyChanged("AvaliableSocketInstance");
            NotifyPropertyChanged("UsedSocketInstance");
            NotifyPropertyChanged("TCPClientOpened");
            NotifyPropertyChanged("TCPServerAccepted");
            NotifyPropertyChanged("TCPNonconfigured");
            NotifyPropertyChanged("TCPConnection");
            NotifyPropertyChanged("UDPDatagrams");
            NotifyPropertyChanged("ReadUDPPacketSuccess");
            NotifyPropertyChanged("ReadTCPPacketDropped");
            NotifyPropertyChanged("ReadTCPPacketsSuccess");
            NotifyPropertyChanged("WriteTCPPacketsSuccess");
            NotifyPropertyChanged("WriteTCPPacketDropped");
            NotifyPropertyChanged("ReadUDPPacketDropped");
            NotifyPropertyChanged("WriteUDPPacketSuccess");
            NotifyPropertyChanged("WriteUDPPacketsDropped");
        }

        protected override bool CheckIsSameConfiguration()
        {
            // Returning true reports no pending user changes, because nothing on this view can be
            // edited.
            return true;    // we should never have config changes made by the user since its Read-only
        }

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            // Auto-updating runs only while the controller is online and the view is visible;
            // going offline or hiding the view turns it off.
            IsAutoUpdating = IsOnline && IsViewVisible;

            // Re-announces the counters so the getters switch between device values and zero for
            // the new online state.
            Refresh();
        }


    }
}
