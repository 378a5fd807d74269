using System;
using System.Collections.Generic;

namespace SELDALOR.DataAccessor
{
    /// <summary>
    /// Named configuration items of a module or controller object (implemented by the I/O
    /// framework's IOModuleDataAccessor and the controller's I/O objects).
    /// </summary>
    public interface IConfigDataAccessor
    {
        string ConfigObjectName { get; }

        object GetConfigItemValue(string name);

        /// <summary>
        /// Returns DataAccessorErrorCode.eErrorCode_Success (0) when the value is taken.
        /// </summary>
        int SetConfigItemValue(string name, object newData);

        Type GetConfigItemType(string name);

        SortedList<int, string> GetConfigItemNameList();
    }

    /// <summary>
    /// Result codes of IConfigDataAccessor.SetConfigItemValue.
    /// </summary>
    public enum DataAccessorErrorCode
    {
        eErrorCode_Success = 0,
    }
}
