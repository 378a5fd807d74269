using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface {
    //#############################################################
    /// <summary>
    /// A UI display object. 
    /// </summary>
    public class CIPSerialDiagnoseViewModel : NetworkDiagnosePortViewModelBase {
        /// <summary>
        /// Positions of each counter in DF1Object.DiagnosticData; they are not in ascending order,
        /// so keep each index paired with the property named after it.
        /// </summary>
        private const int PackageRevIndex = 3;
        private const int PackageSentIndex = 2;
        private const int NaksRevIndex = 6;
        private const int EnqRevIndex = 7;
        private const int NoMemorySentIndex = 9;
        private const int EnqSentIndex = 18;
        private const int UndeliveredPacketIndex = 4;
        private const int BadPacketsIndex = 8;
        private const int DCDRecoveriesCountIndex = 12;
        private const int DuplicateRevIndex = 10;
        private const int BadCounterRevIndex = 11;
        private const int LostModemCountIndex = 13;

        /// <summary>
        /// The df1 com driver object.
        /// </summary>
        private DF1ComDriverObject df1ComObj;

        /// <summary>
        /// Ads the hoc upload CIP object.
        /// </summary>
        public override void UpdateCommObject() {
            // The upload goes into a fresh object so that a failed or offline upload leaves the
            // previous df1ComObj and its counters in place.
            DF1ComDriverObject tempDF1ComObj = new DF1ComDriverObject(CommonDiagnoseFunction.GetSelectedSlot());
            // Only a successful upload replaces the stored object and raises change notifications;
            // otherwise nothing is refreshed.
            if (IsOnline && DeviceInfo.AdHocUploadCIPObject(tempDF1ComObj)) {
                df1ComObj = tempDF1ComObj;
                Refresh();
            }
        }

        /// <summary>
        /// Resets the counters.
        /// </summary>
        public override void ResetCounters() {
            // Before any upload has succeeded there is no object to clear, so the reset does
            // nothing.
            if (DF1Object == null) {
                return;
            }
            // The displayed counters are not re-notified here; they show the old values until the
            // next Refresh.
            DeviceInfo.AdHocGetandClearCIPObject(DF1Object);
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public override void Refresh() {
            // Every counter property reads through DF1Object, so all of them are re-raised
            // whenever the object or the online state changes.
            NotifyPropertyChanged("PackageRev");
            NotifyPropertyChanged("PackageSent");
            NotifyPropertyChanged("NaksRev");
            NotifyPropertyChanged("EnqRev");
            NotifyPropertyChanged("NoMemorySent");
            NotifyPropertyChanged("EnqSent");
            NotifyPropertyChanged("UndeliveredPacket");
            NotifyPropertyChanged("BadPackets");
            NotifyPropertyChanged("DCDRecoveriesCount");
            NotifyPropertyChanged("DuplicateRev");
            NotifyPropertyChanged("BadCounterRev");
            NotifyPropertyChanged("LostModemCount");
            // IsDiagnoseValueEnable is raised with the counters so that bound controls enable and
            // disable together with the values.
            NotifyPropertyChanged("IsDiagnoseValueEnable");
            NotifyPropertyChanged("ResetButtonStatus");
        }

        /// <summary>
        /// Gets a value indicating whether support reset counters.
        /// </summary>
        /// <value>
        /// <c>true</c> if support reset counters; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportResetCounters {
            get {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the df1 object.
        /// </summary>
        /// <value>
        /// The <see cref="DF1ComDriverObject"/>.
        /// </value>
        public DF1ComDriverObject DF1Object {
            get {
                return df1ComObj;
            }
            set {
                // The setter raises no notification; callers must call Refresh to update bound
                // counters.
                if (value != df1ComObj) {
                    df1ComObj = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [reset button status].
        /// </summary>
        /// <remarks>
        /// True if is online and diagnose object is not null. The property is used to
        /// update the state of controls in the navtree.
        /// </remarks> <value>
        /// <c>true</c> if [reset button status]; otherwise, <c>false</c>.
        /// </value>
        public bool ResetButtonStatus {
            get {
                // Matches the guard in ResetCounters, so the button is enabled only when a reset
                // would actually send a request.
                return IsOnline && DF1Object != null;
            }
        }

        /// <summary>
        /// Gets the package rev.
        /// </summary>
        /// <value>
        /// The package rev.
        /// </value>
        public UInt16 PackageRev {
            get {
                // Offline or before the first upload every counter reads 0 instead of
                // dereferencing a null object.
                if (CheckProjectStatus()) {
                    return 0;
                }
                // DiagnosticData must hold at least 19 entries, because EnqSentIndex is 18.
                return DF1Object.DiagnosticData[PackageRevIndex];
            }
        }

        /// <summary>
        /// Gets the package sent.
        /// </summary>
        /// <value>
        /// The package sent.
        /// </value>
        public UInt16 PackageSent {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[PackageSentIndex];
            }
        }

        /// <summary>
        /// Gets the naks rev.
        /// </summary>
        /// <value>
        /// The naks rev.
        /// </value>
        public UInt16 NaksRev {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[NaksRevIndex];
            }
        }

        /// <summary>
        /// Gets the enq rev.
        /// </summary>
        /// <value>
        /// The enq rev.
        /// </value>
        public UInt16 EnqRev {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[EnqRevIndex];
            }
        }

        /// <summary>
        /// Gets the no memory sent.
        /// </summary>
        /// <value>
        /// The no memory sent.
        /// </value>
        public UInt16 NoMemorySent {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[NoMemorySentIndex];
            }
        }

        /// <summary>
        /// Gets the enq sent.
        /// </summary>
        /// <value>
        /// The enq sent.
        /// </value>
        public UInt16 EnqSent {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[EnqSentIndex];
            }
        }

        /// <summary>
        /// Gets the undelivered packet.
        /// </summary>
        /// <value>
        /// The undelivered packet.
        /// </value>
        public UInt16 UndeliveredPacket {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[UndeliveredPacketIndex];
            }
        }

        /// <summary>
        /// Gets the bad packets.
        /// </summary>
        /// <value>
        /// The bad packets.
        /// </value>
        public UInt16 BadPackets {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[BadPacketsIndex];
            }
        }

        /// <summary>
        /// Gets the DCD recoveries count.
        /// </summary>
        /// <value>
        /// The DCD recoveries count.
        /// </value>
        public UInt16 DCDRecoveriesCount {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[DCDRecoveriesCountIndex];
            }
        }

        /// <summary>
        /// Gets the duplicate rev.
        /// </summary>
        /// <value>
        /// The duplicate rev.
        /// </value>
        public UInt16 DuplicateRev {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[DuplicateRevIndex];
            }
        }

        /// <summary>
        /// Gets the bad counter rev.
        /// </summary>
        /// <value>
        /// The bad counter rev.
        /// </value>
        public UInt16 BadCounterRev {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[BadCounterRevIndex];
            }
        }

        /// <summary>
        /// Gets the lost modem count.
        /// </summary>
        /// <value>
        /// The lost modem count.
        /// </value>
        public UInt16 LostModemCount {
            get {
                if (CheckProjectStatus()) {
                    return 0;
                }
                return DF1Object.DiagnosticData[LostModemCountIndex];
            }
        }

        /// <summary>
        /// Checks the project status.
        /// </summary>
        /// <returns>True if project is not online or df1 object is null.</returns>
        private bool CheckProjectStatus() {
            // Returns true when the counters must not be read, which is the opposite of what its
            // name suggests.
            return (IsOnline == false || DF1Object == null);
        }
        protected override bool CheckIsSameConfiguration() {
            return CommonDiagnoseFunction.IsSameConfiguration();
        }
        /// <summary>
        /// Event is receive when the On/Off-line state changed.
        /// </summary>
        /// <param name="sender"> The source of the event.</param>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void ControllerIsOnlineChanged(object sender, EventArgs e) {
            base.ControllerIsOnlineChanged(sender, e);
            // Auto updating and value display are switched together: both need online, a visible
            // view and a matching configuration.
            IsAutoUpdating = IsDiagnoseValueEnable = IsOnline && IsViewVisible && CheckIsSameConfiguration();
            Refresh();
        }

        /// <summary>
        /// Update Property IsDiagnoseValueEnable when Downloading State Changed.
        /// </summary>
        /// <param name="sender"> The source of the event.</param>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void OnDownloadingModeChanged(Object sender, EventArgs e) {
            base.OnDownloadingModeChanged(sender, e);
            // Downloading can change whether the configuration matches, so the same three
            // conditions are evaluated again here.
            IsAutoUpdating = IsDiagnoseValueEnable = IsOnline && IsViewVisible && CheckIsSameConfiguration();
            Refresh();
        }
    }
}
