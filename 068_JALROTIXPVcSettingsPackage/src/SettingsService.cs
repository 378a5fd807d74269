/*
 * Implements the settings service that other packages reach through ISettingsService. It opens and
 * hides the settings and screen settings tool windows, runs the user authentication dialog, pushes
 * communication settings to the runtime, answers controller queries from the communication JSON,
 * and assembles data for reports. The config-reading methods all start the same way: they take the
 * JSON text held by CommsConfigWriter and fall back to CommsConfigReader's copy fetched from the
 * runtime only when that text is empty. The by-name lookups then walk the device array and stop at
 * the first device whose unquoted Name matches, and every out value is set to a default first, so
 * a missing config or an unmatched name returns those defaults. CommsConfigWriter's dirty flag is
 * shared state: IsCommsModified reads it, and in this class only a successful SaveCommsToRuntime
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;
using JALROTIX.PVcReportViewerLibrary;
using System.Data;
using Newtonsoft.Json.Linq;
using JALROTIX.PVcValidationLibrary;
using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.CommonLibrary.Runtime.LocaleManager;
using JALROTIX.CommonLibrary.Runtime.SecurityManager;
using JALROTIX.PVcPrjOrgPackage;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcSettingsPackage.Communication;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using System.Windows;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Class which implements settings service
    /// for this package
    /// </summary>
    public class SettingsService : ISettingsService, SSettingsService
    {
        /// <summary>
        /// Owning package, used only to find or create this package's tool windows; it is set once
        /// in the constructor and never replaced.
        /// </summary>
        private PVcSettingsPackagePackage m_Package;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="package">Reference to settings package</param>
        public SettingsService(PVcSettingsPackagePackage package)
        {
            // The package must be non-null, because every window and report method calls
            // FindToolWindow on it.
            m_Package = package;
        }

        /// <summary>
        /// Opens the settings editor tool window
        /// </summary>
        void ISettingsService.OpenSettings()
        {
            // Get the instance number 0 of SettingsToolWindow, if it does not exist create it
            SettingsToolWindow window = m_Package.FindToolWindow(typeof(SettingsToolWindow), 0, true) as SettingsToolWindow;
            // FindToolWindow is called with create set to true, so a null result or a pane without
            // a frame means the window could not be built; that case is reported as
            // NotSupportedException with the localized CanNotCreateWindow text instead of going on
            // with a null frame.
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            // The pane exposes Frame as object, so it is cast to IVsWindowFrame to reach Show;
            // ThrowOnFailure below turns a failing HRESULT from Show into an exception.
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;

            // Bring the tool window to the front and give it focus.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());

            // Track selection of the project
            IPVcPrjOrgService prjOrgService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // The project organizer service is optional: when it is not registered the window
            // still opens and shows, only without node selection tracking.
            if (prjOrgService != null)
            {
                IVsHierarchy hierarchy = null;
                uint nNodeId = 0;
                // The settings window follows the runtime project hierarchy; OpenScreenSettings
                // asks for the memory project hierarchy instead, which together with the window
                // type is the only difference between the two open methods.
                prjOrgService.GetNodeHierarchy(PVcNodeHierarchy.RuntimeProjectHierarchy, out hierarchy, out nNodeId);
                // Tracking starts after Show succeeded, so the window is already visible when it
                // begins following the node; the hierarchy and node id are passed on exactly as
                // GetNodeHierarchy returned them.
                window.TrackNodeSelection(hierarchy, nNodeId);
            }
        }

        /// <summary>
        /// Opens the screen settings tool window
        /// </summary>
        void ISettingsService.OpenScreenSettings()
        {
            // Get the instance number 0 of ScreenSettingsToolWindow, if it does not exist create it
            ScreenSettingsToolWindow window = m_Package.FindToolWindow(typeof(ScreenSettingsToolWindow), 0, true) as ScreenSettingsToolWindow;
            // Same creation rule as OpenSettings: with create true, a null pane or frame means the
            // screen settings window could not be built.
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            // Cast needed because the pane's Frame is typed as object.
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;

            // Bring the tool window to the front and give it focus.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());


            // Track selection of the project
            IPVcPrjOrgService prjOrgService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (prjOrgService != null)
            {
                IVsHierarchy hierarchy = null;
                uint nNodeId = 0;
                // Screen settings track the memory project node rather than the runtime one used
                // by the settings window.
                prjOrgService.GetNodeHierarchy(PVcNodeHierarchy.MemoryProjectHierarchy, out hierarchy, out nNodeId);
                window.TrackNodeSelection(hierarchy, nNodeId);
            }
        }

        /// <summary>
        /// Closes the screen settings tool window
        /// </summary>
        void ISettingsService.CloseScreenSettings()
        {
            // Passing false for create means closing never builds a window that was not open; when
            // no instance exists the method does nothing.
            ToolWindowPane m_ScreenSettingsToolWindow = m_Package.FindToolWindow(typeof(ScreenSettingsToolWindow), 0, false);
            if (m_ScreenSettingsToolWindow != null)
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)m_ScreenSettingsToolWindow.Frame;
                // Hide only hides the frame, so the pane instance survives and a later
                // OpenScreenSettings gets the same instance back from FindToolWindow.
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Hide());
            }
        }

        /// <summary>
        /// Closes the settings tool window
        /// </summary>
        void ISettingsService.CloseSettings()
        {
            // As in CloseScreenSettings, create is false so a window that was never opened is not
            // created just to be hidden.
            ToolWindowPane m_SettingsToolWindow = m_Package.FindToolWindow(typeof(SettingsToolWindow), 0, false);
            if (m_SettingsToolWindow != null)
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)m_SettingsToolWindow.Frame;
                // The frame is hidden before the editor references are released below, so the
                // editors are no longer visible when their fields are cleared.
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Hide());

                // Set the SettingsPane references to null after closing settings tool.
                SettingsContainerWPF settingsContainer = m_SettingsToolWindow.Window as SettingsContainerWPF;
                // The pane's content is cast with as, so if it is not a SettingsContainerWPF the
                // editor fields are left untouched.
                if (settingsContainer != null)
                {
                    // The home page is used without a null check; the container must already hold
                    // m_SettingsHomePageWPF when CloseSettings runs.
                    SettingsHomePageWPF settingsHomePageWPF = settingsContainer.m_SettingsHomePageWPF;
                    // Only these four editor fields are cleared; the home page and the container
                    // themselves stay attached to the hidden pane.
                    settingsHomePageWPF.m_CommunicationEditorWPF = null;
                    settingsHomePageWPF.m_LanguagesEditorWPF = null;
                    settingsHomePageWPF.m_AdvancedSettingsEditorWPF = null;
                    settingsHomePageWPF.m_SecurityEditorWPF = null;
                }
            }
        }

        /// <summary>
        /// Authenticates the user and returns true if the user is authenticated.
        /// </summary>
        /// <param name="appId">Application ID</param>
        /// <returns>True/False</returns>
        bool ISettingsService.Authenticate(int appId)
        {
            // Stays false on every path except a dialog that closes with DialogResult.OK, so a
            // missing security service counts as not authenticated.
            bool authenticated = false;
            // The bridge service object is asked for the security manager interface with as; a
            // provider that does not implement IPVcSecurityManager yields null and no dialog is
            // shown.
            IPVcSecurityManager securitymanager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager;
            if (null != securitymanager)
            {
                // The dialog receives the security manager and the application id; this method
                // only reads how the dialog was closed.
                Security.AuthenticateUserDialog AuthenticateUserDialog = new Security.AuthenticateUserDialog(securitymanager, appId);
                if (AuthenticateUserDialog.ShowDialog() == DialogResult.OK)
                {
                    authenticated = true;
                }
                // Dispose is called explicitly because a Windows Forms dialog shown with
                // ShowDialog is hidden, not disposed, when it closes.
                AuthenticateUserDialog.Dispose();
            }
            return authenticated;
        }

        /// <summary>
        /// Initializes default communication for the driver key
        /// </summary>
        /// <param name="driverKey">Driver Key</param>
        void ISettingsService.InitializeDefaultComms(string driverKey)
        {
            // Builds the default communication config for the given driver key inside
            // CommsConfigWriter, then pushes it straight to the runtime.
            CommsConfigWriter.InitializeCommsConfig(driverKey);
            // The interface members are implemented explicitly, so SaveCommsToRuntime can only be
            // called through an ISettingsService reference to this object.
            ISettingsService settingsService = this;
            // The bool result is ignored here; when the runtime write fails, this call leaves the
            // writer's dirty flag as it was.
            settingsService.SaveCommsToRuntime();
        }

        /// <summary>
        /// Checks if comms data is modified.
        /// </summary>
        /// <returns>True/False</returns>
        bool ISettingsService.IsCommsModified()
        {
            // Reads the writer's flag directly; SaveCommsToRuntime resets it to false after a
            // confirmed write, and nothing in this class sets it to true.
            return CommsConfigWriter.IsConfigDirtyChanged;
        }

        /// <summary>
        /// Saves comms settings to runtime 
        /// </summary>
        bool ISettingsService.SaveCommsToRuntime()
        {
            // Returns false both when the communication manager is unavailable and when
            // SetCommunicationSetting reports failure, so callers cannot tell the two cases apart.
            bool commsDataWritten = false;
            // The same bridge service used for security and locale, here asked for the
            // communication manager interface.
            JALROTIX.PVcBridgePackage.Interfaces.IPVcCommunicationManager commsManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcBridgeServices)) as JALROTIX.PVcBridgePackage.Interfaces.IPVcCommunicationManager;
            if (null != commsManager)
            {
                //Add special properties in config.
                CommsConfigWriter.UpdateSpecialPropertiesBeforeSave();
                // Sends the writer's current JSON text after the special properties were added;
                // reversing the two steps would send the config without them.
                commsDataWritten = commsManager.SetCommunicationSetting(CommsConfigWriter.CurCommsconfig);
                if (commsDataWritten)
                {
                    // The flag is cleared only after a confirmed write, so a failed save leaves
                    // IsCommsModified returning true and the changes pending.
                    CommsConfigWriter.IsConfigDirtyChanged = false;
                }
            }
            return commsDataWritten;
        }

        /// <summary>
        /// Returns the driver key of the current protocol.
        /// </summary>
        /// <param name="currentProtocol">Current protocol.</param>
        void ISettingsService.GetCurrentProtocol(out string currentProtocol)
        {
            // Empty string is the result when no config is available or it has no driver key
            // property.
            currentProtocol = string.Empty;

            // Prefers the config held by CommsConfigWriter; because of the && short-circuit,
            // GetCommsConfigFromRuntime is called only when that text is null or empty.
            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                // The reader's copy is used only when the runtime fetch reported success;
                // otherwise commsconfig stays empty and so does the result.
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            // Any config text that reaches here is parsed; JObject.Parse throws
            // JsonReaderException on text that is not a JSON object, and nothing in this method
            // catches it.
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                // Property returns null when the top-level object has no property of that name,
                // which leaves the result empty.
                JProperty protocolProperties = commsJObj.Property("KepwareDriverKey");
                if (protocolProperties != null)
                {
                    currentProtocol = protocolProperties.Value.ToString();
                    // When the text contains a double quote, the first and last characters are
                    // both removed; for example the four characters "M1" with surrounding quotes
                    // become M1.
                    if (currentProtocol.Contains(@""""))
                    {
                        currentProtocol = currentProtocol.Remove(0, 1);
                        currentProtocol = currentProtocol.Remove(currentProtocol.Length - 1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the names of the configured controllers.
        /// </summary>
        /// <param name="currentControllers">Controller names.</param>
        void ISettingsService.GetCurrentControllerList(out List<string> currentControllers)
        {
            // Starts empty and stays empty when no config is found; names are collected in device
            // array order.
            currentControllers = new List<string>();

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                // A null device array is replaced by an empty one below, so the loop simply runs
                // zero times.
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        // Each device entry must hold a Device object with a Name; if Device is
                        // missing, the second lookup is applied to null and throws.
                        JToken controllerName = token["Device"]["Name"];
                        string name = controllerName.ToString();
                        // Names are unquoted with the same helper in every lookup, so names
                        // collected here compare equal to those matched by the by-name methods.
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);
                        // Duplicates are kept: two devices with the same name give two identical
                        // entries.
                        currentControllers.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Given a controller, returns the controller type.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="controllerType">Controller type.</param>
        void ISettingsService.GetControllerTypeFromName(string controllerName, out string controllerType)
        {
            // Stays empty when there is no config or no device with the requested name.
            controllerType = string.Empty;

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        JToken controllerNameToken = token["Device"]["Name"];
                        string name = controllerNameToken.ToString();
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);

                        // string.Equals is an ordinal, case-sensitive comparison; a null
                        // controllerName never matches, and the break below makes the first
                        // matching device win.
                        if (name.Equals(controllerName))
                        {
                            // The type is read from Device.ModelInfo.Model, so a matching device
                            // must carry ModelInfo.
                            JToken controllerTypeToken = token["Device"]["ModelInfo"]["Model"];
                            controllerType = controllerTypeToken.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref controllerType);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first controller from the list of controllers.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        void ISettingsService.GetDefaultControllerName(out string controllerName)
        {
            // Empty result when there is no config or the device array is missing or empty.
            controllerName = string.Empty;

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                // Index 0 is taken only when the array exists and has at least one entry, so an
                // empty list yields no token instead of an index exception.
                JToken token = (devicesJArr != null && devicesJArr.Count > 0) ? devicesJArr[0] : null;
                if (token != null)
                {
                    JToken controllerNameToken = token["Device"]["Name"];

                    string strName = controllerNameToken.ToString();
                    CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strName);
                    // Position alone decides the default: it is whichever device comes first in
                    // the config array.
                    controllerName = strName;
                }
            }
        }

        /// <summary>
        /// Given a controller, returns the addressing rules.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="bAddressZeroBased">Is address 0 based?</param>
        /// <param name="bBitZeroBased">Is bit address 0 based?</param>
        void ISettingsService.GetModbusSerialAddressingRules(string controllerName, out bool bAddressZeroBased, out bool bBitZeroBased)
        {
            // Both flags default to true and keep that value when there is no config or no device
            // matches.
            bAddressZeroBased = true;
            bBitZeroBased = true;


            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        JToken controllerNameToken = token["Device"]["Name"];
                        string name = controllerNameToken.ToString();
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);

                        if (name.Equals(controllerName))
                        {
                            // Serial and Ethernet rules are read from the
                            // CustomDeviceProperties.Settings section, while the unsolicited rules
                            // come from the Memory section.
                            JToken bAddressBased = token["Device"]["CustomDeviceProperties"]["Settings"]["ZeroBasedAddressing"];
                            string strAddressZeroBased = bAddressBased.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strAddressZeroBased);

                            // Convert.ToBoolean accepts True or False in any letter case and
                            // throws FormatException on other text such as 1 or 0.
                            bAddressZeroBased = Convert.ToBoolean(strAddressZeroBased);

                            JToken bBitBased = token["Device"]["CustomDeviceProperties"]["Settings"]["ZeroBasedBitAddressingRegisters"];
                            string strBitBased = bBitBased.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strBitBased);

                            // The bit flag is converted separately, so a device may report
                            // zero-based registers with one-based bits or the reverse.
                            bBitZeroBased = Convert.ToBoolean(strBitBased);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given a controller, returns the addressing rules.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="bAddressZeroBased">Is address 0 based?</param>
        /// <param name="bBitZeroBased">Is bit address 0 based?</param>
        /// <param name="controllerAddress">Controller address.</param>
        void ISettingsService.GetModbusEthernetAddressingRules(string controllerName, out bool bAddressZeroBased, out bool bBitZeroBased, out string controllerAddress)
        {
            // All three outputs keep these defaults when there is no config or no device matches;
            // the address then stays empty.
            bAddressZeroBased = true;
            bBitZeroBased = true;
            controllerAddress = string.Empty;

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        JToken controllerNameToken = token["Device"]["Name"];
                        string name = controllerNameToken.ToString();
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);

                        if (name.Equals(controllerName))
                        {
                            // GetControllerAddress is reached through the interface and re-reads
                            // and re-parses the config, repeating the same name search to fill
                            // controllerAddress from Device.ID.
                            ISettingsService settingsService = this;
                            settingsService.GetControllerAddress(controllerName, out controllerAddress);

                            JToken bAddressBased = token["Device"]["CustomDeviceProperties"]["Settings"]["ZeroBasedAddressing"];
                            string strAddressZeroBased = bAddressBased.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strAddressZeroBased);

                            // The flags follow the same Settings section and Boolean parsing as
                            // the serial lookup.
                            bAddressZeroBased = Convert.ToBoolean(strAddressZeroBased);

                            JToken bBitBased = token["Device"]["CustomDeviceProperties"]["Settings"]["ZeroBasedBitAddressingRegisters"];
                            string strBitBased = bBitBased.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strBitBased);

                            bBitZeroBased = Convert.ToBoolean(strBitBased);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given a controller, returns the access limits for unsolicited addresses.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="bAddressZeroBased">Is address 0 based?</param>
        /// <param name="maxAddress">Max address.</param>
        void ISettingsService.GetModbusUnsolicitedAddressingRules(string controllerName, out int maxAddress, out bool bAddressZeroBased)
        {
            // Defaults kept when nothing matches: maxAddress 65536 and zero-based addressing true.
            maxAddress = 65536;
            bAddressZeroBased = true;


            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        JToken controllerNameToken = token["Device"]["Name"];
                        string name = controllerNameToken.ToString();
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);

                        if (name.Equals(controllerName))
                        {
                            // Unlike the serial and Ethernet lookups, this reads
                            // ZeroBasedAddressing from the Memory section, not Settings.
                            JToken bAddressBased = token["Device"]["CustomDeviceProperties"]["Memory"]["ZeroBasedAddressing"];
                            string strAddressZeroBased = bAddressBased.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strAddressZeroBased);

                            bAddressZeroBased = Convert.ToBoolean(strAddressZeroBased);
                            
                            JToken userAllowAddresses = token["Device"]["CustomDeviceProperties"]["Memory"]["AllowAddresses"];
                            string strAllowAddressed = userAllowAddresses.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strAllowAddressed);

                            // AllowAddresses must be decimal integer text: "1000" gives 1000,
                            // while other text throws FormatException and values past
                            // Int32.MaxValue throw OverflowException.
                            maxAddress = Convert.ToInt32(strAllowAddressed);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given a controller, returns the controller address.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="controllerAddress">Controller address.</param>
        void ISettingsService.GetControllerAddress(string controllerName, out string controllerAddress)
        {
            // Stays empty when there is no config or no device matches.
            controllerAddress = string.Empty;

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        JToken controllerNameToken = token["Device"]["Name"];
                        string name = controllerNameToken.ToString();
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);

                        if (name.Equals(controllerName))
                        {
                            // The address is the device's ID field, read into the reused token
                            // variable; a numeric ID of 5 comes back as the string 5.
                            controllerNameToken = token["Device"]["ID"];
                            controllerAddress = controllerNameToken.ToString();
                            CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref controllerAddress);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given a controller, returns the slot configuration data.
        /// </summary>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="listSlotConfigData">Slot config data.</param>
        void ISettingsService.GetSLCSlotConfigData(string controllerName, out List<SLCSlotConfigData> listSlotConfigData)
        {
            // Returns an empty list when there is no config, no matching controller, or no module
            // list.
            listSlotConfigData = new List<SLCSlotConfigData>();

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }
            if (!string.IsNullOrEmpty(commsconfig))
            {
                JObject commsJObj = JObject.Parse(commsconfig);
                JArray devicesJArr = CommsConfigReader.GetJArrayOfDevices(commsJObj);
                foreach (JToken token in devicesJArr ?? new JArray())
                {
                    if (token != null)
                    {
                        JToken controllerNameToken = token["Device"]["Name"];
                        string name = controllerNameToken.ToString();
                        CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref name);

                        if (name.Equals(controllerName))
                        {
                            // The module list normally sits directly under CustomDeviceProperties.
                            JToken devSlotConfigData = token["Device"]["CustomDeviceProperties"]["SLCModuleList"];
                            
                            //For Add-on Profile
                            if (devSlotConfigData == null && token["Device"]["CustomDeviceProperties"]["Gateway"] != null)
                            {
                                // A device with a Gateway object but no direct module list is read
                                // from Gateway.SLCModuleList instead.
                                devSlotConfigData = token["Device"]["CustomDeviceProperties"]["Gateway"]["SLCModuleList"];
                            }

                            // A missing list and one without entries both end the search with an
                            // empty result; the break also ends the device loop, so a later device
                            // with the same name is never examined.
                            if ((devSlotConfigData == null) || (!(devSlotConfigData.HasValues)))
                            {
                                break;
                            }
                            // The cast throws InvalidCastException if SLCModuleList holds an
                            // object or value instead of an array.
                            JArray slotConfArray = (JArray)devSlotConfigData;

                            string strVal = string.Empty;
                            SLCSlotConfigData slotConfig;

                            // One SLCSlotConfigData per array element in array order; for example
                            // Slot "3", InputWords "8" and OutputWords "4" give 3, 8 and 4.
                            foreach (JToken config in slotConfArray)
                            {
                                strVal = string.Empty;
                                slotConfig = new SLCSlotConfigData();

                                // devSlotConfigData is reused as a scratch token for each field,
                                // which is why the loop iterates over slotConfArray rather than
                                // that variable; each module must carry an SLCModule object.
                                devSlotConfigData = config["SLCModule"]["Slot"];
                                strVal = devSlotConfigData.ToString();
                                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strVal);
                                // Each field is unquoted and parsed with Convert.ToInt32, so
                                // non-numeric text throws FormatException and aborts the whole
                                // list.
                                slotConfig.m_SlotNumber = Convert.ToInt32(strVal);

                                devSlotConfigData = config["SLCModule"]["InputWords"];
                                strVal = devSlotConfigData.ToString();
                                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strVal);
                                slotConfig.m_InputWords = Convert.ToInt32(strVal);

                                devSlotConfigData = config["SLCModule"]["OutputWords"];
                                strVal = devSlotConfigData.ToString();
                                CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref strVal);
                                slotConfig.m_OutputWords = Convert.ToInt32(strVal);
                                
                                listSlotConfigData.Add(slotConfig);
                            }
                            // Only the first device with the requested name is used.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the content for communication report.
        /// </summary>
        /// <param name="commsReportData">Communication comms report data.</param>
        /// <param name="pvcReportSettings">PVc report settings.</param>
        /// <param name="contReportSettings">Controller report settings.</param>
        void ISettingsService.GetCommsReportData(out CommsReportData commsReportData, ref ReportSettings pvcReportSettings, ref ReportSettings contReportSettings)
        {
            // Returned empty when the settings container cannot be reached.
            commsReportData = new CommsReportData();

            string commsconfig = CommsConfigWriter.CurCommsconfig;
            if ((string.IsNullOrEmpty(commsconfig)) && (CommsConfigReader.GetCommsConfigFromRuntime()))
            {
                commsconfig = CommsConfigReader.CurCommsConfig;
            }

            // Get the instance number 0 of SettingsToolWindow, if it does not exist create it
            ToolWindowPane m_settingsToolWindow = m_Package.FindToolWindow(typeof(SettingsToolWindow), 0, true);
            // With create true, the settings window is built even if it was never opened, so
            // report data can be produced without Show being called.
            if ((null == m_settingsToolWindow) || (null == m_settingsToolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            // Get the data from SettingsToolWindow
            SettingsContainerWPF settingsContainer = m_settingsToolWindow.Window as SettingsContainerWPF;
            // If the pane's content is not a SettingsContainerWPF, the report data stays empty.
            if (settingsContainer != null)
            {
                DataTable commonContSettingsDS;
                DataTable controllerSettingsDS;
                string Protocol = string.Empty;
                string sConnectionType = string.Empty;
                // The container supplies both data tables, the protocol and the connection type,
                // and receives both ReportSettings by reference, so whatever it adds to them
                // reaches the caller.
                settingsContainer.GetCommDataSets(out commonContSettingsDS, out controllerSettingsDS, out Protocol, out sConnectionType, ref pvcReportSettings, ref contReportSettings);
                commsReportData.PVcSettingsDS = commonContSettingsDS;
                commsReportData.ControllerSettingsDS = controllerSettingsDS;
                commsReportData.ConnectionType = sConnectionType;
                commsReportData.Protocol = Protocol;
            }
        }

        /// <summary>
        /// Gets the Language report data.
        /// </summary>
        /// <param name="strAppLang">Application language.</param>
        /// <param name="strStartupLang">Startup language.</param>
        /// <param name="langReportdata">Language report data.</param>
        void ISettingsService.GetLanguageReportData(out string strAppLang, out string strStartupLang, out List<LanguageReportData> langReportdata)
        {
            // All three outputs stay empty when the locale manager is unavailable.
            strAppLang = string.Empty;
            strStartupLang = string.Empty;
            langReportdata = new List<LanguageReportData>();

            // The same bridge service object, here asked for the locale manager interface.
            JALROTIX.PVcBridgePackage.Interfaces.IPVcLocaleManager localeManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcBridgeServices)) as JALROTIX.PVcBridgePackage.Interfaces.IPVcLocaleManager;
            PVcCommonLibrary.Designtime.Enumerations.EnumLanguage appLanguage = PVcCommonLibrary.Designtime.Enumerations.EnumLanguage.English;
            if (localeManager != null)
            {


                // Each converter turns one locale enumeration into its display string; they are
                // created once and reused for every language.
                LanguageEnumConverter languageEnumConv = new LanguageEnumConverter();
                DateSeparatorEnumConverter dateSepConv = new DateSeparatorEnumConverter();
                DecimalSeparatorEnumConverter decSepConv = new DecimalSeparatorEnumConverter();
                TimeSeparatorEnumConverter timeSepConv = new TimeSeparatorEnumConverter();
                ShortDateFormatEnumConverter shortDateFormatEnumConv = new ShortDateFormatEnumConverter();
                LongDateFormatEnumConverter longDateFormatEnumConv = new LongDateFormatEnumConverter();
                TimeFormatEnumConverter timeFormatEnumConv = new TimeFormatEnumConverter();
                ThousandsGroupingEnumConverter thousandGroupingConv = new ThousandsGroupingEnumConverter();
                ThousandsSeparatorEnumConverter thousandSepConv = new ThousandsSeparatorEnumConverter();
                NegOrderEnumConverter negOrderConv = new NegOrderEnumConverter();

                // appLanguage starts as English but is passed as out, so the value converted is
                // whatever GetApplicationLanguage sets.
                localeManager.GetApplicationLanguage(out appLanguage);
                strAppLang = languageEnumConv.ConvertTo(appLanguage, typeof(string)).ToString();

                PVcCommonLibrary.Designtime.Enumerations.EnumLanguage startupLanguage = PVcCommonLibrary.Designtime.Enumerations.EnumLanguage.English;
                localeManager.GetStartupLanguage(out startupLanguage);
                strStartupLang = languageEnumConv.ConvertTo(startupLanguage, typeof(string)).ToString();

                List<PVcCommonLibrary.Designtime.Enumerations.EnumLanguage> availableLangs = new List<PVcCommonLibrary.Designtime.Enumerations.EnumLanguage>();
                // The list created above is replaced through the out argument; the report then
                // gets one entry per language returned, in that order.
                localeManager.GetLocalePreferences(out availableLangs);

                foreach (PVcCommonLibrary.Designtime.Enumerations.EnumLanguage language in availableLangs)
                {
                    // A fresh LocalePreference is filled by reference for each language, so no
                    // field keeps a value from the previous language.
                    JALROTIX.CommonLibrary.Runtime.LocaleManager.LocalePreference localPreference = new JALROTIX.CommonLibrary.Runtime.LocaleManager.LocalePreference();
                    localeManager.GetLocalePreference(language, ref localPreference);

                    LanguageReportData langReportSingleLang = new LanguageReportData();
                    langReportSingleLang.Language = languageEnumConv.ConvertTo(language, typeof(string)).ToString();
                    langReportSingleLang.DateSeparator = dateSepConv.ConvertTo(localPreference.DateSeparator, typeof(string)).ToString();
                    langReportSingleLang.LongDateFormat = longDateFormatEnumConv.ConvertTo(localPreference.LongDateFormat, typeof(string)).ToString();
                    langReportSingleLang.NumDecimalSeparator = decSepConv.ConvertTo(localPreference.NumDecimalSeparator, typeof(string)).ToString();
                    langReportSingleLang.NumGrouping = thousandGroupingConv.ConvertTo(localPreference.NumGrouping, typeof(string)).ToString();
                    langReportSingleLang.NumNegativeOrder = negOrderConv.ConvertTo(localPreference.NumNegativeOrder, typeof(string)).ToString();
                    // NumSample is copied as is; every other field goes through its converter's
                    // ConvertTo to string.
                    langReportSingleLang.NumSample = localPreference.NumSample;
                    langReportSingleLang.NumThousandSeparator = thousandSepConv.ConvertTo(localPreference.NumThousandSeparator, typeof(string)).ToString();
                    langReportSingleLang.ShortDateFormat = shortDateFormatEnumConv.ConvertTo(localPreference.ShortDateFormat, typeof(string)).ToString();
                    langReportSingleLang.TimeFormat = timeFormatEnumConv.ConvertTo(localPreference.TimeFormat, typeof(string)).ToString();
                    langReportSingleLang.TimeSeparator = timeSepConv.ConvertTo(localPreference.TimeSeparator, typeof(string)).ToString();
                    langReportdata.Add(langReportSingleLang);
                }
            }
        }

        /// <summary>
        /// Gets the Settings report data.
        /// </summary>
        /// <param name="settingData">Settings report data.</param>
        void ISettingsService.GetSettingsReportData(out List<SettingsReportData> settingData)
        {
            // Returned empty when the container or the settings manager is unavailable.
            settingData = new List<SettingsReportData>();

            // Get the instance number 0 of SettingsToolWindow, if it does not exist create it
            ToolWindowPane m_settingsToolWindow = m_Package.FindToolWindow(typeof(SettingsToolWindow), 0, true);
            // As in the comms report, the window is created if needed but never shown.
            if ((null == m_settingsToolWindow) || (null == m_settingsToolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            // Get the data from SettingsToolWindow
            SettingsContainerWPF settingsContainer = m_settingsToolWindow.Window as SettingsContainerWPF;
            if (settingsContainer != null)
            {
                // The list is filled only when both the container and the settings manager are
                // present, even though the container's data is not read here.
                JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager settingsManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcBridgeServices)) as JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager;
                if (null != settingsManager)
                {
                    //Get settings values from bridge
                    DesigntimeSettings designSettings = new DesigntimeSettings();
                    ApplicationConfigService runtimeSettings = new ApplicationConfigService();

                    ColorConverter colorConv = new ColorConverter();
                    AlignmentEnumConverter textAlignConv = new AlignmentEnumConverter();
                    ScreenSaverModeEnumConverter screenSaverConv = new ScreenSaverModeEnumConverter();

                    // Both settings objects are filled by reference from the bridge before any row
                    // is built.
                    settingsManager.GetDesigntimeProperties(ref designSettings);
                    settingsManager.GetRuntimeProperties(ref runtimeSettings);

                    // The report is a fixed list of 21 rows; the array size, the loop bound and
                    // the indexed assignments below must change together.
                    SettingsReportData[] settingRowData = new SettingsReportData[21];

                    //Initialize array
                    for (int i = 0; i < 21; i++)
                    {
                        // Every slot is created first so the indexed assignments below never hit a
                        // null element.
                        settingRowData[i] = new SettingsReportData();
                    }

                    //DesignTime entries
                    settingRowData[0].Caption = PVcSettingsPkgStrRes.DesignTime;
                    // Captions form an outline by indentation: no indent for the design time and
                    // run time headings (rows 0 and 10), two spaces for groups (rows 1, 11, 13 and
                    // 18) and four for values; heading and group rows carry an empty value.
                    settingRowData[0].Value = "";

                    settingRowData[1].Caption = "  " + PVcSettingsPkgStrRes.ScreensPage;
                    settingRowData[1].Value = "";

                    settingRowData[2].Caption = "    " + PVcSettingsPkgStrRes.DefaultFontSize;
                    settingRowData[2].Value = designSettings.DefaultFontSize.ToString();

                    settingRowData[3].Caption = "    " + PVcSettingsPkgStrRes.DefaultScreenBackground;
                    // Colors go through ColorConverter to their string form rather than being
                    // shown with ToString.
                    settingRowData[3].Value = colorConv.ConvertTo(designSettings.DefaultScreenBackgroundColor, typeof(string)).ToString();

                    settingRowData[4].Caption = "    " + PVcSettingsPkgStrRes.DefaultFontName;
                    settingRowData[4].Value = designSettings.DefaultFontName;

                    settingRowData[5].Caption = "    " + PVcSettingsPkgStrRes.DefaultAlignment;
                    settingRowData[5].Value = textAlignConv.ConvertTo(designSettings.DefaultAlignment, typeof(string)).ToString();

                    settingRowData[6].Caption = "    " + PVcSettingsPkgStrRes.DefaultFontBold;
                    // Booleans are shown with the localized True and False resource strings.
                    settingRowData[6].Value = (designSettings.DefaultFontBold) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                    settingRowData[7].Caption = "    " + PVcSettingsPkgStrRes.DefaultFontItalic;
                    settingRowData[7].Value = (designSettings.DefaultFontItalic) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                    settingRowData[8].Caption = "    " + PVcSettingsPkgStrRes.DefaultFontUnderline;
                    settingRowData[8].Value = (designSettings.DefaultFontUnderline) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                    settingRowData[9].Caption = "    " + PVcSettingsPkgStrRes.DefaultFontColor;
                    settingRowData[9].Value = colorConv.ConvertTo(designSettings.DefaultFontColor, typeof(string)).ToString();

                    //Runtime entries
                    settingRowData[10].Caption = PVcSettingsPkgStrRes.RunTime;
                    settingRowData[10].Value = "";

                    settingRowData[11].Caption = "  " + PVcSettingsPkgStrRes.Common;
                    settingRowData[11].Value = "";

                    settingRowData[12].Caption = "    " + PVcSettingsPkgStrRes.SetTerminalOnFirstLoad;
                    settingRowData[12].Value = (runtimeSettings.IsSetTerminalOnFirstLoad) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                    settingRowData[13].Caption = "  " + PVcSettingsPkgStrRes.Display;
                    settingRowData[13].Value = "";

                    settingRowData[14].Caption = "    " + PVcSettingsPkgStrRes.Brightness;
                    // A value whose ToString gives an empty string is shown as the localized
                    // Default text; otherwise the text itself is used, so a brightness of 70 shows
                    // 70.
                    settingRowData[14].Value = (runtimeSettings.Brightness.ToString() == string.Empty) ? PVcSettingsPkgStrRes.Default : runtimeSettings.Brightness.ToString();

                    settingRowData[15].Caption = "    " + PVcSettingsPkgStrRes.Contrast;
                    settingRowData[15].Value = (runtimeSettings.Contrast.ToString() == string.Empty) ? PVcSettingsPkgStrRes.Default : runtimeSettings.Contrast.ToString();

                    settingRowData[16].Caption = "    " + PVcSettingsPkgStrRes.ScreenSaverMode;
                    // The screen saver mode is converted first, and an empty converted string also
                    // maps to Default.
                    string strScreenSaverMode = screenSaverConv.ConvertTo(runtimeSettings.ScreenSaverMode, typeof(string)).ToString();
                    settingRowData[16].Value = (strScreenSaverMode == string.Empty) ? PVcSettingsPkgStrRes.Default : strScreenSaverMode;

                    settingRowData[17].Caption = "    " + PVcSettingsPkgStrRes.ScreenSaverTimeout;
                    settingRowData[17].Value = (runtimeSettings.ScreenSaverTimeout.ToString() == string.Empty) ? PVcSettingsPkgStrRes.Default : runtimeSettings.ScreenSaverTimeout.ToString();

                    settingRowData[18].Caption = "  " + PVcSettingsPkgStrRes.InputDevices;
                    settingRowData[18].Value = "";

                    settingRowData[19].Caption = "    " + PVcSettingsPkgStrRes.KeyRepeatRate;
                    settingRowData[19].Value = (runtimeSettings.KeyRepeatRate.ToString() == string.Empty) ? PVcSettingsPkgStrRes.Default : runtimeSettings.KeyRepeatRate.ToString();

                    settingRowData[20].Caption = "    " + PVcSettingsPkgStrRes.KeyRepeatDelay;
                    settingRowData[20].Value = (runtimeSettings.KeyRepeatDelay.ToString() == string.Empty) ? PVcSettingsPkgStrRes.Default : runtimeSettings.KeyRepeatDelay.ToString();

                    //Add them to data based to send to reportviewer
                    settingData.AddRange(settingRowData);
                }
            }
        }

        /// <summary>
        /// Gets Security report data.
        /// </summary>
        /// <param name="securityData">Security data.</param>
        /// <param name="rightsTable">Rights table.</param>
        /// <param name="reportSettings">Report settings.</param>
        void ISettingsService.GetSecurityReportData(out List<SecurityReportData> securityData, out DataTable rightsTable, ref ReportSettings reportSettings)
        {
            // Both outputs stay empty when the container or the security manager is unavailable;
            // the rights table then has no columns.
            securityData = new List<SecurityReportData>();
            rightsTable = new DataTable();

            // Get the instance number 0 of SettingsToolWindow, if it does not exist create it
            ToolWindowPane m_settingsToolWindow = m_Package.FindToolWindow(typeof(SettingsToolWindow), 0, true);
            // The settings window is created if needed but not shown, as in the other report
            // methods.
            if ((null == m_settingsToolWindow) || (null == m_settingsToolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            // Get the data from SettingsToolWindow
            SettingsContainerWPF settingsContainer = m_settingsToolWindow.Window as SettingsContainerWPF;

            if (settingsContainer != null)
            {
                // The bridge service asked for the security manager, as in Authenticate.
                IPVcSecurityManager securityManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSecurityManager;
                if (null != securityManager)
                {
                    SecuritySession securitySession = new SecuritySession();
                    // The session is filled by reference and supplies the four summary values
                    // below.
                    securityManager.GetSecuritySession(ref securitySession);
                    //Set the security data

                    SecurityReportData[] securityRowData = new SecurityReportData[5];

                    // Five summary rows, a heading followed by four indented values; the array
                    // size, loop bound and assignments must stay in step.
                    for (int i = 0; i < 5; i++)
                    {
                        securityRowData[i] = new SecurityReportData();
                    }

                    securityRowData[0].Caption = PVcSettingsPkgStrRes.ScreenInputSettings;
                    securityRowData[0].Value = "";

                    securityRowData[1].Caption = "  " + PVcSettingsPkgStrRes.IdleTimeout;

                    string strIdleTimeout = PVcSettingsPkgStrRes.Disabled;
                    // A timeout of 0 is shown as Disabled; any other value is divided by 60000
                    // with integer division and labelled in minutes, so 150000 becomes 2 Minutes.
                    if (securitySession.SessionTimeout != 0)
                    {
                        strIdleTimeout = (securitySession.SessionTimeout / 60000).ToString() + " " + PVcSettingsPkgStrRes.Minutes;
                    }
                    securityRowData[1].Value = strIdleTimeout;

                    securityRowData[2].Caption = "  " + PVcSettingsPkgStrRes.MaskedPassword;
                    securityRowData[2].Value = (securitySession.MaskPasswordEntry) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                    securityRowData[3].Caption = "  " + PVcSettingsPkgStrRes.PwdUserNameType;
                    // PreferNumeric selects which keypad label is shown instead of a True or False
                    // text.
                    securityRowData[3].Value = (securitySession.PreferNumeric) ? PVcSettingsPkgStrRes.NumericKeypad : PVcSettingsPkgStrRes.AlphaNumericKeypad;

                    securityRowData[4].Caption = "  " + PVcSettingsPkgStrRes.DesignSecured;
                    securityRowData[4].Value = (securitySession.DesignEnvironmentSecure) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                    securityData.AddRange(securityRowData);

                    //Security rights
                    List<JALROTIX.PVcSettingsPackage.Security.VM.VMUser> userList = JALROTIX.PVcSettingsPackage.Security.VM.UserRightsVM.Users.ToList();
                    // Users and rights come from UserRightsVM's static state, not from the session
                    // read above, so the table reflects what that view model currently holds.
                    List<KeyValuePair<string, string>> rightsList = JALROTIX.PVcSettingsPackage.Security.VM.UserRightsVM.Rights;

                    //Create the columns
                    rightsTable.Columns.Add("User", typeof(string));
                    // Two fixed columns come first; for every column TextAlign, ColumnWidths and
                    // HeaderText each get one entry, keeping the three lists parallel to the table
                    // columns.
                    rightsTable.Columns.Add("PasswordModifiable", typeof(string));
                    reportSettings.TextAlign.Add("Left");
                    reportSettings.ColumnWidths.Add("1.125in");
                    reportSettings.HeaderText.Add(PVcSettingsPkgStrRes.User);

                    reportSettings.TextAlign.Add("Left");
                    reportSettings.ColumnWidths.Add("1.125in");
                    reportSettings.HeaderText.Add(PVcSettingsPkgStrRes.PasswordModifiable);


                    foreach (KeyValuePair<string, string> rightsColumns in rightsList)
                    {
                        // The right's Value names the column and its Key becomes the header; two
                        // rights with the same Value make Columns.Add throw
                        // DuplicateNameException.
                        rightsTable.Columns.Add(rightsColumns.Value, typeof(string));
                        reportSettings.HeaderText.Add(rightsColumns.Key);
                        reportSettings.TextAlign.Add("Left");
                        reportSettings.ColumnWidths.Add("1.125in");
                    }

                    //Add the rows
                    foreach (JALROTIX.PVcSettingsPackage.Security.VM.VMUser i in userList)
                    {
                        // One row per user, in the order UserRightsVM.Users yields them.
                        DataRow dtrow = rightsTable.NewRow();
                        dtrow["User"] = i.Name;
                        dtrow["PasswordModifiable"] = (i.PasswordModifiable) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;

                        foreach (KeyValuePair<string, string> rightsColumns in rightsList)
                        {
                            // Every user's Rights must answer for each right's Value; each flag is
                            // written as the localized True or False text.
                            dtrow[rightsColumns.Value] = (i.Rights[rightsColumns.Value]) ? PVcSettingsPkgStrRes.True : PVcSettingsPkgStrRes.False;
                        }

                        // The row is added only after all its columns are filled.
                        rightsTable.Rows.Add(dtrow);
                    }
                }
            }
        }
    }
}
