using System;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// The controller side that keeps the placed modules (registered as
    /// CCWSingleton.Provider_IOModuleKeeper) and tells the I/O framework about project, download
    /// and controller events.
    /// </summary>
    public interface IModuleKeeper
    {
        event EventHandler AfterDownload;

        event EventHandler AfterUpload;

        event EventHandler BeforeDownload;

        event EventHandler BeforeUpload;

        event EventHandler<ControllerStateChangedEventArgs> ControllerStateChanged;

        event EventHandler<OnlineStateChangeEventArgs> OnlineStateChanged;

        event EventHandler ProjectClosed;

        event EventHandler ProjectExported;

        event EventHandler ProjectImproted;

        event EventHandler ProjectOpen;

        event EventHandler ConfigDataRefreshed;

        event EventHandler CIPObjectDataChanged;

        event EventHandler StartBuild;

        IIOModuleManager IOModuleMgr { get; }

        bool IsOnline { get; }

        string GetControllerCatalogName();

        Version GetControllerFWOSVersion();

        Version GetCCWVersionInfo();

        bool IsEmptySlot(byte moduleID);

        ushort GetModuleID(ushort slotId, ModuleType moduleType);

        bool GetDataAccessor(byte moduleID, out IConfigDataAccessor dataAccessor);

        bool GetModuleInfoFromCCW(byte moduleID, ref ushort? upModuleID, ref ushort vendorID, ref ushort prodType, ref ushort prodCode, ref ushort revision, ref IConfigDataAccessor dataAccessor);

        ushort GetModuleCount(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ModuleType moduleType);
    }
}
