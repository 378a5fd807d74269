using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace JALROTIX.PanelDeviceLibrary
{
    /// <summary>
    /// Contract between panel devices and the designer's data service. Record operations address a
    /// runtime table by a type or table name string, and the bool results report success for the
    /// device given by deviceId.
    /// </summary>
    public interface IDeviceDataService
    {
        //
        // update/delete/insert records by table name
        //
        // change metaobject propname propvalue
        bool SetRuntimePropertyValue<T>(int deviceId, System.Type metaObjectType, string propName, ref T propValue);
        // delete objects by table name
        bool DeleteRuntimePanelDeviceT(int deviceId, List<int> listIds, string T);
        // update objects by table name
        bool SetRuntimeModifies<T>(int deviceId, List<T> modifiedStates, string typeName);
        /// <summary>
        /// Single-row form of SetRuntimeModifies, taking one object rather than a list for the same
        /// typeName table.
        /// </summary>
        bool SetRuntimeModifiedRow<T>(int deviceId, T modifiedStates, string typeName);
        // move state 
        bool SetRuntimeCurrentStateIndex(int deviceId, uint curStateIndex);

        // insert one record by table name
        bool NewRuntimeRecord<T>(int deviceId, T dataInfo, ref int newId, int? curId, string typeName);

        // get screen size
        #region Providers.cs
        Size GetScreenSize();
        #endregion
        // refresh function key list
        #region providerkey.cs
        void RefreshFunctionKeyList();
        //
        // get FunctionKeyList array for display use
        //
        void GetFunctionKeyList(out bool[] funcKeyList);
        #endregion
        //
        // refresh property browser
        //
        #region pf.cs
        void RefreshPropertyBrowser();
        #endregion
        //
        // refresh selected and its controls
        //
        void RefreshSelectedPanelDevicesProperties();

        // return screen list
        DataTable GetScreenList(int deviceId);

        // return tag name list
        List<string> GetTagList();
    }
}
