/*
 * Presents a connected controller's identity and status data as bindable properties for a general
 * settings page. UpdateDataObjects fetches the identity and system-status objects from the device
 * info with dirty monitoring switched off. It then passes the stored name and description through
 * their setters and raises change notifications for the derived read-only values. Name and
 * description edits go to an optional controller presenter, and that presenter's name event
 * re-raises ControllerName. Validation flags a controller name that matches an existing project
 * node name, ignoring case and asterisks. Most getters dereference the loaded objects, so those
 * objects must be loaded before a view reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using SELDALOR.IOFramework;
using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.UI.Framework;
using SELDALOR.CommsUtility;
using SELDALOR.UIHelper;
using SELDALOR.Logger;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.General
{
    public class GeneralViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Holds the controller's assigned name, description and product ID. It stays null until
        /// UpdateDataObjects or UpdateIdentityObject sets it.
        /// </summary>
        private IdentityObject IDObject;
        /// <summary>
        /// Supplies the boot version numbers. It stays null until UpdateDataObjects or
        /// UpdateSystemStatusObject sets it.
        /// </summary>
        private SystemStatus SysStatusObject;
        ControllerPresenter _controllerPresenter;

        /// <summary>
        /// Subscribes to the presenter's name event so that a rename made elsewhere re-raises
        /// ControllerName. With a null presenter there is no subscription, and the forwarding
        /// helpers do nothing.
        /// </summary>
        public GeneralViewModel(ControllerPresenter controllerPresenter)
        {
            _controllerPresenter = controllerPresenter;
            if (_controllerPresenter != null)
            {
                _controllerPresenter.evtdlgUpdateUserDefinedName += OnUserDefinedNameChanged;
            }
        }

        /// <summary>
        /// This constructor leaves _controllerPresenter null, so name and description edits are not
        /// forwarded to any presenter.
        /// </summary>
        public GeneralViewModel(IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController) :
            base(deviceInfo, connectedController)
        {
        }

        public string ControllerName
        {
            get
            {
                return IDObject.Assigned_Name;
            }
            set
            {
                // An equal value is ignored. Only a differing value raises the notification and is
                // forwarded to the presenter.
                if ((!IDObject.Assigned_Name.Equals(value)))
                {
                    OnPropertyChanged("ControllerName");
                    SetControllerPresenterUserDefinedName(value);
                }
            }
        }

        public string ControllerDescription
        {
            get
            {
                return IDObject.Assigned_Description;
            }
            set
            {
                if ((!IDObject.Assigned_Description.Equals(value)))
                {
                    // The identity object is written before the notification, so a PropertyChanged
                    // handler that reads the getter sees the new text.
                    IDObject.Assigned_Description = value;
                    OnPropertyChanged("ControllerDescription");
                    SetControllerPresenterUserDescription(value);
                }
            }
        }

        public string VendorName
        {
            get
            {
                // Only the vendor ID matching the constant gets the named caption. Any other
                // vendor ID shows the unknown-value text.
                if (this.DeviceInfoInstance.Controller.ProductID.VendorID == PPICDConstants.VendorID_RA)
                {
                    return SELDALOR.Micro800.Globalization.PresentationAndUIRes.MileDexCaption;
                }
                else
                {
                    return SELDALOR.Micro800.Globalization.PresentationAndUIRes.PresentationAndUIUnknownValue;
                }
            }
        }

        public string CatalogID
        {
            get
            {
                string strCatalogID = string.Empty;
                if (DeviceInfoInstance != null && DeviceInfoInstance.Controller != null)
                {
                    strCatalogID = DeviceInfoInstance.Controller.CatalogID;
                    // The catalog string can carry NUL padding, so it is cut at the first NUL; for
                    // example "ABC\0\0" becomes "ABC". A missing device info or controller gives
                    // an empty string.
                    if (strCatalogID.Contains('\0'))
                    {
                        strCatalogID = strCatalogID.Remove(strCatalogID.IndexOf('\0'));
                    }
                }

                return strCatalogID;

            }
        }

        public string ControllerProjectVersion
        {
            get
            {
                // Only the major part of the firmware OS revision is shown.
                return DeviceInfoInstance.Controller.FWOSRevision.MajorRev.ToString();
            }
        }

        public string BootRevision
        {
            get
            {
                // The major version is printed as a plain integer and the minor version is padded
                // to three digits, so major 2 and minor 5 give "2.005".
                return String.Format("{0:D}.{1:D3}", SysStatusObject.BootMajorVer, SysStatusObject.BootMinorVer);
            }
        }

        public string ControllerFWVersion
        {
            get
            {
                // Returns an empty string instead of throwing while the identity object or its
                // product ID is not loaded.
                if (IDObject != null && IDObject.ProductID != null)
                    return IDObject.ProductID.Revision.MajorRev.ToString();

                return string.Empty;
            }
        }

        public bool IsEmbeddedProjectGenerated
        {
            get
            {
                return Micro800Utility.GetEmbeddedProjectGenerated();
            }
            set
            {
                // The notification is raised only when the utility reports that the set succeeded.
                if (Micro800Utility.SetEmbeddedProjectGenerated(value))
                    NotifyPropertyChanged("IsEmbeddedProjectGenerated");
            }
        }

        public bool IsEmbeddedProjectVisibility
        {
            get
            {
                return SuperTDB.Instance.IsEmbeddedProjectRemovalSupported;
            }
        }

        /// <summary>
        /// Records the value as the presenter's default and then submits it as a changed value.
        /// Nothing happens when there is no presenter.
        /// </summary>
        private void SetControllerPresenterUserDefinedName(string value)
        {
            if (_controllerPresenter != null)
            {
                _controllerPresenter.UserDefinedNameProp.SetDefaultValue(value);
                _controllerPresenter.ChangeValue(new IdentifiedValue(ControllerPresenter.Instance.UserDefinedNameProp, value), null);
            }
        }

        /// <summary>
        /// Follows the same default-then-change sequence as the name, here for the description
        /// property.
        /// </summary>
        private void SetControllerPresenterUserDescription(string value)
        {
            if (_controllerPresenter != null)
            {
                _controllerPresenter.UserDescriptionProp.SetDefaultValue(value);
                _controllerPresenter.ChangeValue(new IdentifiedValue(ControllerPresenter.Instance.UserDescriptionProp, value), null);
            }
        }

        /// <summary>
        /// The presenter's event carries no value, so the view re-reads ControllerName through the
        /// getter.
        /// </summary>
        private void OnUserDefinedNameChanged()
        {
            NotifyPropertyChanged("ControllerName");
        }

        /// <summary>
        /// Raises notifications only for the read-only values that come from the loaded objects.
        /// Name and description are notified through their setters during UpdateDataObjects.
        /// </summary>
        private void RefreshProperties()
        {
            NotifyPropertyChanged("VendorName");
            NotifyPropertyChanged("CatalogID");
            NotifyPropertyChanged("ControllerProjectVersion");
            NotifyPropertyChanged("BootRevision");
            NotifyPropertyChanged("IsEmbeddedProjectGenerated");
        }

        /// <summary>
        /// Returns false, meaning no conflict, when there is no bridge manager or the project node
        /// list is null or empty.
        /// </summary>
        private bool DeviceWithSameNameExist(string controllerName)
        {
            if (CCWSingleton.Instance.GetCCWBridgeManager() != null)
            {
                List<string> lList = SolutionItemsUtil.GetProjectNodeNameList();

                if (lList != null && lList.Count > 0)
                {
                    // Asterisks are stripped before the case-insensitive match, so a node listed
                    // as "Ctrl*" conflicts with the name "ctrl".
                    FormatProjectNodeNameList(lList);

                    if (lList.Contains(controllerName, StringComparer.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Edits the list in place, so the caller's list is changed.
        /// </summary>
        private void FormatProjectNodeNameList(List<string> projectNodeNameList)
        {
            for (int i = 0; i < projectNodeNameList.Count; i++)
            {
                projectNodeNameList[i] = projectNodeNameList[i].Replace("*", String.Empty);
            }
        }

        public void UpdateDataObjects()
        {
            // Dirty monitoring is off while loaded values pass through the setters. It is switched
            // back on at the end even when no objects are found.
            SetEnableDirtyMonitor(false);
            if (DeviceInfoInstance != null)
            {
                IDObject = DeviceInfoInstance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
                SysStatusObject = DeviceInfoInstance.FindObject<SystemStatus>(SuperTDBConstants.GUID_StatusFile);
                // Both objects are required. If either is missing, no setters run and no
                // notifications are raised, although the fields have already been reassigned.
                if (IDObject != null && SysStatusObject != null)
                {
                    ControllerName = IDObject.Assigned_Name;
                    ControllerDescription = IDObject.Assigned_Description;
                    RefreshProperties();
                }
            }
            SetEnableDirtyMonitor(true);
        }

        public IdentityObject GetIdentityObject()
        {
            return IDObject;
        }

        public SystemStatus GetSystemStatusObject()
        {
            return SysStatusObject;
        }

        public void UpdateIdentityObject()
        {
            // Replaces the identity object with a fresh upload from the device. No change
            // notification is raised here.
            IDObject = DeviceInfo.AdHocUploadIdentity();
        }

        public void UpdateSystemStatusObject()
        {
            // The status object is filled through the out parameter. No change notification is
            // raised here.
            DeviceInfo.AdHocUploadSystemStatus(out SysStatusObject);
        }

        protected override string GetValidationError(string propertyName)
        {
            string ret = null;
            // Only ControllerName is validated. Every other property returns null, which means no
            // error.
            if (propertyName.Equals("ControllerName"))
            {
                if (DeviceWithSameNameExist(ControllerName))
                {
                    ret = SELDALOR.Micro800.Globalization.PresentationAndUIRes.DeviceNameAlreadyExistValidationError;
                }
            }
            return ret;
        }

        public override void CleanUp()
        {
            try
            {
                // The unsubscribe targets the presenter singleton. The finally block makes sure
                // base cleanup still runs if this line throws.
                ControllerPresenter.Instance.evtdlgUpdateUserDefinedName -= OnUserDefinedNameChanged;
            }
            finally
            {
                base.CleanUp();
            }
        }
    }
}
