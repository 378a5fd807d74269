using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JALROTIX.CommonLibrary.Runtime.AlarmManager;
using JALROTIX.CommonLibrary.Runtime.LocaleManager;
using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcBridgePackage.Interfaces
{
    /// <summary>Service id of the bridge services (PVcBridgeServices).</summary>
    [Guid("3F2E5B6A-8C1D-4E7F-9A2B-5C6D7E8F9011")]
    [ComVisible(true)]
    public interface SPVcBridgeServices
    {
    }

    /// <summary>Design-time and terminal (runtime) settings of the open application.</summary>
    public interface IPVcSettingsManager
    {
        bool GetDesigntimeProperties(ref DesigntimeSettings designtimeSettings);
        bool GetRuntimeProperties(ref ApplicationConfigService appConfigService);
        bool SetDesigntimeProperty(string propName, object propValue);
        bool SetRuntimeProperty(string propName, object propValue);
    }

    /// <summary>Communication settings (driver configuration text) of the open application.</summary>
    public interface IPVcCommunicationManager
    {
        bool LoadLastSavedCommunicationSetting();
        bool GetCommunicationSetting(out string setting);
        bool SetCommunicationSetting(string setting);
    }

    /// <summary>Languages, locale preferences and text records of the open application.</summary>
    public interface IPVcLocaleManager
    {
        bool GetApplicationLanguage(out EnumLanguage language);
        bool SetApplicationLanguage(EnumLanguage language);
        bool GetLocalePreferences(out List<EnumLanguage> languages);
        void AddLocalePreferences(List<EnumLanguage> languages, out List<bool> results);
        void RemoveLocalePreferences(List<EnumLanguage> languages, out List<bool> results);
        bool GetStartupLanguage(out EnumLanguage language);
        bool SetStartupLanguage(EnumLanguage language);
        bool GetLocalePreference(EnumLanguage language, ref LocalePreference pref);
        bool SetLocalePreference(EnumLanguage language, LocalePreference pref);
        bool SetLanguageFilter(EnumLanguage language);
        bool GetTextRecords(List<int> ids, out List<TextRecord> textRecords);
        bool SetTextString(int id, string textString);
    }

    /// <summary>Alarm triggers and the global alarm settings of the open application.</summary>
    public interface IPVcAlarmManager
    {
        bool GetGlobalAlarmSetting(ref GlobalAlarmSetting globalAlarmSetting);
        bool SetGlobalAlarmSettingProperty(string propName, object propValue);
        bool AddAlarmConfigSpec(out int id);
        bool AddAlarmConfigSpec(AlarmConfigSpec alarm, out int id);
        void RemoveAlarmConfigSpecs(List<int> ids, out List<bool> results);
        bool SetAlarmConfigSpecProperty(int id, string propName, object propValue);
        bool GetAlarmConfigSpec(int id, out AlarmConfigSpec alarm);
        bool GetAlarmConfigSpecs(out List<AlarmConfigSpec> alarms);
        bool GetAlarmConfigSepcMessage(int id, out string message);
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager
{
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.CommonLibrary.Runtime.ApplicationManager;

    /// <summary>Create, open, save, validate and unload the application in the engine.</summary>
    public interface IPVcApplicationManager
    {
        bool GetApplicationIdFromName(string applicationName, out int applicationId);
        bool SetPlatformType(string platformName);
        bool CreateNewApplication(out int appId);
        bool OpenExistingApplication(string fileName, out int appId);
        bool SaveApplication(string fileName);
        bool ValidateRTE();
        bool GetValidationMessages(out List<ValidationMsg> validationMsgList);
        bool GetApplication(int appId, PVcApplication application);
        bool GetApplicationName(out string applicationName);
        bool GetMonitorSize(ref PVcApplication application);
        bool IsApplicationModified(out bool isModified);
        bool IsApplicationPreviouslySaved(out bool isPreviouslySaved);
        bool SetApplicationStatus(int appId, ApplicationStatusEnum status);
        bool UnloadApplication();
        bool GetImageThumbnail(string imageName, out string imagePath);
        bool SetApplicationModified(bool isModified);
        bool IsApplicationValid(out bool isValid);
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager
{
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.PanelDeviceLibrary.MetaObjects;

    /// <summary>Screens and the user-defined object library of the open application.</summary>
    public interface IPVcScreenManager
    {
        bool GetScreenProperty(int screenId, string propName, ref ScreenMetaObject screenMetaObject);
        bool SetScreenProperty(int screenId, string propName, object propValue, Type metaObjectType);
        bool SetScreenPosition(int screenId, object AbsX, object AbsY, object AbsHeight, object AbsWidth, Type metaObjectType);
        bool CreateScreen(out int screenId);
        bool SetCurrentScreenNumber(int screenNum);
        bool GetCurrentScreenNumber(out int screenNum);
        bool GetPanelDevices(int screenId, out List<Device> panelDevices);
        bool DeleteScreen(int screenId, int screenNum, String screenName);
        bool SetStartupScreen(int screenNum);
        bool GetStartupScreen(out int screenNum);
        bool GetScreenByNumber(int screenNum, out int screenId, out string screenName);
        bool GetUDOCollection(out List<Device> udoDevices);
        bool AddUDOToLibrary(int screenId, List<int> panelDeviceIds, string udoName, out int udoId);
        bool GetUDOName(int deviceId, out string udoName);
        bool CreateUDO(int screenId, int deviceId, int AbsX, int AbsY, out List<Device> udoDevices);
        bool RemoveUDOFromLibrary(int udoId, string udoName);
        bool GetScreens(out List<Device> screens);
        bool GetScreen(int screenId, out string screenName, out int screenNum);
        bool GetScreen(int screenId, ref ScreenMetaObject screenMetaObject);
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PanelDevices
{
    using System.Data;
    using System.Drawing;
    using JALROTIX.CommonLibrary.Designtime;
    using JALROTIX.CommonLibrary.Runtime;
    using JALROTIX.PanelDeviceLibrary.MetaObjects;
    using EnumPanelDeviceType = JALROTIX.PanelDeviceLibrary.DeviceManager.EnumPanelDeviceType;

    /// <summary>The panel devices of a screen: create, read, change, delete, copy, paste.</summary>
    public interface IPVcPanelDevices
    {
        bool CreatePanelDevice(EnumPanelDeviceType devType, int nPosX, int nPosY, int nWidth, int nHeight, int screenId, out int deviceId);
        bool CreatePanelDevice(EnumPanelDeviceType devType, int nPosX, int nPosY, int nWidth, int nHeight, List<Point> listPoints, int screenId, out int deviceId);
        bool RecreatePanelDevicesForUndoRedo(int screenId, List<DeviceRecreationBlob> deviceBlobs, out List<Device> newDevices);
        bool GetPanelDevicePosition(int screenId, int deviceId, ref MetaObject metaObject);
        bool GetPanelDeviceProperties(int screenId, int deviceId, ref MetaObject metaObject);
        bool GetPanelDeviceName(int screenId, int deviceId, out string name);
        bool GetPanelDeviceSnapshot(int screenId, int deviceId, ref MetaObject metaObject);
        bool SetPanelDevicePosition(int screenId, int deviceId, Type metaObjectType, int nPosX, int nPosY, int nWidth, int nHeight);
        bool SetPanelDeviceProperty(int screenId, int deviceId, Type metaObjectType, string propName, object propValue);
        bool DeletePanelDevices(int screenId, List<int> listIds, out List<string> objectDataList);
        bool DeletePanelDeviceT(int screenId, int deviceId, List<int> listIds, string T);
        bool SetRuntimeModifies<T>(int screenId, int deviceId, List<T> modifies, string typeName);
        bool SetRuntimeModifiedRow<T>(int screenId, int deviceId, T modifies, string typeName);
        bool SetRuntimeCurrentStateIndex(int screenId, int deviceId, uint curStateIndex);
        bool NewRuntimeRecord<T>(int screenId, int deviceId, T dataInfo, ref int newId, int? curId, string typeName);
        bool CopyPanelDevices(int screenId, ref List<DeviceClipboardData> deviceClipboardDataList);
        bool PastePanelDevices(int screenId, ref List<DeviceClipboardData> deviceClipboardDataList);
        bool ChangeZOrder(int screenId, List<Device> listDevicesToMove, Device referenceDevice);
        DataTable GetScreenList(int screenId, int deviceId);
        List<string> GetTagList();
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager
{
    using JALROTIX.CommonLibrary.Runtime.RecipeManager;

    /// <summary>Recipes, their ingredients and data sets.</summary>
    public interface IPVcRecipeManager
    {
        bool CreateRecipe(out int recipeId);
        bool GetRecipeCount(out int recipeCount);
        bool GetRecipes(out List<Recipe> recipes);
        bool GetRecipe(int recipeId, out Recipe recipe);
        bool SetRecipeProperty(int recipeId, string propName, object propValue);
        bool DeleteRecipe(int recipeId);
        bool AddIngredient(int recipeId, out int ingredientId);
        bool GetIngredientCount(int recipeId, out int recipeCount);
        bool GetIngredients(int recipeId, out List<Ingredient> ingredients);
        bool GetIngredient(int recipeId, int ingredientId, out Ingredient ingredient);
        bool SetIngredientProperty(int recipeId, int ingredientId, string propName, object propValue);
        bool DeleteIngredient(int recipeId, int ingredientId);
        bool AddDataset(int recipeId, out int datasetId);
        bool GetDatasetCount(int recipeId, out int datasetCount);
        bool DeleteDataset(int recipeId, int datasetId);
        bool GetDatasets(int recipeId, out List<Dataset> datasets);
        bool GetDataset(int recipeId, int datasetId, out Dataset dataset);
        bool SetDatasetName(int recipeId, int datasetId, string datasetName);
        bool SetDatasetValue(int recipeId, int ingredientId, int datasetIndex, object datasetValue);
        bool GetDatasetValue(int recipeId, int ingredientId, int datasetIndex, out object datasetValue);
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager
{
    using JALROTIX.CommonLibrary.Runtime.SecurityManager;

    /// <summary>Users, access rights and the security session.</summary>
    public interface IPVcSecurityManager
    {
        bool GetSecuritySession(ref SecuritySession session);
        bool SetSecuritySessionProperty(string propName, object propValue);
        bool GetUser(int id, ref User user);
        bool GetUsers(out List<User> users);
        bool AddUser(string userName, string password, bool passwordModifiable, out int id);
        bool RemoveUser(int id);
        bool SetUserProperty(int id, string propName, object propValue);
        bool SetUserPassword(int id, string password);
        bool GetRightList(ref List<string> rightList);
        bool SetRightList(List<string> rightList);
        bool RenameRight(string fromName, string toName);
        bool Authenticate(int appId, string userName, string password);
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo
{
    /// <summary>Engine versions, fonts and images.</summary>
    public interface IPVcSystemInfo
    {
        string GetSoftwareVersion();
        string GetPlatformVersion(int format);
        bool GetFontList(out List<string> fontList);
        bool GetSystemImageList(out List<string> imageList);
        bool GetAppImageList(out List<string> imageList);
        int GetMvRTEProcessNumber();
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager
{
    using JALROTIX.CommonLibrary.Runtime.TagManager;

    /// <summary>External, memory and system tags and the global connections.</summary>
    public interface IPVcTagManager
    {
        bool AddExternalTag(ExternalTag tag, out int id);
        bool GetExternalTag(int id, out ExternalTag tag);
        bool SetExternalTagProperty(int id, string propName, object propValue);
        bool GetExternalTags(out List<ExternalTag> tags);
        void DeleteExternalTags(List<int> ids, out List<bool> results);
        void AddExternalTags(List<ExternalTag> tags, out List<int> ids);
        bool AddMemoryTag(MemoryTag tag, out int id);
        bool GetMemoryTag(int id, out MemoryTag tag);
        bool SetMemoryTagProperty(int id, string propName, object propValue);
        bool GetMemoryTags(out List<MemoryTag> tags);
        void DeleteMemoryTags(List<int> ids, out List<bool> results);
        void AddMemoryTags(List<MemoryTag> tags, out List<int> ids);
        bool GetSystemTags(out List<SystemTag> tags);
        bool SetGlobalConnTagName(int id, bool isReadTag, string tagName);
        bool GetGlobalConnUpdateRate(out int updateRate);
        bool SetGlobalConnUpdateRate(int updateRate);
        bool GetGlobalConnections(out List<GlobalConnection> connections);
        bool SetGlobalConnReadTagName(int id, string tagName);
        bool SetGlobalConnWriteTagName(int id, string tagName);
        bool GetAllTagNames(out List<string> tagNames);
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher
{
    public enum PVcScreenManagerEventType
    {
        ScreenAdded,
        ScreenDeleted,
        ScreenNameChanged,
        ScreenNumberChanged,
        UDOAdded,
        UDODeleted,
        OnScreenAdded = ScreenAdded,
        OnScreenDeleted = ScreenDeleted,
        OnScreenNameChanged = ScreenNameChanged,
        OnScreenNumberChanged = ScreenNumberChanged,
    }

    public enum PVcLocaleManagerEventType
    {
        AppLanguageChanged,
        AppLanguageTextChanged,
        LocalePreferenceListChanged,
        ApplicationLanguageChanged = AppLanguageChanged,
        LanguageChanged = AppLanguageChanged,
        LocaleChanged = LocalePreferenceListChanged,
        PVcLeomaticLocaleChanged = LocalePreferenceListChanged,
    }

    public enum PVcTagManagerEventType
    {
        TagListChanged,
    }

    public enum PVcSecurityManagerEventType
    {
        RightListChanged,
    }

    public enum PVcApplicationManagerEventType
    {
        ApplicationModified,
        ApplicationInvalid,
        ValidationStarted,
        ValidationComplete,
        BridgeTagsChanged,
        PVcAppModifiedEvent = ApplicationModified,
        PVcAppInvalidEvent = ApplicationInvalid,
        RuntimeValidationStarted = ValidationStarted,
        RuntimeValidationComplete = ValidationComplete,
    }

    /// <summary>Subscribe to and unsubscribe from the bridge's events.</summary>
    public interface IPVcEventPublisher
    {
        void SubscribePVcScreenManagerEvent<T>(PVcScreenManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcScreenManagerEvent<T>(PVcScreenManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void SubscribePVcTagManagerEvent<T>(PVcTagManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcTagManagerEvent<T>(PVcTagManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void SubscribePVcApplicationManagerEvent<T>(PVcApplicationManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcApplicationManagerEvent<T>(PVcApplicationManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void SubscribePVcSecurityManagerEvent<T>(PVcSecurityManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcSecurityManagerEvent<T>(PVcSecurityManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void SubscribePVcLocaleManagerEvent<T>(PVcLocaleManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcLocaleManagerEvent<T>(PVcLocaleManagerEventType eventType, EventHandler<T> handler) where T : EventArgs;
    }
}

namespace JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices
{
    /// <summary>Service id of the package-local bridge service (PVcBridgeServicesLocal).</summary>
    [Guid("6A7B8C9D-0E1F-4A2B-8C3D-4E5F6A7B8C9D")]
    [ComVisible(true)]
    public interface SPVcBridgeServicesLocal
    {
    }

    /// <summary>Starts and stops the engine and carries the bridge's queries to it.</summary>
    public interface IPVcLocalServices
    {
        bool StartBridge();
        bool ShutdownBridge();
        string SendBridgeCommand(string path, string qry, string request, string requestMethod);
        string GetSoftwareVersion();
        string GetPlatformVersion();
        int GetLastBridgeError();
    }
}
