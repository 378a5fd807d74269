/*
 * Implements IConfigDataAccessor over one byte array, exposed as a single item named
 * Definitions.IOConfigDataName. Lookups by that exact name return the array or its type; any other
 * name yields null, and the name list always holds just that one entry.
 */
using System;
using System.Collections.Generic;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Field for inventing IConfigDataAccessor
    /// </summary>
    public class IOModuleDataAccessor : IConfigDataAccessor
    {
        // binaryData.
        byte[] configData;


        public IOModuleDataAccessor(string configObjName, byte[] configData)
        {
            ConfigObjectName = configObjName;

            // Keeps the caller's array reference rather than a copy, so later changes to that
            // array show through GetConfigItemValue.
            this.configData = configData;
        }

        public object GetConfigItemValue(string name)
        {
            object retValue = null;

            if (name == Definitions.IOConfigDataName)
            {
                retValue = configData;
            }

            return retValue;
        }

        public int SetConfigItemValue(string name, object newData)
        {
            int rc = 0;

            return rc;
        }

        /// <summary>
        /// Methods used for planting and retrieving CIP attributes
        /// </summary>
        /// <returns></returns>
        public SortedList<int, string> GetConfigItemNameList()
        {
            // Builds a fresh list on each call, keyed from 0, so callers can modify it without
            // affecting this object.
            SortedList<int, string> stringList = new SortedList<int,string>();
            stringList.Add(0, Definitions.IOConfigDataName);
            return stringList;
        }

        public string ConfigObjectName
        {
            get;
            private set;
        }

        public  Type GetConfigItemType(string name)
        {
            Type dataType = null;

            if (name == Definitions.IOConfigDataName)
                dataType = typeof(System.Byte[]);

            return dataType;
        }
    }
}
