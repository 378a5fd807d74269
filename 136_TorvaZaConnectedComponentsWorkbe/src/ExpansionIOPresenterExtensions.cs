/*
 * Builds the right-click menu for an expansion I/O slot and handles clicks on it. For a given slot
 * index it gets the candidate modules of four categories from the shared ExpansionIOPresenter
 * singleton, sorts and filters each list, and adds each non-empty category as a submenu. A
 * separator and a Delete item follow when the slot already holds a catalog ID. Every item sends
 * its clicks to one handler, which reads the item's Tag. The shared delete option raises a
 * deleting event for its slot, and a module value adds or replaces the module at that slot.
 * Building the menu overwrites the delete option's Index, so a click uses the index from the most
 * recent build.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using SELDALOR.IOFramework.GenericProfileBasedModule;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Micro800DeviceDetailsDataModel;
    using SELDALOR.IOFramework;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// define extension method for expansion IO presenter
    /// </summary>
    public static class ExpansionIOPresenterExtensions
    {
        /// <summary>
        /// Delete option for an IO.
        /// </summary>
        private static IdentifiedValue deleteOption = new IdentifiedValue(ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp, string.Empty) { StringRepresentation = PresentationAndUIRes.PresentationAndUIDeleteCaption };

        /// <summary>
        /// Add expandable menu items accordig to expansion IO categories
        /// </summary>
        /// <param name="upModuleList">module list to be added as menu item groups</param>
        /// <param name="slot">current menu item slot index</param>
        /// <param name="categoryName">category name which the modules belongs to</param>
        /// <param name="groupedMenu">grouped menu the modules to be added to</param>
        private static void AddExpandableMenuItem(IList<IdentifiedValue> upModuleList, int slot, string categoryName, ref List<ToolStripItem> groupedMenu)
        {
            // With a null list or menu nothing is added, so that category gets no submenu.
            if (upModuleList == null || groupedMenu == null)
            {
                return;
            }

            // Filtering removes entries from the caller's list in place, after it has been sorted.
            FilterExpansionModules(upModuleList);

            // Each item's Name and text are the module caption and its Tag is the IdentifiedValue,
            // which the click handler reads back; the items are then ordered by Name.
            IList<ToolStripItem> menuItems = upModuleList.Select(iv =>
            {
                return new ToolStripMenuItem(iv.StringRepresentation, null, ExpansionModuleCtxtMenu_Click, iv.StringRepresentation)
                {
                    Tag = iv
                };
            }).OrderBy(iv => iv.Name).ToList<ToolStripItem>();

            // A category left empty after filtering is omitted instead of shown as an empty
            // submenu.
            if (menuItems.Count > 0)
            {
                groupedMenu.Add(new ToolStripMenuItem(categoryName, null, menuItems.ToArray()));
            }
        }

        /// <summary>
        /// populate the context menu strip with expandable expansion IO categories.
        /// </summary>
        /// <param name="menu">menu to be popuated</param>
        /// <param name="index">index of item to be add</param>
        /// <param name="rightClickOnOverlay">right click odn overlay mark, for the extra slot in the view</param>
        public static void PopulateWithExpnCategories(this ContextMenuStrip menu, int index, bool rightClickOnOverlay = false)
        {
            Utility.VerifyParamNotNull(menu, "menu");
            // Clearing comes before the early return below, so a blocked overlay click leaves an
            // empty menu.
            menu.Items.Clear();

            List<ToolStripItem> groupedMenu = new List<ToolStripItem>();

            // The index is nullable; when it is null, both comparisons below are false and the
            // menu is built.
            int? landingZoneIndex = ExpansionIOPresenter.Instance.GetLandingZoneIndex();
            string currentID = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(index);

            // Example with landing zone 3 on an overlay click: index 4 returns at once, and index
            // 3 returns only while the landing zone is hidden.
            if ((index > landingZoneIndex || (index == landingZoneIndex && !ExpansionIOPresenter.Instance.IsShowLandingZone)) && rightClickOnOverlay)
            {
                return;
            }

            List<IdentifiedValue> allAnalogItems = ExpansionIOPresenter.Instance.GetModuleList(
                index, Categories.Analog);
            List<IdentifiedValue> allDigitalItems = ExpansionIOPresenter.Instance.GetModuleList(
                index, Categories.Digital);
            List<IdentifiedValue> allCommunicationItems = ExpansionIOPresenter.Instance.GetModuleList(
               index, Categories.Communication);
            List<IdentifiedValue> allSpecialItems = ExpansionIOPresenter.Instance.GetModuleList(
               index, Categories.Specialty);

            // The order of these calls fixes the submenu order: Analog, Digital, Communication,
            // Specialty, then Delete.
            AddExpandableMenuItem(SortMenuItemList(allAnalogItems), index, PresentationAndUIRes.ModuleCategoryAnalogCaption, ref groupedMenu);
            AddExpandableMenuItem(SortMenuItemList(allDigitalItems), index, PresentationAndUIRes.ModuleCategoryDigitalCaption, ref groupedMenu);
            AddExpandableMenuItem(SortMenuItemList(allCommunicationItems), index, PresentationAndUIRes.ModuleCategoryCommunicationCaption, ref groupedMenu);
            AddExpandableMenuItem(SortMenuItemList(allSpecialItems), index, PresentationAndUIRes.ModuleCategorySpecialtyCaption, ref groupedMenu);
            AddDeleteMenuItem(index, groupedMenu, currentID);

            // A non-editable presenter gets a fully populated but disabled menu.
            menu.Enabled = ExpansionIOPresenter.Instance.IsEditable;
            menu.Items.AddRange(groupedMenu.ToArray());
        }

        /// <summary>
        /// Filter unavailable expansion modules under given catalog configuration.
        /// </summary>
        /// <param name="modules"> Modules to be filtered </param>
        private static void FilterExpansionModules(IList<IdentifiedValue> modules)
        {
            FilterGenericModules(modules);
            FilterExpansionPowersupply(modules);
        }

        /// <summary>
        /// Removes generic profile-based modules, but only when the controller is a simulator;
        /// matches are collected first because removing while iterating the list would break the
        /// enumeration.
        /// </summary>
        private static void FilterGenericModules(IList<IdentifiedValue> modules)
        {
            if (modules == null || modules.Count <= 0)
            {
                return;
            }

            if (!DeviceInfo.Instance.Controller.IsSimulator())
            {
                return;
            }

            List<IdentifiedValue> soonRemovedGenericItems = new List<IdentifiedValue>();
            foreach (IdentifiedValue value in modules)
            {
                if (value.Value is IGenericIOModule)
                {
                    soonRemovedGenericItems.Add(value);
                }
            }

            soonRemovedGenericItems.ForEach(m => modules.Remove(m));
        }

        /// <summary>
        /// When the current configuration already has a power supply, removes the first
        /// power-supply module from the offered list.
        /// </summary>
        private static void FilterExpansionPowersupply(IList<IdentifiedValue> modules)
        {
            if (ExpansionIOPresenter.Instance.ExpansionIOConfig == null)
            {
                return;
            }

            if (!ExpansionIOPresenter.Instance.HasPowerSupply(ExpansionIOPresenter.Instance.ExpansionIOConfig.ExpansionIOConfigs))
            {
                return;
            }

            for (int index = 0; index < modules.Count; index++)
            {
                IIOModule module = modules[index].Value as IIOModule;
                if (module != null && ExpansionIOUtility.IsExpansionPowerSupply(module.ProductType))
                {
                    modules.RemoveAt(index);
                    // Only one entry is removed; stopping here also avoids stepping over the
                    // element that shifts into the removed position.
                    break;
                }
            }
        }

        /// <summary>
        /// Add delete menu item to a designated index
        /// </summary>
        /// <param name="index"> index position</param>
        /// <param name="groupedMenu"> Current group menuitems</param>
        /// <param name="catalogID"> current catalog id of io slot</param>
        private static void AddDeleteMenuItem(int index, List<ToolStripItem> groupedMenu, string catalogID)
        {
            // An empty slot gets neither a separator nor a Delete item.
            if (string.IsNullOrWhiteSpace(catalogID))
            {
                return;
            }

            groupedMenu.Add(new ToolStripSeparator());
            // Writes the slot into the shared static option that the click handler compares
            // against.
            deleteOption.Index = index;
            ToolStripMenuItem deleteItem = new ToolStripMenuItem(deleteOption.StringRepresentation, null, ExpansionModuleCtxtMenu_Click, (string)deleteOption.Value) { Tag = deleteOption };
            groupedMenu.Add(deleteItem);
        }

        /// <summary>
        /// Sort each menu item according to there string representation.
        /// </summary>
        /// <param name="upModuleList">menu item list</param>
        /// <returns>sorted list</returns>
        private static IList<IdentifiedValue> SortMenuItemList(List<IdentifiedValue> upModuleList)
        {
            // Sorts in place by caption, ordinal and case-insensitive, so "analog" sorts before
            // "Digital" whatever the letter case.
            upModuleList.Sort(delegate(IdentifiedValue x, IdentifiedValue y)
            {
                return string.Compare(x.StringRepresentation, y.StringRepresentation, StringComparison.OrdinalIgnoreCase);
            });
            return upModuleList;
        }

        /// <summary>
        /// Handler for menu "click" event.
        /// </summary>
        private static void ExpansionModuleCtxtMenu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                IdentifiedValue iv = (IdentifiedValue)item.Tag;

                // Reference comparison against the shared static option, not a comparison of
                // values.
                if (iv == deleteOption)
                {
                    // The catalog ID is read again at click time from the slot index stored when
                    // the menu was built.
                    string catalogID = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(iv.Index);
                    ExpansionIOChangedEventArgs args = new ExpansionIOChangedEventArgs();
                    args.Index = iv.Index;
                    args.CatalogID = catalogID;
                    ExpansionIOPresenter.Instance.OnExpansionIODeleting(args);
                }
                else
                {
                    IIOModule module = iv.Value as IIOModule;
                    // Clears the feature selection before the module is placed.
                    SelectionPresenter.Instance.ChangeValue(SelectionPresenter.Instance.FeatureSelectionProp, string.Empty, ExpansionIOPresenter.Instance);

                    // Maps the module's catalog name to the catalog ID property's value and points
                    // it at the clicked slot.
                    IdentifiedValue newIdentifier = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetValueFromString(module.CatalogName);
                    newIdentifier.Index = iv.Index;
                    // The configuration data takes a one-based slot number, so index 0 becomes 1.
                    IDictionary<string, object> temp = ExpansionIOPresenter.Instance.FormatExpasnionIOConfigData(module, (uint)(iv.Index + 1));
                    ExpansionIOPresenter.Instance.AddOrReplaceExpansionIO(newIdentifier, sender, temp, false);
                }
            }
        }
    }
}
