using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.IOFramework;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;
using SELDALOR.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Extension helpers that fill a plug-in slot's context menu and check whether a module may be
    /// placed in a slot. All outside data is reached through the proxy fields below, whose members
    /// are virtual so they can be overridden.
    /// </summary>
    public static class UPConfigPresenterExtensions
    {
        // 创建 Proxy 实例
        private static UPConfigPresenterTdbProxy _upConfigPresenterTdbProxy = new UPConfigPresenterTdbProxy();
        private static UPConfigPresenterInstanceProxy _upConfigPresenterInstanceProxy = new UPConfigPresenterInstanceProxy();
        private static UPConfigPresenterDeviceInfoProxy _upConfigPresenterDeviceInfoProxy = new UPConfigPresenterDeviceInfoProxy();
        private static UPConfigPresenterUPModuleConfigProxy _upConfigPresenterUpModuleConfigProxy = new UPConfigPresenterUPModuleConfigProxy();

        /// <summary>
        /// Generates a grouped menu for the given list of UPModules and adds it to the context menu.
        /// Show the UPModules such that items with same name but multiple revisions are represented by the lowest revision
        /// </summary>
        /// <param name="upModuleList">List of modules for which the menu items have to be generated</param>
        /// <param name="slot">Index of the slot for which context menu will be displayed</param>
        /// <param name="categoryName">The category the modules belong to</param>
        /// <param name="groupedMenu">The main menu where the category menu will be shown</param>
        private static void AddExpandableMenuItem(IList<IUPModule> upModuleList, int slot, string categoryName, ref List<ToolStripItem> groupedMenu)
        {
            // A null list or menu adds nothing and raises no error.
            if (upModuleList == null || groupedMenu == null)
            {
                return;
            }

            // Filter the list based on the catalog and product id
            IList<IUPModule> filteredList = FilterModules(upModuleList);

            // Create menus for the category
            List<ToolStripItem> menuItems = CreateMenuItems(slot, filteredList);

            // Add menu items by category mode independent of the number of available modules in the category
            if (menuItems.Count > 0)
            {
                // A category with no modules left after filtering adds no submenu.
                groupedMenu.Add(new ToolStripMenuItem(categoryName, null, menuItems.ToArray()));
            }
        }

        /// <summary>
        /// Creates the menus for the given module lists
        /// </summary>
        /// <param name="slot">Index of the slot for which context menu will be displayed</param>
        /// <param name="filterModules">List of filtered modules</param>
        /// <returns>List of generated tool strip menu items</returns>
        private static List<ToolStripItem> CreateMenuItems(int slot, IList<IUPModule> filterModules)
        {
            // 创建 ToolStripMenuItem 列表，并根据模块名称排序
            return filterModules.Select(
                ci => new ToolStripMenuItem(ci.Name, null,
                        new System.EventHandler(UPModuleCtxtMenu_Click), ci.Name) { Tag = CreateUPModuleChangedEventArgs(slot, ci) }).OrderBy
                        (mi => mi.Name).ToList<ToolStripItem>();
        }

        /// <summary>
        /// Filter module list to be displayed in the context menu based on VendorID and PhysicalID
        /// </summary>
        /// <param name="upModuleList">List of modules to be filtered</param>
        /// <returns>Filtered module list which ignores multiple revisions of the same module</returns>
        private static IList<IUPModule> FilterModules(IList<IUPModule> upModuleList)
        {
            // 使用字典来存储唯一模块，键为 "VendorID,PhysicalID"
            var uniqueModules = new Dictionary<string, IUPModule>();

            foreach (IUPModule module in upModuleList)
            {
                // The key joins both ids with a comma, so vendor 1 with physical 42 becomes
                // "1,42". Including the comma keeps pairs such as 1,12 and 11,2 from colliding.
                string key = string.Format("{0},{1}", module.VendorID, module.PhysicalID);

                if (uniqueModules.ContainsKey(key))
                {
                    IUPModule existingModule = uniqueModules[key];
                    // Keeps the lowest revision for each VendorID/PhysicalID pair. The stored
                    // entry is swapped only when it compares greater than the new one. For
                    // revisions 3 then 1, revision 1 is kept; for two equal revisions, the first
                    // one seen stays.
                    if (existingModule.ModuleRev.CompareTo(module.ModuleRev) > 0)
                    {
                        uniqueModules[key] = module;
                    }
                }
                else
                {
                    uniqueModules.Add(key, module);
                }
            }

            // Dictionary value order is not guaranteed, so the caller must not rely on this order.
            // CreateMenuItems sorts the items by name again.
            List<IUPModule> returnList = new List<IUPModule>();
            returnList.AddRange(uniqueModules.Values);

            return returnList;
        }

        /// <summary>
        /// Populates the ContextMenuStrip control with UPConfig menu item, based on the information of its host and UP slot.
        /// </summary>
        /// <param name="menu">Menu to be populated.</param>
        /// <param name="slot">Device slot of the corresponding sub node.</param>
        public static void PopulateWithUPCategories(this ContextMenuStrip menu, int slot)
        {
            Utility.VerifyParamNotNull(menu, "menu");
            List<ToolStripItem> groupedMenu = new List<ToolStripItem>();
            List<IUPModule> analogUPMsFromTdb;
            List<IUPModule> commsUPMsFromTDB;
            List<IUPModule> digitalUPMsFromTDB;
            List<IUPModule> otherUPMsFromTDB;
            // Catalog lists are already reduced to modules within their per-slot count limit.
            GroupModulesFromTdb(slot, out analogUPMsFromTdb, out commsUPMsFromTDB, out digitalUPMsFromTDB, out otherUPMsFromTDB);

            // when device is simulated, there is no IOframework data
            if (!DeviceInfo.Instance.Controller.IsSimulator())
            {
                //Get Module List for Current Device Context
                IEnumerable<IIOModule> displayedFrameworkModuleList = GetDisplayedUPMFrameworkModuleList(slot);
                // Framework modules are appended to the lists of catalog modules. Duplicates with
                // the same ids are merged later by FilterModules.
                GroupModulesFromIOFramework(slot, displayedFrameworkModuleList, analogUPMsFromTdb, digitalUPMsFromTDB, commsUPMsFromTDB, otherUPMsFromTDB);
            }
            // Categories appear in the order analog, communication, digital, specialty. Empty
            // categories are left out.
            AddExpandableMenuItemByGroupedModuleList(slot, analogUPMsFromTdb, groupedMenu, commsUPMsFromTDB, digitalUPMsFromTDB, otherUPMsFromTDB);

            //append Case - Delete current module since it is unknown
            var physicalId = _upConfigPresenterInstanceProxy.GetValue(UPConfigPresenter.Instance.PluginPhysicalIDProp, slot, 65535);
            // The Delete entry appears only for an occupied slot, and it always comes after the
            // categories.
            AppendDeleteMenuItem(slot, groupedMenu, physicalId);

            //Add Grouped Menu Strip to Context Menu
            menu.Items.Clear();
            
            // Disable the menu when the controller is online
            menu.Enabled = !ConnectedController.Instance.IsOnline;

            // The items replace any earlier content, because the strip was cleared above.
            menu.Items.AddRange(groupedMenu.ToArray());
        }
        /// <summary>
        /// Generates a grouped menu for the given list of UPModules and adds it to the context menu
        /// </summary>
        /// <returns>Generated tool strip menu items grouped by category of modules</returns>
        private static List<ToolStripItem> AddExpandableMenuItemByGroupedModuleList(int slot, List<IUPModule> analogUPMs, List<ToolStripItem> groupedMenu, 
            List<IUPModule> commsUPMs, List<IUPModule> digitalUPMs, List<IUPModule> otherUPMs)
        {
            AddExpandableMenuItem(
                SortMenuItemList(analogUPMs), 
                slot,
                PresentationAndUIRes.ModuleCategoryAnalogCaption, 
                ref groupedMenu);
            
            AddExpandableMenuItem(
                SortMenuItemList(commsUPMs),
                slot,
                PresentationAndUIRes.ModuleCategoryCommunicationCaption, 
                ref groupedMenu);
            
            AddExpandableMenuItem(
                SortMenuItemList(digitalUPMs),
                slot,
                PresentationAndUIRes.ModuleCategoryDigitalCaption, 
                ref groupedMenu);
            
            AddExpandableMenuItem(
                SortMenuItemList(otherUPMs),
                slot,
                PresentationAndUIRes.ModuleCategorySpecialtyCaption, 
                ref groupedMenu);

            return groupedMenu;
        }

        /// <summary>
        /// Groups modules from the IO Framework into appropriate categories
        /// </summary>
        /// <param name="slot">Index of the slot for which context menu will be displayed</param>
        /// <param name="displayedFrameworkModules">IO Modules from the IO Framework</param>
        /// <param name="analogUPMs">List of Analog modules</param>
        /// <param name="commsUPMs">List of Communications modules</param>
        /// <param name="digitalUPMs">List of Digital modules</param>
        /// <param name="otherUPMs">List of Specialty modules</param>
        private static void GroupModulesFromIOFramework(int slot, IEnumerable<IIOModule> displayedFrameworkModules, List<IUPModule> analogUPMs, List<IUPModule> digitalUPMs,
            List<IUPModule> commsUPMs, List<IUPModule> otherUPMs)
        {
            
            foreach (IIOModule moduleFromFW in displayedFrameworkModules)
            {
                string errMsg = string.Empty;

                if (_upConfigPresenterInstanceProxy.AllowAddOrReplacePlugin(false, moduleFromFW, slot, null, out errMsg))
                {
                    // The category flags are tested in a fixed order. A module with several flags
                    // goes only into the first match, with analog first, then digital, comms and
                    // specialty. A module with none of these flags is dropped.
                    if ((moduleFromFW.Category & Categories.UPAnalog) != 0)
                    {
                        analogUPMs.Add(_upConfigPresenterUpModuleConfigProxy.FormatUPModule(moduleFromFW));
                    }
                    else if ((moduleFromFW.Category & Categories.UPDigital) != 0)
                    {
                        digitalUPMs.Add(_upConfigPresenterUpModuleConfigProxy.FormatUPModule(moduleFromFW));
                    }
                    else if ((moduleFromFW.Category & Categories.UPComms) != 0)
                    {
                        commsUPMs.Add(_upConfigPresenterUpModuleConfigProxy.FormatUPModule(moduleFromFW));
                    }
                    else if ((moduleFromFW.Category & Categories.UPSpecialty) != 0)
                    {
                        otherUPMs.Add(_upConfigPresenterUpModuleConfigProxy.FormatUPModule(moduleFromFW));
                    }
                }
            }
        }

        /// <summary>
        /// Groups modules from the TDB into appropriate categories.
        /// </summary>
        /// <param name="slot">Index of the slot for which context menu will be displayed.</param>
        /// <param name="analogUPMs">Resultant list of Analog modules</param>
        /// <param name="commsUPMs">Resultant list of Communications modules</param>
        /// <param name="digitalUPMs">Resultant list of Digital modules</param>
        /// <param name="otherUPMs">Resultant list of Specialty modules</param>
        public static void GroupModulesFromTdb(int slot, out List<IUPModule> analogUPMs, out List<IUPModule> commsUPMs, out List<IUPModule> digitalUPMs, out List<IUPModule> otherUPMs)
        {
            analogUPMs = _upConfigPresenterTdbProxy.GetAnalogUPModules(slot);
            GenerateAvailableModuleList(analogUPMs, slot);

            commsUPMs = _upConfigPresenterTdbProxy.GetCommsUPModules(slot);
            GenerateAvailableModuleList(commsUPMs, slot);

            digitalUPMs = _upConfigPresenterTdbProxy.GetDigitalUPModules(slot);
            GenerateAvailableModuleList(digitalUPMs, slot);

            otherUPMs = _upConfigPresenterTdbProxy.GetSpecialtyUPModules(slot);
            GenerateAvailableModuleList(otherUPMs, slot);
        }

        /// <summary>
        /// Sort the given module list in alphabetical order based on the name
        /// </summary>
        /// <param name="upModuleList">Modules to be sorted on name</param>
        /// <returns>List of modules sorted in alphabetical order</returns>
        private static IList<IUPModule> SortMenuItemList(List<IUPModule> upModuleList)
        {
            // Sorts the caller's list in place, ignoring case, and returns that same list.
            upModuleList.Sort(delegate(IUPModule x, IUPModule y)
                {
                    return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                });
            return upModuleList;
        }

        /// <summary>
        /// Provides access to KAB module configurations via Universal IO framework
        /// </summary>
        /// <returns>Collection of currently displayed modules.</returns>
        private static IEnumerable<IIOModule> GetDisplayedUPMFrameworkModuleList(int slot)
        {
            var result = new List<IIOModule>();

            IList<IIOModule> allFrameworkModuleList =
                _upConfigPresenterInstanceProxy.IOModuleManager.QueryFrameworkModules(Categories.UP, slot);

            // A null framework result is treated as no modules.
            if (allFrameworkModuleList == null)
            {
                return result;
            }

            // Here we expect that all UPM modules are also "exclusive", so one can't be "displayed" ever at the same time.
            foreach (IIOModule module in allFrameworkModuleList)
            {
                // The slot is narrowed to ushort for the support query.
                if (_upConfigPresenterInstanceProxy.IOModuleManager.IsSupportedSlot(module.UpModuleID, module.VendorID, module.ProductType, module.ProductCode,
                    module.ModuleRevision, (ushort)slot))
                {
                    result.Add(module);
                }
            }

            return result;
        }

        public static bool IsCommsOrSpecialtyModule(string catalogName, int slot)
        {
            List<IUPModule> analogUPMs;
            List<IUPModule> commsUPMs;
            List<IUPModule> digitalUPMs;
            List<IUPModule> otherUPMs;
            GroupModulesFromTdb(slot, out analogUPMs, out commsUPMs, out digitalUPMs, out otherUPMs);

            foreach (IUPModule upModule in commsUPMs)
            {
                // Name matching is case-sensitive, and analog and digital modules always yield
                // false. The catalog lists are rebuilt and count-filtered on every call.
                if (upModule.Name.Equals(catalogName))
                {
                    return true;
                }
            }
            foreach (IUPModule upModule in otherUPMs)
            {
                if (upModule.Name.Equals(catalogName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Built once when the type is first used. It reads UPConfigPresenter.Instance at that
        /// time, and its Value becomes the Delete item's Name.
        /// </summary>
        internal static readonly IdentifiedValue deleteOption = new IdentifiedValue(UPConfigPresenter.Instance.PluginCatalogIDProp, string.Empty)
        {
            StringRepresentation = PresentationAndUIRes.PresentationAndUIDeleteCaption
        };

        /// <summary>
        /// Add the delete option to the generated UP menu.
        /// </summary>
        /// <param name="groupedMenu">The menu items to add delete item to.</param>
        /// <param name="slot">The slot in the device.</param>
        /// <param name="physicalID"> module's physicalID.</param>
        private static void AppendDeleteMenuItem(int slot, IList<ToolStripItem> groupedMenu, ushort physicalID)
        {
            if (!PPICDConstants.IsUPEmptySlot(physicalID))
            {
                // A separator keeps Delete apart from the module categories.
                groupedMenu.Add(new ToolStripSeparator());
                ToolStripMenuItem deleteItem = new ToolStripMenuItem(deleteOption.StringRepresentation, null,
                                                                     new System.EventHandler(UPModuleCtxtMenu_Click), (string)deleteOption.Value)
                {
                    Tag = CreateUPModuleChangedEventArgs(slot, null)
                };
                groupedMenu.Add(deleteItem);
            }
        }

        private static void UPModuleCtxtMenu_Click(object sender, EventArgs e)
        {
            var menu = sender as ToolStripMenuItem;
            if (menu != null)
            {
                // Every item built in this class sets Tag to these arguments, so args is not
                // checked for null.
                var args = menu.Tag as UPModuleChangedEventArgs;
                int slotinUP = args.Slot;
                // Builds the selection key from the 0-based index, for example "Slot0" for slot 0.
                string currentSlot = "Slot" + slotinUP;
                SelectionPresenter.Instance.ChangeValue(SelectionPresenter.Instance.FeatureSelectionProp, currentSlot, menu.Owner);

                // The check uses the module currently in the slot, not the chosen one. It
                // therefore runs both for replacement and for Delete whenever the slot holds a
                // counter module.
                if (PPICDConstants.IsUPHSC(_upConfigPresenterInstanceProxy.GetPhysicalId(slotinUP)))
                {
                    string strAssociateFBAxis = String.Empty;
                    if (ExistFBAxisNode(slotinUP, ref strAssociateFBAxis))
                    {
                        if (CCWMessageBox.Show(strAssociateFBAxis, PresentationAndUIRes.ConnectedComponentsCaption,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            // Cancel leaves the slot unchanged. The feature selection set above
                            // has already changed.
                            return;
                        }
                    }
                }

                // A null UPModule, which comes from the Delete item, is passed through. Passing
                // true asks for a suitable revision, because the menu lists only the lowest
                // revision of each module.
                _upConfigPresenterInstanceProxy.ChangeUPModule(args.UPModule, args.Slot, true);
            }
        }

        /// <summary>
        /// Create the UPModuleChangedEventArgs
        /// </summary>
        private static UPModuleChangedEventArgs CreateUPModuleChangedEventArgs(int slot, IUPModule upModule)
        {
            return new UPModuleChangedEventArgs() { Slot = slot, UPModule = upModule };
        }

        /// <summary>
        /// Evaluate whether a module is allowed to be inserted into designated upModule position
        /// </summary>
        /// <param name="vendorID">VendorID of the module to be evaluated</param>
        /// <param name="physicalID">PhysicalID of the module to be evaluated</param>
        /// <param name="revision">Revision of the module to be evaluated</param>
        /// <param name="slot">Slot Number	Slot which the device is to be inserted</param>
        /// <returns>Returns true when it is allowed, false fail.</returns>
        public static bool ModuleAllowedOnThisSlot(ushort vendorID, ushort physicalID, ushort revision, int slot)
        {
            string errMsg = String.Empty;
            string catalogName = String.Empty;
            // Discards the error message. The empty catalog name only appears in that message.
            return ModuleAllowedOnThisSlot(vendorID, physicalID, revision, slot, catalogName, out errMsg);
        }

        /// <summary>
        /// Evaluate whether a module is allowed to be inserted into designated upModule position
        /// </summary>
        /// <param name="vendorID">VendorID of the module to be evaluated</param>
        /// <param name="physicalID">PhysicalID of the module to be evaluated</param>
        /// <param name="revision">Revision of the module to be evaluated</param>
        /// <param name="slot">Slot Number Slot which the module is evaluated for</param>
        /// <param name="catalogName">Module name to be inserted</param>
        /// <param name="errMsg">Error message</param>
        /// <returns>Returns true when it is allowed, false fail.</returns>
        public static bool ModuleAllowedOnThisSlot(ushort vendorID, ushort physicalID, ushort revision, int slot, string catalogName, out string errMsg)
        {
            errMsg = string.Empty;

            UniversalPortConfig universalPortConfig = _upConfigPresenterDeviceInfoProxy.FindObjectUniversalPortConfig();

            //Count the number of modules that match the physicalID and vendorID supplied and are located before the slot supplied in the context menu
            int moduleCount = 0;
            for (int index = 0; index < _upConfigPresenterDeviceInfoProxy.Controller.NumberOfUPMs; index++)
            {
                // Assumes Modules has at least NumberOfUPMs entries. Empty entries, or entries
                // without a module, are skipped.
                UPModuleConfig upModuleConfig = universalPortConfig.Modules[index];
                if (upModuleConfig != null && upModuleConfig.UPModule != null &&
                    upModuleConfig.UPModule.PhysicalID == physicalID && upModuleConfig.UPModule.VendorID == vendorID)
                {
                    // A module of this type already in the requested slot is being replaced by
                    // itself, so it is allowed whatever the limit. It returns before the
                    // maximum-units lookup.
                    if (index == slot)
                    {
                        return true;
                    }
                    else
                    {
                        // Counts matching modules in every other slot, not only the earlier ones.
                        // With a maximum of 2, modules in slots 0 and 2, and slot 1 requested, the
                        // count is 2 and the request is refused.
                        moduleCount++;
                    }
                }
            }
            //Compare number of modules found with the MaximumUnits for the module and return if the number of modules found is same or greater than the max units.
            int maxModuleCount = _upConfigPresenterTdbProxy.GetMaxUnitNumber(vendorID, physicalID, revision);

            // A maximum of 0 always refuses a slot that does not already hold this module.
            if (moduleCount >= maxModuleCount)
            {
                // The message gets the limit and the catalog name, in that order.
                errMsg = string.Format(PresentationAndUIRes.UPMCheckMaximumMessage, maxModuleCount, catalogName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether the FB Axis node that is associated with the HSC exists 
        /// </summary>
        public static bool ExistFBAxisNode(int slot, ref String message)
        {
            var motionHSCApplicationCIP = _upConfigPresenterDeviceInfoProxy.FindObjectMotionHSCApplicationCIP();
            if (null == motionHSCApplicationCIP)
            {
                return false;
            }

            // SlotID is 1-based while slot is 0-based, so slot 0 matches SlotID 1.
            MotionHSCInfo hscInfo = motionHSCApplicationCIP.ConfiguredMotionHSC.FirstOrDefault(hsc => hsc.SlotID == slot + 1);
            if (null == hscInfo)
            {
                return false;
            }

            // Only a counter in axis-control mode can have an axis depending on it. Other modes
            // never trigger the warning.
            if (eMotionHscMode.Axis_Control == hscInfo.MotionHSCApplicationMode)
            {
                var cipfbMotion = _upConfigPresenterDeviceInfoProxy.FindObjectCIPFBMotion();
                if (null == cipfbMotion)
                {
                    return false;
                }

                //DS requiremnet, only check actived axis
                FBAxis fbAxis = cipfbMotion.ConfiguredFBAxis.FirstOrDefault(axis => axis.SlotID == slot + 1 && axis.AxisActivationFlag == true);
                if (null == fbAxis)
                {
                    return false;
                }

                // The message shows the 1-based slot number, for example "1" for slot 0.
                message = String.Format(PresentationAndUIRes.MotionHSCDeleteAssocaiteFBAxisMessage, (slot + 1).ToString(), fbAxis.Name.ToString());
                return true;
            }

            return false;
        }

        /// <summary>
        ///This method generates analog, digital, communication, specilaty (UPMs) list that are available to this device.
        /// </summary>
        /// <param name="UPMsFromTDB">UPMs from the TDB that are available to a particular device</param>
        /// <param name="slot">Specific slot (0/1/2) the UPM is to be plugged into</param>
        private static void GenerateAvailableModuleList(List<IUPModule> UPMsFromTDB, int slot)
        {
            List<IUPModule> list = new List<IUPModule>();

            foreach (var upModule in UPMsFromTDB)
            {
                // The revision and ids are cast to ushort, so values outside 0 to 65535 wrap.
                ushort revision = (ushort)(upModule.ModuleRev);
                // Rejected modules are collected first and removed afterwards. Removing from a
                // List inside its own foreach throws InvalidOperationException.
                if (!ModuleAllowedOnThisSlot((ushort)upModule.VendorID, (ushort)upModule.PhysicalID, revision, slot))
                {
                    list.Add(upModule);
                }
            }

            foreach (var upModule in list)
            {
                UPMsFromTDB.Remove(upModule);
            }
        }
    }

    /// <summary>
    /// Thin pass-through to SuperTDB. Each member is virtual so a subclass can supply other data.
    /// </summary>
    internal class UPConfigPresenterTdbProxy
    {
        public virtual bool IsUpmSupport()
        {
            return SuperTDB.Instance.IsMicro820
                || SuperTDB.Instance.IsMicro830
                || SuperTDB.Instance.IsMicro850
                || SuperTDB.Instance.IsMicro870;
        }

        public virtual bool IsSupportedUPM(ushort venderId, ushort upModuleId, ushort moduleRevision)
        {
            return SuperTDB.Instance.IsSupportedUPM(venderId, upModuleId, moduleRevision);
        }

        public virtual bool IsValidUPModule(ushort venderId, ushort upModuleId, ushort moduleRevision, ushort index, out string errMsg)
        {
            return SuperTDB.Instance.IsValidUPModule(venderId, upModuleId, moduleRevision, index, out errMsg);
        }
        public virtual IUPModule GetUPModule(ushort venderID, ushort physicalId, ushort revision)
        {
            return SuperTDB.Instance.GetUPModule(venderID, physicalId, revision);
        }
        public virtual List<string> GetCompatibleUPModules(int slot)
        {
            return SuperTDB.Instance.GetCompatibleUPModules(slot);
        }
        public virtual bool IsValidUPModuleForFWOS(ushort venderId, ushort physicalID, ushort moduleRevision)
        {
            return SuperTDB.Instance.IsValidUPModuleForFWOS(venderId, physicalID, moduleRevision);
        }
        public virtual List<IUPModule> GetAnalogUPModules(int slot)
        {
            return SuperTDB.Instance.GetAnalogUPModules(slot);
        }
        public virtual List<IUPModule> GetCommsUPModules(int slot)
        {
            return SuperTDB.Instance.GetCommsUPModules(slot);
        }
        public virtual List<IUPModule> GetDigitalUPModules(int slot)
        {
            return SuperTDB.Instance.GetDigitalUPModules(slot);
        }
        public virtual List<IUPModule> GetSpecialtyUPModules(int slot)
        {
            return SuperTDB.Instance.GetSpecialtyUPModules(slot);
        }
        public virtual int GetMaxUnitNumber(ushort venderID, ushort physicalID, ushort revision)
        {
            return SuperTDB.Instance.GetMaxUnitNumber(venderID, physicalID, revision);
        }
    }

    internal class UPConfigPresenterUPModuleConfigProxy
    {
        public virtual IUPModule GetUPModule(ushort vendorID, ushort upIOPhysicalID, ushort revision)
        {
            return UPModuleConfig.GetUPModule(vendorID, upIOPhysicalID, revision);
        }

        public virtual IIOModule GetIOModule(ushort venderId, ushort upModuleId, ushort moduleRevision, out string errMsg)
        {
            return SELDALOR.IOFramework.IOModuleManager.Instance.GetIOModule(venderId, upModuleId, moduleRevision, out errMsg);
        }
        public virtual UPModule FormatUPModule(IIOModule module)
        {
            return UPModuleConfig.FormatUPModule(module);
        }
    }

    internal class UPConfigPresenterDeviceInfoProxy
    {
        public virtual UniversalPortConfig FindObjectUniversalPortConfig()
        {
            return DeviceInfo.Instance.FindObject<UniversalPortConfig>(i => i.GetGuid() == SuperTDBConstants.GUID_UPConfig);
        }

        public virtual IMicro800Controller  Controller
        {
            get
            {
                return DeviceInfo.Instance.Controller;
            }
        }
        public virtual MotionHSCApplicationCIP FindObjectMotionHSCApplicationCIP()
        {
            return DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
        }

        public virtual CIPFBMotion FindObjectCIPFBMotion()
        {
            return DeviceInfo.Instance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
        }
    }

    internal class UPConfigPresenterExtensionsProxy
    {
        public virtual bool ModuleAllowedOnThisSlot(ushort venderId, ushort upModuleId, ushort moduleRevision, int index, string catalogName, out string errMsg)
        {
            return UPConfigPresenterExtensions.ModuleAllowedOnThisSlot(venderId, upModuleId, moduleRevision, index, catalogName, out errMsg);
        }
    }

    internal class UPConfigPresenterInstanceProxy
    {
        public virtual IIOModuleManager IOModuleManager
        {
            get
            {
                return UPConfigPresenter.Instance.IOModuleManager;
            }
        }

        public virtual void ChangeUPModule(IUPModule upModuleObj, int slot, bool getSuitableRevsion)
        {
            UPConfigPresenter.Instance.ChangeUPModule(upModuleObj, slot, getSuitableRevsion, false);
        }

        public virtual bool AllowAddOrReplacePlugin(bool moveOperation, IIOModule module, int index, int? oldIndex, out string errMsg)
        {
            errMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// Reads a ushort indexed property for the given slot.
        /// </summary>
        public virtual ushort GetValue(IndexedPropDescriptor<ushort> indexedPropDescriptor, int slot, ushort emptyPhysicalID)
        {
            return UPConfigPresenter.Instance.GetValue<ushort>(indexedPropDescriptor, slot, 65535);
        }

        public virtual ushort GetPhysicalId(int upSlot)
        {
            return UPConfigPresenter.Instance.GetPhysicalID(upSlot);
        }
    }
}
