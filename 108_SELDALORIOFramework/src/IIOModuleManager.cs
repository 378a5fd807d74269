using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// The I/O module manager (implemented by IOModuleManager and its exception decorator).
    /// </summary>
    public interface IIOModuleManager : IDisposable
    {
        event EventHandler<ModuleConfigChangedEventArgs> IOModuleConfigChanged;

        event EventHandler<ModuleSelectedEventArgs> ModuleSeleted;

        event EventHandler<ModuleDragAndDropEventArgs> ModuleBeginDrag;

        event EventHandler<ModuleDragAndDropEventArgs> ModuleEndDrag;

        bool IsOnline { get; }

        void OnConfiguraionChanged(ModuleType targetType);

        Version GetIOFrameworkVersionInfo();

        void AttachToModuleKeeper(IModuleKeeper moduleKeeper);

        IModuleConfigPageMgr CreateModuleProfileInstance(IIOModule module);

        UserControl GetModuleEditorControl(byte moduleID, Guid pageIdentifier);

        IConfigPage FindConfigPage(IIOModule module, Guid pageID);

        IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, out string errorMsg);

        IIOModule GetIOModule(ushort vendorID, ushort physicalID, ushort revision);

        IIOModule GetSuitableIOModule(ushort vendorID, ushort prodType, ushort prodCode, ushort slot);

        IIOModule GetIOModule(ushort vendorID, ushort physicalID, ushort revision, out string errorMsg);

        string GetIOModuleName(ushort? upModuleID, ushort vendorID, ushort revision);

        ushort GetUPModuleUISupportValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        string GetCatalogNameFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        string GetModuleDescriptionFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, CultureInfo cultureInfo);

        Image GetModuleImageFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        string GetModuleCatalogFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        string GetModuleDescriptionFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, int lcid);

        byte GetNumOfInputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfInputGrpsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfOutputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfOutputGrpsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfStatusFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetStatusOffsetFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfControlsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetControlOffsetFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfUnusedInputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfUnusedOutputsFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte[] GetModuleConfigDataFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        SortedList<int, ModulePageInfo> GetModulePageList(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, int lcid);

        Categories GetModuleCategoryFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        ushort GetModuleDefaultRevisionFromModuleProfile(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        bool DoVersionCheck(IIOModule module);

        bool DoCCWVersionCheck(IIOModule module);

        bool IsSupportedSlot(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slot);

        bool IsSupportedSlot(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slot, out string errMsg);

        bool IsModuleSupported(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        bool IsModuleSupported(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, out string errorMsg);

        bool ValidateModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, byte[] configurationData, out List<string> errorList);

        bool ValidateModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slotID, out List<string> errorList);

        IList<IIOModule> QueryFrameworkModules(Categories moduleCategory, int slot);
    }
}
