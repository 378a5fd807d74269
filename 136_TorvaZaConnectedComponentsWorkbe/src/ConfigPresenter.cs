namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.RunModeDownload;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// ConfigPresenter class holds the common data for the device configuration presenter. 
    /// </summary>
    /// <remarks>
    /// ConfigPresenter class holds all the properties related to the general inforamtion in the device configuration view. All the 
    /// specific configurations should be in the device configuration presenter. &amp; the properties should be named as 
    /// ExceptionStackProp, CatalogIDProp, ProductFullNameProp, FWOSRevProp etc.
    /// </remarks>
    public class ConfigPresenter : PresenterBase, IDisposable
    {
        #region Constants

        #region Property IDs

        /// <summary>
        /// The id for the vendor name property of the controller
        /// </summary>
        public const string VenderNamePropID = "VendorName";

        /// <summary>
        /// The id for the catalog ID property of the controller
        /// </summary>
        public const string CatalogIDPropID = "CatalogID";

        /// <summary>
        /// The id for the FW/OS revision property of the controller
        /// </summary>
        public const string FWOSRevPropID = "FWOSRevision";

        /// <summary>
        /// The id for the series of the micro 820 device
        /// </summary>
        public const string SeriesPropID = "Series";
        #endregion
        #endregion

        #region Private Fields
        private PropDescriptor<string> vendorNameProp;

        private PropDescriptor<string> catalogIDProp;

        /// <summary>
        /// Kept as Version so the descriptor can use CCWVersionFormat for display.
        /// </summary>
        private PropDescriptor<Version> fwOSRevProp;

        #endregion // Private Fields

        #region Construction/Finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigPresenter"/> class.
        /// </summary>
        public ConfigPresenter()
        {
            this.IsDisposed = false;

            // Refreshing drops the identity reference and Refreshed fetches it again, so values
            // are never read from a stale object during a refresh.
            DeviceInfo.Instance.ConfigurationRefreshing += this.DeviceInfo_ConfigurationRefreshing;
            DeviceInfo.Instance.ConfigurationRefreshed += this.DeviceInfo_ConfigurationRefreshed;

            this.GetConfigObjects();

            // The three identity properties are offered only when an identity object existed at
            // construction; a later refresh does not add them.
            if (this.IdentityObject != null)
            {
                this.SupportedProperties.Add(this.VendorNameProp);
                this.SupportedProperties.Add(this.CatalogIDProp);
                this.SupportedProperties.Add(this.FWOSRevProp);
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ConfigPresenter"/> class.
        /// </summary>
        ~ConfigPresenter()
        {
            // The finalizer passes false so no event handlers are touched from the finalizer
            // thread.
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <remarks>This method only supports unmanaged resources, if you use managed resources override this method - make sure 
        /// call base.Dispose(true) before calling into your code.</remarks>
        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is suppressed because the event handlers were already removed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <param name="isDisposing">If false do not referece managed objects</param>
        /// <remarks>This method only supports unmanaged resources, if you use managed resources override this method - make sure 
        /// call base.Dispose(true) before calling into your code.</remarks>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!this.IsDisposed)
            {
                // Handlers are removed only when disposing explicitly; IsDisposed is set either
                // way so later events are ignored.
                if (isDisposing)
                {
                    DeviceInfo.Instance.ConfigurationRefreshing -= this.DeviceInfo_ConfigurationRefreshing;
                    DeviceInfo.Instance.ConfigurationRefreshed -= this.DeviceInfo_ConfigurationRefreshed;
                }

                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this object has been disposed.
        /// </summary>
        /// <value>True when disposed, otherwise false.</value>
        protected bool IsDisposed { get; private set; }

        #endregion // Construction/Finalization

        #region Properties

        #region Properties

        /// <summary>
        /// Gets the vendor name property descriptor.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PropDescriptor<string> VendorNameProp
        {
            get
            {
                if (this.vendorNameProp == null)
                {
                    this.vendorNameProp = new PropDescriptor<string>(this)
                    {
                        ID = VenderNamePropID,
                        Text = PresentationAndUIRes.VendorNameCaptionWithColon,
                        IsReadOnly = true,
                    };
                }

                return this.vendorNameProp;
            }
        }

        /// <summary>
        /// Gets the catalog ID property descriptor.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PropDescriptor<string> CatalogIDProp
        {
            get
            {
                if (this.catalogIDProp == null)
                {
                    this.catalogIDProp = new PropDescriptor<string>(this)
                    {
                        ID = CatalogIDPropID,
                        Text = PresentationAndUIRes.CatalogIDCaptionWithColon,
                        IsReadOnly = true,
                    };
                }

                return this.catalogIDProp;
            }
        }

        /// <summary>
        /// Gets the FWOS revision property descriptor.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PropDescriptor<Version> FWOSRevProp
        {
            get
            {
                if (this.fwOSRevProp == null)
                {
                    this.fwOSRevProp = new PropDescriptor<Version>(this)
                    {
                        ID = FWOSRevPropID,
                        Text = PresentationAndUIRes.ConfigPersenterControllerProjectRevCaption,
                        IsReadOnly = true,
                        Format = CCWVersionFormat,
                    };
                }

                return this.fwOSRevProp;
            }
        }

        #endregion // Properties

        /// <summary>
        /// Gets or sets the <see cref="IOConfig"/> object that will be modified during the setting property. A class should set this object to the StandardIOConfig
        ///  <c>IOConfig</c> object when it is ready to edit the value.
        /// </summary>
        protected CIPObject ChangedCIPObject { get; set; }

        #endregion

        #region Methods

        #region ConfigOby and OK To Update GUI

        /// <summary>
        /// Event handler for when configuration is refreshing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void DeviceInfo_ConfigurationRefreshing(object sender, EventArgs e)
        {
            // Events can still arrive after disposal if Dispose ran from the finalizer path, so
            // disposed instances ignore them.
            if (this.IsDisposed)
            {
                return;
            }

            // Listeners are told before the reference is dropped so they stop reading it first.
            this.OnDataRefreshing(EventArgs.Empty);
            this.ResetConfigObjects();
       }

        /// <summary>
        /// Event handler for when configuration is refreshed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void DeviceInfo_ConfigurationRefreshed(object sender, EventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The reference is fetched before listeners are told the data is ready.
            this.GetConfigObjects();
            this.OnDataRefreshed(EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the <see cref="IdentityObject"/>  object associated with this presenter.
        /// </summary>
        protected virtual IdentityObject IdentityObject { get; set; }

        /// <summary>
        /// Resets data in IOConfig object, Almost to intial state but do not reset objects that have events connected to them. 
        /// In otherwords, subclass should reset data not references to other classes (XBOT).
        /// </summary>
        protected virtual void ResetConfigObjects()
        {
            // Only the reference is cleared; subclasses override this to reset their own data but
            // must keep objects that have event handlers attached.
            this.IdentityObject = null;
        }

        /// <summary>
        /// Determined if it is OK to update the GUI. 
        /// <para>Returning <c>true</c> from this method indicates that some device has been selected and we 
        /// are not in the middle of refreshing the data from the device or waiting to get it.
        /// </para>
        /// </summary>
        /// <returns>
        /// True when GUI can be uppdated otherwise false
        /// </returns>
        protected override bool OkToUpdateGui()
        {
            return DeviceInfo.Instance.IsDevInfoStateDataReady;
        }

        /// <summary>
        /// Called when data is refreshing from the device. Getting configuration objects is for getting the reference of the object and saving it. If needed this refernce can be changed to something else by Reset method.
        /// </summary>
        protected virtual void GetConfigObjects()
        {
            this.IdentityObject = DeviceInfo.Instance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
        }

        /// <summary>
        /// Gets the raw value for a given property based on its ID.
        /// </summary>
        /// <param name="propDesc">The property to get the value for</param>
        /// <returns>
        /// The value of the specified propery or null if the property is not found
        /// </returns>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object ret = null;
            bool handled = false;
            if (this.IdentityObject != null)
            {
                if (propDesc == this.VendorNameProp)
                {
                    // Vendor ID 1 is shown by name; any other ID is shown as unknown.
                    ret = DeviceInfo.Instance.Controller.ProductID.VendorID == 1 ? "MileDex" : PresentationAndUIRes.PresentationAndUIUnknownValue;
                    handled = true;
                }
                else if (propDesc == this.CatalogIDProp)
                {
                    string temp = DeviceInfo.Instance.Controller.CatalogID;
                    // The catalog ID may carry a trailing NUL and padding; everything from the
                    // first NUL on is cut, for example "AB\0\0" becomes "AB".
                    if (temp.Contains('\0'))
                    {
                        temp = temp.Remove(temp.IndexOf('\0'));
                    }

                    ret = temp;
                    handled = true;
                }
                else if (propDesc == this.FWOSRevProp)
                {
                    // Only major and minor revision are kept, so two firmwares differing in later
                    // fields show the same value.
                    ret = new Version(DeviceInfo.Instance.Controller.FWOSRevision.MajorRev, DeviceInfo.Instance.Controller.FWOSRevision.MinorRev);
                    handled = true;
                }
            }

            // If not handle then pass on the call to base class
            if (!handled)
            {
                ret = base.GetRawValue(propDesc);
            }

            return ret;
        }

        /// <summary>
        /// Changes the raw value of a particular property.
        /// </summary>
        /// <param name="value">The property value to change, cannot be null</param>
        /// <param name="initiator">The object initiating the change</param>
        /// <remarks>This method will call the <c>EditedConfiguationChanged</c> method on the CCWSingleton to so that the UI can be synced with underlining data.
        /// The Data elements should be updated before calling this base method</remarks>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            if (value != null)
            {
                // The edited object is reported once and then cleared, so a subclass must set
                // ChangedCIPObject again before each change.
                if (this.ChangedCIPObject != null)
                {
                    DeviceInfo.Instance.EditedConfiguationChanged(this.ChangedCIPObject);
                    this.ChangedCIPObject = null;
                }
            }

            base.ChangeValue(value, initiator);
        }

        public bool IsEditable
        {
            get
            {
                // Editing is allowed only offline and outside run mode download.
                return !ConnectedController.Instance.IsOnline && !RmdFacade.GetRmdStatusQuerier().IsInRmd();
            }
        }

        #endregion

        #endregion // Methods

        /// <summary>
        /// A function that will take an object that is either a System.Version or TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.MajorMinorRevision and return it formatted 
        /// for CCW display.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:Do not declare read only mutable reference types", Justification = "Field type is immutable.")]
        public static readonly Func<object, string> CCWVersionFormat = obj =>
        {
            // A null argument fails here rather than reaching the type checks below.
            Utility.VerifyParamNotNull(obj, "obj");

            int major, minor;

            Version version = obj as Version;
            InfoModelBase.MajorMinorRevision majorMinor = obj as InfoModelBase.MajorMinorRevision;
            if (version != null)
            {
                major = version.Major;
                minor = version.Minor;
            }
            else if (majorMinor != null)
            {
                major = majorMinor.MajorRev;
                minor = majorMinor.MinorRev;
            }
            else
            {
                // Any type other than Version or MajorMinorRevision throws instead of being
                // formatted.
                throw new TypeMismatchException(obj.GetType(), new Type[] { typeof(Version), typeof(InfoModelBase.MajorMinorRevision) });
            }

            return string.Format(InfoModelBase.MajorMinorRevision.FWOSRevisionStandardFormat, major, minor);
        };
    }
}
