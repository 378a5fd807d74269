/*
 * Models one peripheral port instance of a port class. It keeps the instance number, owns the
 * value objects for port allocation, access level and reference-and-feedback information, and
 * holds the drivers compatible with the port. Two driver lists are kept. The definition list is
 * filled by LoadDefinitionData, from the device through the translator or from XML-derived data,
 * or restored by SetDefinitionData; both paths strip duplicate driver codes. The rating list is
 * set or cleared by UpdateItemForRating, and CompatibleDrivers prefers it whenever it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.StdDrive.DPI.RatingTable;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    class DpiPeripheralPortInstance : IDpiPeripheralPortInstance
    {
        /// <summary>
        /// Drivers from definition data, deduplicated by driver code; null until SetDefinitionData
        /// or a successful LoadDefinitionData.
        /// </summary>
        ReadOnlyCollection<DriverInfo> m_DefinitionDriverList;
        /// <summary>
        /// Drivers supplied by rating data; null when the rating table has no entry for this
        /// instance.
        /// </summary>
        ReadOnlyCollection<DriverInfo> m_RatingDriverList;
        internal DpiAccessLevelValue m_accessLevel;
        #region IDpiPeripheralPortInstance implementation
        public IDpiPeripheralPortClass Owner
        {
            [DebuggerStepThrough]
            get
            {
                return this.OwnerObject;
            }
        }

        internal DpiPeripheralPortClass OwnerObject
        {
            get;
            private set;
        }

        public UInt16 PortInstance
        {
            get;
            private set;
        }

        public IDpiPortAllocationValue PortAllocation
        {
            get;
            private set;
        }

        public IDpiAccessLevelValue AccessLevel
        {
            get
            {
                // Every read of this property first asks the owning class to initialise the
                // access-level parameter synchronously. Internal code that uses m_accessLevel
                // directly skips that step.
                this.OwnerObject.InitAccessLevelParamSync();
                return this.m_accessLevel;
            }
        }

        public IDpiInstanceReferenceAndFeedbackValue ReferenceAndFeedbackInformation
        {
            get;
            private set;
        }

        public ReadOnlyCollection<DriverInfo> CompatibleDrivers
        {
            get
            {
                // Rating data takes precedence over definition data, and with neither loaded this
                // returns null.
                return this.m_RatingDriverList.IsNotNull() ? this.m_RatingDriverList : this.m_DefinitionDriverList;
            }
        }

        #endregion IDpiPeripheralPortInstance implementation

        public DpiPeripheralPortInstance(DpiPeripheralPortClass owner, UInt16 instance)
        {
            // OwnerObject must be assigned first, because the value objects created below pass
            // owner.OwnerObject to their base constructors.
            this.OwnerObject = owner;
            this.PortInstance = instance;
            this.PortAllocation = new DpiPortAllocationValue(this);
            this.m_accessLevel = new DpiAccessLevelValue(this);
            ReferenceAndFeedbackInformation = new DpiInstanceReferenceAndFeedbackValue(this);
        }

        internal virtual DpiPeripheralPortItemConfigData GetConfigData()
        {
            // Built from the last value the access-level object read, without a new device read.
            return new DpiPeripheralPortItemConfigData()
            {
                Instance = PortInstance,
                AccessLevel = (byte)m_accessLevel.LastRead
            };
        }

        internal virtual DpiPeripheralPortItemDefinitionData GetDefinitionData()
        {
            return new DpiPeripheralPortItemDefinitionData()
            {
                Instance = PortInstance,
                CompatibleDrivers = new List<DriverInfo>(m_DefinitionDriverList)
            };
        }

        internal virtual void SetDefinitionData(DpiPeripheralPortItemDefinitionData itemData)
        {
            // Restored lists are deduplicated just like loaded ones; a null CompatibleDrivers
            // makes the foreach in RemoveDuplicateDrivers throw.
            this.m_DefinitionDriverList = RemoveDuplicateDrivers(itemData.CompatibleDrivers);
        }

        internal virtual ResultInfo LoadDefinitionData(IDpiDeviceInfoClass ownerDeviceInfo, SortedList<UInt16, List<DriverInfo>> driverInfoFromXml)
        {
            UInt16 driverCount = 0;
            // Devices with the VirtualAccess_Router support bit report their driver count
            // themselves. A failed read returns its ResultInfo at once and leaves the current
            // definition list untouched.
            if (EnumHelper.IsBitSetUInt64(ownerDeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.VirtualAccess_Router))
			{
                var count = this.OwnerObject.Translator.ReadInstanceNumberOfCompatibleDrivers(this.PortInstance);
                if (count.ResultInfo.IsSuccess)
                {
                    driverCount = count.ResponseData;
                }
                else
                {
                    return count.ResultInfo;
                }
            }
			else if (driverInfoFromXml != null
				&& driverInfoFromXml.ContainsKey(this.PortInstance)
				&& driverInfoFromXml[this.PortInstance] != null)
			{
				// Without that bit the count comes from the XML map entry for this instance, and a
				// missing or null entry leaves the count at 0.
				driverCount = (UInt16)(driverInfoFromXml[this.PortInstance].Count);
			}
            var dummyDrivers = new List<DriverInfo>(driverCount);
            if (EnumHelper.IsBitSetUInt64(ownerDeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.VirtualAccess_Router))
            {
                // The same bit decides where the drivers come from. The index runs from 0 through
                // driverCount / 24 inclusive, so a count of 50 gives reads 0, 1 and 2, and a count
                // of 0 still gives one read with index 0. Any failed read returns early and
                // discards the drivers gathered so far.
                for (ushort i = 0; i <= (driverCount / 24); ++i )
                {
                    var driverList = this.OwnerObject.Translator.ReadInstanceCompatibleDriversList(this.PortInstance, i);
                    if (driverList.ResultInfo.IsSuccess)
                    {
                        dummyDrivers.AddRange(driverList.ResponseData);
                    }
                    else
                    {
                        return driverList.ResultInfo;
                    }
                }
            }
            else if (driverCount > 0)
            {
                // Reached only when the count came from the XML map, which means the entry exists
                // and is non-null.
                dummyDrivers.AddRange(driverInfoFromXml[this.PortInstance]);
            }
            this.m_DefinitionDriverList = RemoveDuplicateDrivers(dummyDrivers);
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// only one driver with a specific driver code is kept.
        /// </summary>
        private ReadOnlyCollection<DriverInfo> RemoveDuplicateDrivers(List<DriverInfo> drivers)
        {
            // The first driver with a given DriverCode is kept and later ones with the same code
            // are ignored; a null list makes the foreach throw.
            Dictionary<UInt16, DriverInfo> driverCodeDriverInfoMap = new Dictionary<UInt16, DriverInfo>();
            foreach (var item in drivers)
            {
                if (!driverCodeDriverInfoMap.ContainsKey(item.DriverCode))
                {
                    driverCodeDriverInfoMap.Add(item.DriverCode, item);
                }
            }
            return new ReadOnlyCollection<DriverInfo>(new List<DriverInfo>(driverCodeDriverInfoMap.Values));
        }

        internal void UpdateItemForRating(ReadOnlySortedList<ushort, CompatibleDriverList> compatibleDrivers)
        {
            CompatibleDriverList drivers;
            if (!compatibleDrivers.TryGetValue(this.PortInstance, out drivers))
            {
                // Clearing the rating list makes CompatibleDrivers fall back to the definition
                // list.
                this.m_RatingDriverList = null;
            }
            else
            {
                this.m_RatingDriverList = drivers.DriverInfos;
            }
        }
    }
}
