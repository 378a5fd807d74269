using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Localized texts of a module package.
    /// </summary>
    public interface IModuleResourceMgr
    {
        List<int> SupportedLanguageLcid { get; }

        string ModuleDescriptionID { get; }

        ResourceManager GetResourceManager();

        string GetPageNameID(Guid pageID);
    }

    /// <summary>
    /// Converts configuration data between two module revisions.
    /// </summary>
    public interface IModuleConfigDataConvertor
    {
        bool CanConvert(ushort src, ushort dest);

        byte[] ConvertConfigData(ushort src, ushort dest, byte[] configData);
    }

    /// <summary>
    /// The editor window that shows a module's configuration pages.
    /// </summary>
    public interface IModuleEditorContainer
    {
        event EventHandler<ModuleConfigChangedEventArgs> ModuleConfigChanged;

        event EventHandler EditorClosed;

        event EventHandler<ModuleSelectedEventArgs> ModuleRevisionChanged;

        bool IsDirty { get; }

        bool IsOnline { get; }

        string WindowTitle { get; }

        IIOModule ModuleObj { get; }

        void ShowEditor(IIOModule module, Guid pageID);

        void ForceToClose();
    }

    /// <summary>
    /// A page manager that checks given configuration data.
    /// </summary>
    public interface IPageMgrValidation
    {
        List<string> ValidateConfigData(byte[] configData);
    }

    /// <summary>
    /// A page manager that checks the configuration data stored for a slot.
    /// </summary>
    public interface IModuleConfigDataValidation
    {
        List<string> Validate(ushort slotId);
    }

    /// <summary>
    /// The modules read from one module profile.
    /// </summary>
    public interface IModuleProfileMgr
    {
        List<IIOModule> ModuleProfiles { get; }
    }

    /// <summary>
    /// The catalog data of a module.
    /// </summary>
    public interface IModuleCatalogInfo
    {
        string CatalogName { get; }

        Categories Category { get; }

        string Description { get; }

        Image ModuleIcon { get; }
    }
}
