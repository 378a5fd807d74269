using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

using SELDALOR.Logger;
using SELDALOR.Micro800Controller;
using SELDALOR.RunModeDownload;
using SELDALOR.CCWShellUtilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface {
	/// <summary>
	/// Base for the settings view models. It mirrors the connected controller's online, debug,
	/// program, build, download and upload state into bindable properties, and it derives
	/// IsViewEditable from them.
	/// </summary>
	public abstract class CCWViewModelBase : INotifyPropertyChanged, IDataErrorInfo {
		private static CCWLogger logger;
		bool isViewEditable = true;

		private bool isDirtyMonitorEnable = false;
		protected DeviceInfo DeviceInfoInstance = null;
		protected ConnectedController ConnectedControllerInstance = null;
		private bool isOnline = false;
		private bool isDebugMode = false;
		private bool isProgramMode = false;
		private bool isBuilding = false;
		private bool isDownloading = false;
		private bool isUploadingFinished = false;
		private object syncLock = new object();

		protected CCWViewModelBase() : this(DeviceInfo.Instance, ConnectedController.Instance) {
		}

		/// <summary>
		/// When the controller is null, no handlers are attached and every state flag keeps its
		/// default, so the view stays editable. Each handler is called once right after it is
		/// subscribed, so the flags reflect the current controller state before any event fires.
		/// </summary>
		protected CCWViewModelBase(IDeviceInfo deviceInfo, ConnectedController connectedController) {
			DeviceInfoInstance = deviceInfo as DeviceInfo;

			if (ConnectedControllerInstance == null) {
				ConnectedControllerInstance = connectedController;
				if (ConnectedControllerInstance != null) {
					ConnectedControllerInstance.IsOnlineChanged += ControllerIsOnlineChanged;
					// The online handler must run before the state and debug handlers, because
					// those read isOnline to decide whether to query the controller.
					ControllerIsOnlineChanged(this, EventArgs.Empty);

					ConnectedControllerInstance.ControllerStateChanged += OnControllerStateChanged;
					OnControllerStateChanged(this, EventArgs.Empty);

					ConnectedControllerInstance.IsDebugModeChanged += OnDebugModeChanged;
					OnDebugModeChanged(this, EventArgs.Empty);

					ConnectedControllerInstance.IsBuildModeChanged += OnBuildModeChanged;
					OnBuildModeChanged(this, EventArgs.Empty);

					ConnectedControllerInstance.IsDownloadingModeChanged += OnDownloadingModeChanged;
					OnDownloadingModeChanged(this, EventArgs.Empty);

					ConnectedControllerInstance.IsUploadingModeChanged += OnUploadingModeChanged;
					OnUploadingModeChanged(this, EventArgs.Empty);

					// The run mode download subscription is only made when a controller is
					// present. CleanUp unsubscribes it regardless.
					RmdFacade.Subscribe<RmdModeChangedEventArgs>(RmdEventTypes.RmdModeChanged, OnRmdModeChanged);
				}
			}
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		protected static CCWLogger Logger {
			get {
				if (logger == null) {
					// GetCurrentMethod().DeclaringType is CCWViewModelBase itself, not the derived
					// type, so every subclass shares one logger.
					logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
				}
				return logger;
			}
		}

		/// <summary>
		/// Sets whether or not to monitor the datacontext for any changes. If this is set to true
		/// and a datacontext change is encountered, the DeviceInfo is notified of the edited configuration.
		/// </summary>
		/// <param name="isEnableDirtyMonitored">True, if the datacontext should be monitored for changes.</param>
		protected void SetEnableDirtyMonitor(bool isEnableDirtyMonitored) {
			isDirtyMonitorEnable = isEnableDirtyMonitored;
		}

		#region INotifyPropertyChanged Implmentation

		/// <summary>
		/// Occurs when a property changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Method called when property changes
		/// </summary>
		/// <param name="propertyName">property name</param>
		protected virtual void OnPropertyChanged(string propertyName) {
			NotifyPropertyChanged(propertyName);
			// Every property change through this path also marks the configuration as edited when
			// dirty monitoring is on, and refreshes command UI.
			NotifyConfigurationChanged();
			Micro800Utility.UpdateCommandUI(false);
		}

		/// <summary>
		/// Notifies configuration changed event.
		/// </summary>
		public void NotifyConfigurationChanged() {
			if (isDirtyMonitorEnable) {
				//iCIPConfigMemeber is null now, because presenter dont' carry this
				DeviceInfo.Instance.EditedConfiguationChanged(null);
			}
		}

		/// <summary>
		/// Notifies the subscribers of control text changes
		/// </summary>
		/// <typeparam name="T">control type</typeparam>
		/// <param name="sender">control sender</param>
		public static void NotifyControlTextChange<T>(object sender) where T : System.Windows.Controls.Control {
			NotifyControlTextChange<T>(sender, null);
		}

		/// <summary>
		/// Notifies the subscribers of control text changes
		/// </summary>
		/// <typeparam name="T">control type</typeparam>
		/// <param name="sender">control sender</param>
		/// <param name="dp">bound property whose validation errors are cleared</param>
		public static void NotifyControlTextChange<T>(object sender, DependencyProperty dp) where T : System.Windows.Controls.Control {
			T control = sender as T;
			if (control != null) {
				// Clear out validation erorrs and wait for OnPropertyChanged to set again
				if (dp != null) {
					BindingExpressionBase bindingExpression = BindingOperations.GetBindingExpression(control, dp);
					if (bindingExpression != null) {
						// Validation errors are cleared first so that the stale error is not shown
						// while the new value is re-validated on the next property change.
						System.Windows.Controls.Validation.ClearInvalid(bindingExpression);
					}
				}

				if (control.DataContext != null) {
					// Only notify if the event is from a loaded view
					CCWViewModelBase viewModel = control.DataContext as CCWViewModelBase;
					// Views that are not yet loaded raise text changes while bindings initialise.
					// Skipping them keeps initial population from marking the configuration as
					// edited.
					if (viewModel != null && control.IsLoaded) {
						viewModel.NotifyConfigurationChanged();
					}
				}
			}
		}

		// Alerts the subscribers of a property value change
		protected void NotifyPropertyChanged(string propertyName) {
			// The handler is copied to a local so that a subscriber removed on another thread
			// between the null check and the call cannot cause a null reference.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) {
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		#endregion

		#region IDataErrorInfo Implmentation

		/// <summary>
		/// No object-level error is reported. Only per-property errors from GetValidationError
		/// reach the binding.
		/// </summary>
		public string Error {
			get { return null; }
		}

		public string this[string columnName] {
			get { return GetValidationError(columnName); }
		}

		#endregion

		#region Clean Up

		/// <summary>
		/// Releases all references from the view model for garbage collection.
		/// </summary>
		public virtual void CleanUp() {
			try {
				if (ConnectedControllerInstance != null) {
					ConnectedControllerInstance.IsOnlineChanged -= ControllerIsOnlineChanged;
					ConnectedControllerInstance.IsDebugModeChanged -= OnDebugModeChanged;
					ConnectedControllerInstance.ControllerStateChanged -= OnControllerStateChanged;
					// Removing a handler that was never added to IsBuildModeChanged has no effect.
					ConnectedControllerInstance.IsBuildModeChanged -= OnDebugModeChanged;
					ConnectedControllerInstance.IsBuildModeChanged -= OnBuildModeChanged;
					ConnectedControllerInstance.IsDownloadingModeChanged -= OnDownloadingModeChanged;
					ConnectedControllerInstance.IsUploadingModeChanged -= OnUploadingModeChanged;
				}

				RmdFacade.Unsubscribe<RmdModeChangedEventArgs>(RmdEventTypes.RmdModeChanged, OnRmdModeChanged);
			} catch(Exception e) {
				Logger.ErrorFormat("Disposing of {0}, exception {1}.", GetType().Name, e.Message);
			}
		}

		/// <summary>
		/// Hooks up the view event for the view being unloaded, for cleanup purposes.
		/// </summary>
		/// <param name="ownerView">The view that owns the viewmodel.</param>
		public void HookUpViewForCleanUp(FrameworkElement ownerView) {
			// This must be called once per view. A second call adds a second handler, and CleanUp
			// would then run twice.
			ownerView.Unloaded += ownerView_Unloaded;
		}

		private void ownerView_Unloaded(object sender, RoutedEventArgs e) {
			CleanUp();
			FrameworkElement owner = sender as FrameworkElement;
			if (owner != null) {
				// Detaching here keeps the unloaded view from holding the view model alive through
				// the event.
				owner.Unloaded -= ownerView_Unloaded;
			}
		}

		#endregion

		/// <summary>
		/// Return any validation errors associated with the property name.
		/// Needs to be overriden by any class that wants to validate.
		/// </summary>
		/// <param name="propertyName">property name</param>
		/// <returns>Validation errors, null otherwise</returns>
		protected virtual string GetValidationError(string propertyName) {
			return null;
		}

		#region Online and Debug status handlers

		/// <summary>
		/// Determines whether the UI for the View Model should be enabled for editing.
		/// </summary>
		public bool IsViewEditable {
			get {
				return isViewEditable;
			}
			set {
				if (isViewEditable != value) {
					isViewEditable = value;
					NotifyPropertyChanged("IsViewEditable");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view model is currently in an 'online'
		/// state. This property may be overridden to change behavior.
		/// </summary>
		public virtual bool IsOnline {
			get { 
				return isOnline;
			}
			set {
				if (isOnline != value) {
					isOnline = value;
					NotifyPropertyChanged("IsOnline");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view model is currently in a 'debug'
		/// state.
		/// </summary>
		public bool IsDebugMode {
			get { 
				return isDebugMode;
			}
			set {
				if (isDebugMode != value) {
					isDebugMode = value;
					NotifyPropertyChanged("IsDebugMode");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view model is currently in a 'program
		/// mode' state.
		/// </summary>
		public bool IsProgramMode {
			get {
				return isProgramMode;
			}
			set {
				if (isProgramMode != value) {
					isProgramMode = value;
					NotifyPropertyChanged("IsProgramMode");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view model is currently being
		/// built in the IDE.
		/// </summary>
		public bool IsBuilding {
			get { 
				return isBuilding; 
			} 
			set {
				if (isBuilding != value) {
					isBuilding = value;
					NotifyPropertyChanged("IsBuilding");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the view model is currently being
		/// downloaded in the IDE.
		/// </summary>
		public virtual bool IsDownloading {
			get { 
				return isDownloading;
			}
			set {
				if (isDownloading != value) {
					isDownloading = value;
					NotifyPropertyChanged("IsDownloading");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether uploading in the IDE has finished.
		/// </summary>
		public bool IsUploadingFinished {
			get { return isUploadingFinished; }
			set {
				if (isUploadingFinished != value) {
					isUploadingFinished = value;
					NotifyPropertyChanged("IsUploadingFinished");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the device is a simulator.
		/// </summary>
		public bool IsSimualtor {
			get { return SuperTDB.Instance.IsSimulator; }
		}

		/// <summary>
		/// Hooks when controller reports changed IsOnline state.
		/// </summary>
		/// <param name="sender">object sender</param>
		/// <param name="e">e</param>
		protected virtual void ControllerIsOnlineChanged(object sender, EventArgs e) {
			lock (syncLock) {
				this.IsOnline = ConnectedControllerInstance.IsOnline;
				this.IsDebugMode = ConnectedControllerInstance.Debugging;
				// Editing is locked whenever the controller is online or a run mode download is
				// active. This must match the rule in OnBuildModeChanged, or the handlers will
				// overwrite each other's result.
				this.IsViewEditable = !this.IsOnline && !IsInRmdMode();
				this.IsProgramMode = this.IsOnline && ConnectedControllerInstance.GetCurrentControllerMode() == ControllerMode.ProgramMode;
			}
		}

		/// <summary>
		/// Hooks when the run mode download mode changes.
		/// </summary>
		protected virtual void OnRmdModeChanged(object sender, RmdModeChangedEventArgs args) {
			lock (syncLock) {
				// The syncLock is re-entrant for the same thread, so calling the other handlers
				// inside this lock does not deadlock.
				this.IsViewEditable = !this.IsOnline && !IsInRmdMode();

				// Refresh any UI that may depend on this
				ControllerIsOnlineChanged(this, EventArgs.Empty);
				OnControllerStateChanged(this, EventArgs.Empty);
				OnDebugModeChanged(this, EventArgs.Empty);
				OnBuildModeChanged(this, EventArgs.Empty);
				OnDownloadingModeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Check if it's in RMD mode.
		/// </summary>
		/// <returns>in in RMD mode.</returns>
		protected bool IsInRmdMode() {
			return RmdFacade.GetRmdStatusQuerier().IsInRmd();
		}

		/// <summary>
		/// Check if it's in TestLogicMode.
		/// </summary>
		/// <returns>in in TestLogic mode</returns>
		protected bool IsInTestLogicMode() {
			return RmdFacade.GetRmdStatusQuerier().IsInTestLogic();
		}

		/// <summary>
		/// Hooks when controller reports changed state.
		/// </summary>
		/// <param name="sender">object sender</param>
		/// <param name="e">e</param>
		protected virtual void OnControllerStateChanged(object sender, EventArgs e) {
			lock (syncLock) {
				// This uses the field, which ControllerIsOnlineChanged must already have set. When
				// offline, the controller is not queried and program mode is forced false.
				if (isOnline) {
					this.IsProgramMode = ConnectedControllerInstance.GetCurrentControllerMode() == ControllerMode.ProgramMode;
				} else {
					this.IsProgramMode = false;
				}
			}
		}

		/// <summary>
		/// Hooks when controller reports changed debug mode.
		/// </summary>
		/// <param name="sender">object sender</param>
		/// <param name="e">e</param>
		protected virtual void OnDebugModeChanged(object sender, EventArgs e) {
			lock (syncLock) {
				if (isOnline) {
					this.IsDebugMode = ConnectedControllerInstance.Debugging;
				} else {
					this.IsDebugMode = false;
				}
			}
		}

		/// <summary>
		/// Hooks when controller reports changed build status.
		/// </summary>
		/// <param name="sender">object sender</param>
		/// <param name="e">e</param>
		protected virtual void OnBuildModeChanged(object sender, EventArgs e) {
			lock (syncLock) {
				this.IsBuilding = ConnectedControllerInstance.Building;
				// Unlike the online handler, this also locks editing while building. Whichever
				// handler runs last decides editability.
				this.IsViewEditable = !this.IsOnline && !IsBuilding && !IsInRmdMode();
			}
		}

		/// <summary>
		/// Hooks when controller reports changed downloading status.
		/// </summary>
		/// <param name="sender">object sender</param>
		/// <param name="e">e</param>
		protected virtual void OnDownloadingModeChanged(object sender, EventArgs e) {
			lock (syncLock) {
				this.IsDownloading = ConnectedControllerInstance.Downloading;
			}
		}

		/// <summary>
		/// Update the property value based on ConnectedControllerInstance property value.
		/// </summary>
		/// <param name="sender">object sender</param>
		/// <param name="e">e</param>
		protected virtual void OnUploadingModeChanged(object sender, EventArgs e) {
			lock (syncLock) {
				this.IsUploadingFinished = ConnectedControllerInstance.UploadFinished;
			}
		}

		#endregion
	}

	public static class Validators {
		/// <summary>
		/// The tolerance is 1e-8, so 9.999999995 passes against max 10.
		/// </summary>
		private const double DEFAULT_ROUNDING_ERROR_EPSILON = 0.00000001;

		/// <summary>
		/// Get the real control name that user is seeing from the control's Display or Header property.
		/// </summary>
		/// <param name="label">label</param>
		/// <returns>label</returns>
		public static string GetFriendlyLabelName(string label) {
			if (label == null) {
				return null;
			}
			// Remove native Localization indicators if needed
			string strProcessedName = label.Replace(":", "");

			// Remove the accelerator if needed
			string strResultLabel;
			if (IsCurrentAsianCulture()) {
				strResultLabel = RemoveHotKeyString(strProcessedName);
			} else {
				// In other cultures the accelerator is a single underscore, so "_Baud Rate"
				// becomes "Baud Rate".
				strResultLabel = strProcessedName.Replace("_", "");
			}
			return strResultLabel.Trim();
		}

		/// <summary>
		/// Validates a particular value agains the boundaries of a minimum and a maximum value
		/// </summary>
		/// <typeparam name="T">Generic type T implementing IComparable(of T) CLR interface</typeparam>
		/// <param name="min">Minimum value to check</param>
		/// <param name="max">Maximum value to check</param>
		/// <param name="value">Value to validate between the minimum and maximum boundaries</param>
		/// <param name="epsilon">Floating point error rounding range to tolerate.</param>
		/// <returns>Boolean indicating whether the given value is between or on the boundaries of the minimum and maximum values.</returns>
		public static bool ValidateValueRange<T>(T min, T max, T value, double epsilon) where T : IComparable<T> {
			// Boundary tolerance applies only to double and float. Other types are compared
			// exactly, and both ends are inclusive.
			if (value is double || value is float) {
				if (MathUtils.NearlyEqual<T>(min, value, epsilon) || MathUtils.NearlyEqual<T>(max, value, epsilon)) {
					// rounding errors can mess this up, pass if it is close enough
					return true;
				}
			}

			// If min is greater than max, every value fails, unless it is floating point and
			// within epsilon of either bound.
			if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Validates a particular value agains the boundaries of a minimum and a maximum value
		/// </summary>
		/// <typeparam name="T">Generic type T implementing IComparable(of T) CLR interface</typeparam>
		/// <param name="min">Minimum value to check</param>
		/// <param name="max">Maximum value to check</param>
		/// <param name="value">Value to validate between the minimum and maximum boundaries</param>
		/// <returns>Boolean indicating whether the given value is between or on the boundaries of the minimum and maximum values.</returns>
		public static bool ValidateValueRange<T>(T min, T max, T value) where T : IComparable<T> {
			return ValidateValueRange<T>(min, max, value, DEFAULT_ROUNDING_ERROR_EPSILON);
		}

		/// <summary>
		/// Check if current UI culture is an asian culture.
		/// </summary>
		/// <returns>True means: Asian culture</returns>
		private static bool IsCurrentAsianCulture() {
			int localeID = CCWUtilities.ThreadCultureUtil.CurrentThreadCulture.GetCurrentUICultureInfo().LCID;

			// Only simplified Chinese is treated as using "(_X)" style accelerators.
			if (Enum.IsDefined(typeof(CCWUtilities.CCWCultures), localeID) &&
				localeID == (int)CCWUtilities.CCWCultures.LIGHTENING_CHINESE_SIMPLIFLED) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Remove the hot key string in the label string
		/// </summary>
		/// <param name="label">the label string contains/does not contain the hot key</param>
		/// <returns>the label string that does not contain the hot key</returns>
		private static string RemoveHotKeyString(string label) {
			const string HOT_KEY_STRING = "(_"; //for asian cultures, the hot key like (_A)
			// A hot key is four characters: "(", "_", the key letter and ")". "Rate(_R)" becomes
			// "Rate".
			const int HOT_KEY_LENGTH = 4;
			string strResultLabel = label;
			while (strResultLabel.Contains(HOT_KEY_STRING)) {
				int index = strResultLabel.IndexOf(HOT_KEY_STRING);
				try {
					// If fewer than four characters follow the marker, Remove throws and the loop
					// stops, leaving the rest of the label as it is. Without the break the loop
					// would never end, because the marker would remain.
					strResultLabel = strResultLabel.Remove(index, HOT_KEY_LENGTH);
				} catch (Exception) {
					//Exception may happen because the label contains "(_" but not standing for hot key.
					break;
				}
			}
            return strResultLabel;
		}

        /// <summary>
        /// Validates that the text is not empty and contains only ASCII characters
        /// </summary>
        /// <param name="text">text to validate</param>
        /// <returns>true if the text is non-empty ASCII text</returns>
        public static bool ValidateASCIIText(string text)
        {
            // The pattern matches any character above 0x7F, so any match means non-ASCII. Null and
            // empty text both fail.
            string pattern = "[^\x00-\x7F]";
            //If it's ASCII and it's not empty, then it's true.
            return !string.IsNullOrEmpty(text) && !System.Text.RegularExpressions.Regex.IsMatch(text, pattern);
        }
    }

    /// <summary>
    /// When the configured Max exceeds SecondaryMax, SecondaryMax becomes the effective upper
    /// bound, and it is shown labelled with its name.
    /// </summary>
    internal class RangeValidatorWithSecondaryMax : RangeValidator {
        public double SecondaryMax { get; set; }
        public string SecondaryMaxName { get; set; }

        public RangeValidatorWithSecondaryMax(double min, double max, double value, string name, double secondaryMax, string secondaryMaxName, string unit, double ratio) : base(min, max, value, name, unit, ratio) {
            SecondaryMax = secondaryMax;
            SecondaryMaxName = secondaryMaxName;
        }

        protected override string GetMaxString() {
            // SecondaryMax is not divided by the ratio, while Min and Max are already divided by
            // the base constructor. It must therefore be given in the same scaled units.
            if (Max > SecondaryMax) {
                string converted = SecondaryMax.ToString(); //default should it fail the convert set it to the number first then try to convert it
                try {
                    converted = MathUtils.RoundToSingle((double)Convert.ChangeType(SecondaryMax, typeof(double))).ToString() + " (" + SecondaryMaxName + ")";
                }
                catch { }
                return converted;
            } else {
                return base.GetMaxString();
            }
        }

        /// <summary>
        /// Validates the value like normal range validator, but considers the secondary max 
        /// if max is set higher than normal.
        /// </summary>
        /// <returns>true if the value is in range, false otherwise</returns>
        protected override bool ValidateRange() {
            if (Max > SecondaryMax) {
                return Validators.ValidateValueRange<double>(Min, SecondaryMax, Value);
            }
            else {
                return base.ValidateRange();
            }
        }
    }

    internal class RangeValidator : IValueValidator {
        protected const double DEFAULT_ROUNDING_ERROR_EPSILON = 0.00000001;
        public double Min { get; set; }
        public double Max { get; set; }
        public double Value { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }

        public RangeValidator(double min, double max, double value, string name, string unit) : this(min, max, value, name, unit, 0) {
        }


        /// <summary>
        /// When ratio is non-zero, Min and Max are divided by it but Value is not, so Value must
        /// already be in the divided units. For example, min 0, max 1000 and ratio 1000 give the
        /// range 0 to 1. A ratio of 0 means no scaling.
        /// </summary>
        public RangeValidator(double min, double max, double value, string name, string unit, double ratio) {
            this.Min = min;
            this.Max = max;
            this.Value = value;
            this.Name = name;
            this.Unit = unit;
            //if ratio is 0, we don't have it set, then we don't want to divide to Max or Min and get 0
            if (ratio != 0) {
                this.Min = this.Min / (double)ratio;
                this.Max = this.Max / (double)ratio;
            }
        }

        protected virtual string GetErrorMessage() {
			return string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ValidatorInvalidRangeMessage, Validators.GetFriendlyLabelName(this.Name), GetMinString(), GetMaxString(), Unit);
        }

        protected virtual string GetMaxString() {
            string converted = Max.ToString(); //default should it fail the convert set it to the number first then try to convert it
            try {
                converted = MathUtils.RoundToSingle((double)Convert.ChangeType(Max, typeof(double))).ToString();
            }
            catch { }
            return converted;
        }

        protected virtual string GetMinString() {
            string converted = Min.ToString(); //default should it fail the convert set it to the number first then try to convert it
            try {
                // The minimum is rounded up, so the shown lower bound is never below the accepted
                // one.
                converted = MathUtils.RoundToSingle((double)Convert.ChangeType(Min, typeof(double)), MathUtils.RoundingType.Up).ToString();
            }
            catch { }

            return converted;
        }

        protected virtual bool ValidateRange() {
			return Validators.ValidateValueRange(Min, Max, Value, DEFAULT_ROUNDING_ERROR_EPSILON);
        }

        public virtual string Validate() {
            if (ValidateRange()) {
                // Null means valid, matching the IDataErrorInfo convention.
                return null;
            } else {
                return GetErrorMessage();
            }
        }
    }
}
