using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Strings of this package.
    /// </summary>
    public class PVcSettingsPkgStrRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcSettingsPackage.PVcSettingsPkgStrRes", typeof(PVcSettingsPkgStrRes).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AddRight
        {
            get { return ResourceManager.GetString("AddRight", resourceCulture); }
        }

        public static string AddUser
        {
            get { return ResourceManager.GetString("AddUser", resourceCulture); }
        }

        public static string AddressMinimumLength1Message
        {
            get { return ResourceManager.GetString("AddressMinimumLength1Message", resourceCulture); }
        }

        public static string Advanced
        {
            get { return ResourceManager.GetString("Advanced", resourceCulture); }
        }

        public static string AllUsers
        {
            get { return ResourceManager.GetString("AllUsers", resourceCulture); }
        }

        public static string AlphaNumericKeypad
        {
            get { return ResourceManager.GetString("AlphaNumericKeypad", resourceCulture); }
        }

        public static string BlankerEthernetControllerAddressMessage
        {
            get { return ResourceManager.GetString("BlankerEthernetControllerAddressMessage", resourceCulture); }
        }

        public static string Brightness
        {
            get { return ResourceManager.GetString("Brightness", resourceCulture); }
        }

        public static string CannotAddMoreRowsMessage
        {
            get { return ResourceManager.GetString("CannotAddMoreRowsMessage", resourceCulture); }
        }

        public static string Common
        {
            get { return ResourceManager.GetString("Common", resourceCulture); }
        }

        public static string Communication
        {
            get { return ResourceManager.GetString("Communication", resourceCulture); }
        }

        public static string Confirm
        {
            get { return ResourceManager.GetString("Confirm", resourceCulture); }
        }

        public static string ConfirmDeleteControllers
        {
            get { return ResourceManager.GetString("ConfirmDeleteControllers", resourceCulture); }
        }

        public static string ConfirmDeleteRights
        {
            get { return ResourceManager.GetString("ConfirmDeleteRights", resourceCulture); }
        }

        public static string ConfirmDeleteUsers
        {
            get { return ResourceManager.GetString("ConfirmDeleteUsers", resourceCulture); }
        }

        public static string ConfirmLoadingSavedConfiguration
        {
            get { return ResourceManager.GetString("ConfirmLoadingSavedConfiguration", resourceCulture); }
        }

        public static string ConfirmRemoveLanguages
        {
            get { return ResourceManager.GetString("ConfirmRemoveLanguages", resourceCulture); }
        }

        public static string ConfirmToLoadLastCommsConfigMessage
        {
            get { return ResourceManager.GetString("ConfirmToLoadLastCommsConfigMessage", resourceCulture); }
        }

        public static string Contrast
        {
            get { return ResourceManager.GetString("Contrast", resourceCulture); }
        }

        public static string ControllerAddressConflictStationAddressMessage
        {
            get { return ResourceManager.GetString("ControllerAddressConflictStationAddressMessage", resourceCulture); }
        }

        public static string ControllerAddressLargerThanMaxNodeMessage
        {
            get { return ResourceManager.GetString("ControllerAddressLargerThanMaxNodeMessage", resourceCulture); }
        }

        public static string ControllerLabelModbusUnsolicited
        {
            get { return ResourceManager.GetString("ControllerLabelModbusUnsolicited", resourceCulture); }
        }

        public static string ControllerLabelNormal
        {
            get { return ResourceManager.GetString("ControllerLabelNormal", resourceCulture); }
        }

        public static string ControllerNameExistedMessage
        {
            get { return ResourceManager.GetString("ControllerNameExistedMessage", resourceCulture); }
        }

        public static string Date
        {
            get { return ResourceManager.GetString("Date", resourceCulture); }
        }

        public static string DecimalSeparator
        {
            get { return ResourceManager.GetString("DecimalSeparator", resourceCulture); }
        }

        public static string Default
        {
            get { return ResourceManager.GetString("Default", resourceCulture); }
        }

        public static string DefaultAlignment
        {
            get { return ResourceManager.GetString("DefaultAlignment", resourceCulture); }
        }

        public static string DefaultFontBold
        {
            get { return ResourceManager.GetString("DefaultFontBold", resourceCulture); }
        }

        public static string DefaultFontColor
        {
            get { return ResourceManager.GetString("DefaultFontColor", resourceCulture); }
        }

        public static string DefaultFontItalic
        {
            get { return ResourceManager.GetString("DefaultFontItalic", resourceCulture); }
        }

        public static string DefaultFontName
        {
            get { return ResourceManager.GetString("DefaultFontName", resourceCulture); }
        }

        public static string DefaultFontSize
        {
            get { return ResourceManager.GetString("DefaultFontSize", resourceCulture); }
        }

        public static string DefaultFontUnderline
        {
            get { return ResourceManager.GetString("DefaultFontUnderline", resourceCulture); }
        }

        public static string DefaultScreenBackground
        {
            get { return ResourceManager.GetString("DefaultScreenBackground", resourceCulture); }
        }

        public static string DefaultUsers
        {
            get { return ResourceManager.GetString("DefaultUsers", resourceCulture); }
        }

        public static string Delete
        {
            get { return ResourceManager.GetString("Delete", resourceCulture); }
        }

        public static string DeleteRight
        {
            get { return ResourceManager.GetString("DeleteRight", resourceCulture); }
        }

        public static string DeleteUsers
        {
            get { return ResourceManager.GetString("DeleteUsers", resourceCulture); }
        }

        public static string Description
        {
            get { return ResourceManager.GetString("Description", resourceCulture); }
        }

        public static string DesignRights
        {
            get { return ResourceManager.GetString("DesignRights", resourceCulture); }
        }

        public static string DesignSecured
        {
            get { return ResourceManager.GetString("DesignSecured", resourceCulture); }
        }

        public static string DesignTime
        {
            get { return ResourceManager.GetString("DesignTime", resourceCulture); }
        }

        public static string Disabled
        {
            get { return ResourceManager.GetString("Disabled", resourceCulture); }
        }

        public static string Display
        {
            get { return ResourceManager.GetString("Display", resourceCulture); }
        }

        public static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        public static string Ethernet
        {
            get { return ResourceManager.GetString("Ethernet", resourceCulture); }
        }

        public static string False
        {
            get { return ResourceManager.GetString("False", resourceCulture); }
        }

        public static string GeneralDeleteControllersMessage
        {
            get { return ResourceManager.GetString("GeneralDeleteControllersMessage", resourceCulture); }
        }

        public static string GeneralDeleteSlotsMessage
        {
            get { return ResourceManager.GetString("GeneralDeleteSlotsMessage", resourceCulture); }
        }

        public static string IdleTimeout
        {
            get { return ResourceManager.GetString("IdleTimeout", resourceCulture); }
        }

        public static string InputDevices
        {
            get { return ResourceManager.GetString("InputDevices", resourceCulture); }
        }

        public static string InvalidStringLengthLargerThanMaxMessage
        {
            get { return ResourceManager.GetString("InvalidStringLengthLargerThanMaxMessage", resourceCulture); }
        }

        public static string InvalidStringLengthSmallerThanMinMessage
        {
            get { return ResourceManager.GetString("InvalidStringLengthSmallerThanMinMessage", resourceCulture); }
        }

        public static string InvlidWholeNumberMessage
        {
            get { return ResourceManager.GetString("InvlidWholeNumberMessage", resourceCulture); }
        }

        public static string KeyRepeatDelay
        {
            get { return ResourceManager.GetString("KeyRepeatDelay", resourceCulture); }
        }

        public static string KeyRepeatRate
        {
            get { return ResourceManager.GetString("KeyRepeatRate", resourceCulture); }
        }

        public static string Languages
        {
            get { return ResourceManager.GetString("Languages", resourceCulture); }
        }

        public static string Location
        {
            get { return ResourceManager.GetString("Location", resourceCulture); }
        }

        public static string LongDate
        {
            get { return ResourceManager.GetString("LongDate", resourceCulture); }
        }

        public static string MaskedPassword
        {
            get { return ResourceManager.GetString("MaskedPassword", resourceCulture); }
        }

        public static string MaxNodeSmallerThanControllerAddressMessage
        {
            get { return ResourceManager.GetString("MaxNodeSmallerThanControllerAddressMessage", resourceCulture); }
        }

        public static string MaxNodeSmallerThanStationAddresMessages
        {
            get { return ResourceManager.GetString("MaxNodeSmallerThanStationAddresMessages", resourceCulture); }
        }

        public static string MinimumOneControllerMessage
        {
            get { return ResourceManager.GetString("MinimumOneControllerMessage", resourceCulture); }
        }

        public static string Minutes
        {
            get { return ResourceManager.GetString("Minutes", resourceCulture); }
        }

        public static string Minutes10
        {
            get { return ResourceManager.GetString("Minutes10", resourceCulture); }
        }

        public static string Minutes15
        {
            get { return ResourceManager.GetString("Minutes15", resourceCulture); }
        }

        public static string Minutes20
        {
            get { return ResourceManager.GetString("Minutes20", resourceCulture); }
        }

        public static string Minutes25
        {
            get { return ResourceManager.GetString("Minutes25", resourceCulture); }
        }

        public static string Minutes30
        {
            get { return ResourceManager.GetString("Minutes30", resourceCulture); }
        }

        public static string Minutes5
        {
            get { return ResourceManager.GetString("Minutes5", resourceCulture); }
        }

        public static string Negative
        {
            get { return ResourceManager.GetString("Negative", resourceCulture); }
        }

        public static string Number
        {
            get { return ResourceManager.GetString("Number", resourceCulture); }
        }

        public static string NumericKeypad
        {
            get { return ResourceManager.GetString("NumericKeypad", resourceCulture); }
        }

        public static string PasswordAndConfirmPasswordNotMatch
        {
            get { return ResourceManager.GetString("PasswordAndConfirmPasswordNotMatch", resourceCulture); }
        }

        public static string PasswordModifiable
        {
            get { return ResourceManager.GetString("PasswordModifiable", resourceCulture); }
        }

        public static string PasswordReset
        {
            get { return ResourceManager.GetString("PasswordReset", resourceCulture); }
        }

        public static string PwdUserNameType
        {
            get { return ResourceManager.GetString("PwdUserNameType", resourceCulture); }
        }

        public static string ResetPasswordFailed
        {
            get { return ResourceManager.GetString("ResetPasswordFailed", resourceCulture); }
        }

        public static string RunTime
        {
            get { return ResourceManager.GetString("RunTime", resourceCulture); }
        }

        public static string Sample
        {
            get { return ResourceManager.GetString("Sample", resourceCulture); }
        }

        public static string ScreenInputSettings
        {
            get { return ResourceManager.GetString("ScreenInputSettings", resourceCulture); }
        }

        public static string ScreenSaverMode
        {
            get { return ResourceManager.GetString("ScreenSaverMode", resourceCulture); }
        }

        public static string ScreenSaverTimeout
        {
            get { return ResourceManager.GetString("ScreenSaverTimeout", resourceCulture); }
        }

        public static string ScreenSettings
        {
            get { return ResourceManager.GetString("ScreenSettings", resourceCulture); }
        }

        public static string ScreensPage
        {
            get { return ResourceManager.GetString("ScreensPage", resourceCulture); }
        }

        public static string SelectRowsBeforeDeleteMessage
        {
            get { return ResourceManager.GetString("SelectRowsBeforeDeleteMessage", resourceCulture); }
        }

        public static string Serial
        {
            get { return ResourceManager.GetString("Serial", resourceCulture); }
        }

        public static string SetTerminalOnFirstLoad
        {
            get { return ResourceManager.GetString("SetTerminalOnFirstLoad", resourceCulture); }
        }

        public static string Settings
        {
            get { return ResourceManager.GetString("Settings", resourceCulture); }
        }

        public static string ShortDate
        {
            get { return ResourceManager.GetString("ShortDate", resourceCulture); }
        }

        public static string ShortDateSeparator
        {
            get { return ResourceManager.GetString("ShortDateSeparator", resourceCulture); }
        }

        public static string StationAddressConflictControllerAddressMessage
        {
            get { return ResourceManager.GetString("StationAddressConflictControllerAddressMessage", resourceCulture); }
        }

        public static string StationAddressLargerThanMaxNodeMessage
        {
            get { return ResourceManager.GetString("StationAddressLargerThanMaxNodeMessage", resourceCulture); }
        }

        public static string TextID
        {
            get { return ResourceManager.GetString("TextID", resourceCulture); }
        }

        public static string ThousandsGrouping
        {
            get { return ResourceManager.GetString("ThousandsGrouping", resourceCulture); }
        }

        public static string ThousandsSeparator
        {
            get { return ResourceManager.GetString("ThousandsSeparator", resourceCulture); }
        }

        public static string Time
        {
            get { return ResourceManager.GetString("Time", resourceCulture); }
        }

        public static string TimeSeparator
        {
            get { return ResourceManager.GetString("TimeSeparator", resourceCulture); }
        }

        public static string True
        {
            get { return ResourceManager.GetString("True", resourceCulture); }
        }

        public static string UseEthernetEncapsulation
        {
            get { return ResourceManager.GetString("UseEthernetEncapsulation", resourceCulture); }
        }

        public static string User
        {
            get { return ResourceManager.GetString("User", resourceCulture); }
        }

        public static string UserAccount
        {
            get { return ResourceManager.GetString("UserAccount", resourceCulture); }
        }

        public static string UsernameAlreadyExist
        {
            get { return ResourceManager.GetString("UsernameAlreadyExist", resourceCulture); }
        }

        public static string UsernameCanNotBeBlank
        {
            get { return ResourceManager.GetString("UsernameCanNotBeBlank", resourceCulture); }
        }

        public static string ValidationWarning
        {
            get { return ResourceManager.GetString("ValidationWarning", resourceCulture); }
        }

        public static string ValueMustUniqueMessage
        {
            get { return ResourceManager.GetString("ValueMustUniqueMessage", resourceCulture); }
        }

        public static string Warning
        {
            get { return ResourceManager.GetString("Warning", resourceCulture); }
        }

        public static string _addControllerButton
        {
            get { return ResourceManager.GetString("_addControllerButton", resourceCulture); }
        }

        public static string _buttonEtherEncaps
        {
            get { return ResourceManager.GetString("_buttonEtherEncaps", resourceCulture); }
        }

        public static string _controllerLabel
        {
            get { return ResourceManager.GetString("_controllerLabel", resourceCulture); }
        }

        public static string _deleteControllersButton
        {
            get { return ResourceManager.GetString("_deleteControllersButton", resourceCulture); }
        }

        public static string _promptMessageLabel
        {
            get { return ResourceManager.GetString("_promptMessageLabel", resourceCulture); }
        }

        public static string _settingTitleLabel
        {
            get { return ResourceManager.GetString("_settingTitleLabel", resourceCulture); }
        }

        public static string _writeOptiButton
        {
            get { return ResourceManager.GetString("_writeOptiButton", resourceCulture); }
        }
    }
}
