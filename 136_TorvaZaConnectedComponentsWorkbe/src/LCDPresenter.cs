namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// This presenter class for the LCD.
    /// </summary>
    public sealed class LCDPresenter : ConfigPresenter
    {
        #region Private Members

        /// <summary>
        /// Instance of LCD presenter class.
        /// </summary>
        private static LCDPresenter instance;

        /// <summary>
        /// True if dispose is called else false.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Lock object for synchronization.
        /// </summary>
        private object syncLock = new object();

        /// <summary>
        /// LCD object
        /// </summary>
        private LCDObject lCDObj;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LCDPresenter"/> class.
        /// </summary>
        /// <param name="isLcdPresent">Whether the lcd is present or not.</param>
        private LCDPresenter(bool isLcdPresent)
        {
            // Add all supported properties
            IsLCDPresentProp = new PropDescriptor<bool>(this) { Text = PresentationAndUIRes.LCDIsLCDPresentCaption };
            // Every descriptor must be registered in SupportedProperties so that the base
            // presenter handles it.
            this.SupportedProperties.Add(IsLCDPresentProp);

            LCDImageProp = new PropDescriptor<Image>(this)
            {
                Text = PresentationAndUIRes.LCDImageCaption,
                IsReadOnly = true
            };
            this.SupportedProperties.Add(LCDImageProp);

            PushButtonKeyReadEnableProp = new PropDescriptor<bool>(this) { Text = PresentationAndUIRes.LCDPushButtonKeyReadEnable };
            // Push-button key reading is enabled by default.
            PushButtonKeyReadEnableProp.SetDefaultValue(true);
            this.SupportedProperties.Add(PushButtonKeyReadEnableProp);

            LCDGrpBoxCaptionProp = new PropDescriptor<string>(this) { Text = PresentationAndUIRes.StartupFaultLCDGpBxCaption, IsReadOnly = true };
            this.SupportedProperties.Add(LCDGrpBoxCaptionProp);

            // LCD IsOnline
            IsOnlineProp = new PropDescriptor<bool>(this) { Text = PresentationAndUIRes.PresentationAndUIIsOnlineCaption, IsReadOnly = true };
            this.SupportedProperties.Add(IsOnlineProp);
            // Subscribing and then calling the handler once seeds IsOnline with the current state.
            // Without that call, the value stays false until the first change event arrives.
            ConnectedController.Instance.IsOnlineChanged += this.Controller_IsOnlineChanged;
            this.Controller_IsOnlineChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Gets the 'IsLCDPresent' property descriptor.
        /// </summary>
        public PropDescriptor<bool> IsLCDPresentProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the 'LCDImage' property descriptor.
        /// </summary>
        public PropDescriptor<Image> LCDImageProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the 'PushButtonKeyReadEnable' property descriptor.
        /// </summary>
        public PropDescriptor<bool> PushButtonKeyReadEnableProp
        {
            get;
            private set;
        }

        /// <summary>
        /// the LCD group box's caption
        /// </summary>
        public PropDescriptor<string> LCDGrpBoxCaptionProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the 'IsOnline' property descriptor.
        /// </summary>
        public PropDescriptor<bool> IsOnlineProp
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this is a Micro810 LCD or not.
        /// </summary>
        public bool IsMicro810LCD
        {
            get
            {
                // This is false whenever the LCD object has not been loaded into the cache yet,
                // even on a Micro810.
                return DeviceInfo.Instance.Controller.IsMicro810() && this.lCDObj != null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the controller is online.
        /// </summary>
        private bool IsOnline
        {
            get;
            set;
        }

        /// <summary>
        /// Gets Instance of LCD presenter class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LCDPresenter Instance
        {
            [DebuggerStepThrough]
            get
            {
                // The instance is created lazily without a lock, so only single-threaded first
                // access is covered.
                if (instance == null)
                {
                    instance = new LCDPresenter(false);
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets LCD config object
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LCDObject LCDObj
        {
            get
            {
                if (this.lCDObj == null)
                {
                    // The LCD object is looked up only while the cache is null. A lookup that
                    // finds nothing is retried on the next access.
                    this.lCDObj = DeviceInfo.Instance.FindObject<LCDObject>(SuperTDBConstants.GUID_LCDOBJ);
                    if (this.lCDObj != null)
                    {
                        // Loading the object for the first time raises a data refresh so that
                        // bound views re-read the values.
                        this.OnDataRefreshed(EventArgs.Empty);
                    }
                }

                return this.lCDObj;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispose the resources
        /// </summary>
        /// <param name="isDisposing">Dispose resource status</param>
        protected override void Dispose(bool isDisposing)
        {
            // The base presenter is disposed on every call, but the unsubscribe happens only once.
            base.Dispose(isDisposing);

            if (!isDisposed)
            {
                if (isDisposing)
                {
                    // Unhooking from the controller's event allows this presenter to be released
                    // after disposal.
                    ConnectedController.Instance.IsOnlineChanged -= this.Controller_IsOnlineChanged;
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// Reset all device related cached Objects. 
        /// </summary>
        protected override void ResetConfigObjects()
        {
            // Clearing the cache makes the next access of LCDObj look the object up again for the
            // current device.
            lCDObj = null;
            base.ResetConfigObjects();
        }   

        /// <summary>
        /// Returns a raw value of the specified property pertaining to the specified object.
        /// </summary>
        /// <param name="propDesc">Descriptor of the property whose value is to be returned.</param>
        /// <returns>A raw value of the specified property pertaining to the specified object.</returns>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object retVal = null;
            bool valueWasHandled = false;
            if (propDesc == IsLCDPresentProp)
            {
                // Without an LCD object, the value falls back to the base presenter's value.
                if (LCDObj != null)
                {
                    retVal = LCDObj.LCDPresent;
                    valueWasHandled = true;
                }
            }
            else if (propDesc == PushButtonKeyReadEnableProp)
            {
                if (LCDObj != null)
                {
                    // The raw PButtonActive number is converted to a bool by PPICDConstants.
                    retVal = PPICDConstants.IsLCDPushButtonKeyReadEnable(LCDObj.PButtonActive);
                    valueWasHandled = true;
                }
            }
            else if (propDesc == IsOnlineProp)
            {
                retVal = IsOnline;
                valueWasHandled = true;
            }
            else if (propDesc == LCDImageProp)
            {  
                NonTDBDeviceImage image = NonTDBDeviceImage.Get("2080-LC10-LCD");
                if (image != null)
                {
                    retVal = image.Image;
                    valueWasHandled = true;
                }
            }

            // Any descriptor not handled above, including ones whose object is missing, goes to
            // the base class.
            if (!valueWasHandled)
            {
                retVal = base.GetRawValue(propDesc);
            }

            return retVal;
        }

        /// <summary>
        /// Changes the value of the specified identified value.
        /// </summary>
        /// <param name="value">Identified value whose value is to be changed.</param>
        /// <param name="initiator">Initiator of the change.</param>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            Utility.VerifyParamNotNull(value, "value");

            if (value.PropDesc == IsLCDPresentProp)
            {
                if (LCDObj != null)
                {
                    LCDObj.LCDPresent = (bool)value.Value;
                    ChangedCIPObject = LCDObj;
                }
            }
            else if (value.PropDesc == PushButtonKeyReadEnableProp)
            {
                // A bool from the menu converts to 1 or 0.
                if (LCDObj != null)
                {
                    LCDObj.PButtonActive = Convert.ToUInt16(value.Value);
                    ChangedCIPObject = LCDObj;
                }
            }

            // The base class runs for every change, including ones where no LCD object was
            // written.
            base.ChangeValue(value, initiator);
        }  
       
        private void Controller_IsOnlineChanged(object sender, EventArgs e)
        {
            // The lock serialises updates, since the event may be raised off the UI thread.
            lock (syncLock)
            {
                // Retrieve the controller's new value for 'IsOnline' property.
                this.IsOnline = ConnectedController.Instance.IsOnline;
                this.ChangeValue(IsOnlineProp, IsOnline, this);
            }
        }

        #endregion
    }
}
