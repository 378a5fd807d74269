/*
 * Keeps the devices owned by one project and a separate list of names already handed out, and
 * builds names that do not clash. The two are updated independently: AddRADeviceNode checks only
 * device entry names, the GetUnique methods check only the name list, and RemoveDevice clears
 * both. The save code stores one instance in the project's module extension. Serialization writes
 * nothing and the deserializing constructor reads nothing, so a restored instance starts with both
 * lists empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRIROTO.DataModel;
using ZalveLia.Acf.Core.DistributedComponents;
using System.Resources;
using System.Windows;

namespace SELDALOR.DeviceManager
{
    [Serializable()]
    public class ProjectOwnedRADeviceNodes : ISerializable
    {
        private List<RADeviceNodeInfo> raDeviceNodes = new List<RADeviceNodeInfo>();

        /// <summary>
        /// These static dictionaries are shared by every instance in the process, not kept per
        /// project.
        /// </summary>
        public static Dictionary<string, Guid> ImageGuids = new Dictionary<string, Guid>();
        public static Dictionary<string, Guid> OnlineImageGuids = new Dictionary<string, Guid>();

        #region construction
        public ProjectOwnedRADeviceNodes()
            : base()
        {
        }

        protected ProjectOwnedRADeviceNodes(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion

        #region Public Properties
        public List<RADeviceNodeInfo> RADeviceNodes
        {
            get { return raDeviceNodes; }
        }

        List<string> m_raDeviceNodeUniqueNames = new List<string>();
        public List<string> RADeviceNodeUniqueNames
        {
            get { return m_raDeviceNodeUniqueNames; }
        }

        private void AddUniqueName(string uniqueName)
        {
                if (!RADeviceNodeUniqueNames.Contains(uniqueName))
                {
                    RADeviceNodeUniqueNames.Add(uniqueName);
                }
        }
        #endregion Public Properties

        #region SerializeID

        public string GetUniqueName(string name)
        {
            int i = 1;
            // A suffix is always added, even when the bare name is free. For example, "Pump" gives
            // "Pump_1", or "Pump_2" if "Pump_1" is taken. The result is registered, so the next
            // call gives the next number.
            string nextAttempt = name + "_" + i;
            while (RADeviceNodeUniqueNames.Contains(nextAttempt))
            {
                i++;
                nextAttempt = name + "_" + i;
            }
            AddUniqueName(nextAttempt);
            return nextAttempt;
        }

        public string GetUniqueCopyName(string name)
        {
            string copyOfPrefix = Resources.CopyOf0;
            int i = 2;
            // First tries the CopyOf0 format with the name alone, then the Copy0Of1 format with a
            // counter starting at 2. The chosen name is registered.
            string nextAttempt = String.Format(copyOfPrefix, name);

            while (RADeviceNodeUniqueNames.Contains(nextAttempt))
            {
                string copyOfIndexedPrefix = Resources.Copy0Of1;
                nextAttempt = String.Format(copyOfIndexedPrefix, i, name);
                i++;
            }
            AddUniqueName(nextAttempt);
            return nextAttempt;
        }

        #endregion

        public List<NodeAddress> GetNodeAddresses()
        {
            List<NodeAddress> retList = new List<NodeAddress>();
            foreach (RADeviceNodeInfo dni in RADeviceNodes)
            {
                INetworkSettings networkSettings = dni.RootNode as INetworkSettings;
                if (networkSettings != null)
                {
                    try
                    {
                        // A device whose address lookup throws is skipped, and the other devices
                        // still contribute.
                        retList.AddRange(networkSettings.GetNodeAddresses());
                    }
                    catch { }
                }
            }
            return retList;
        }

        public void AppendUniqueName(string name)
        {
                AddUniqueName(name);
        }

        public bool TryUpdateUniqueName(string oldName, string newName)
        {
            bool retVal = true;
                if (RADeviceNodeUniqueNames.Contains(oldName))
                {
                    RADeviceNodeUniqueNames.Remove(oldName);
                    // If newName is already taken, the old name is put back and false is returned.
                    // If oldName was not listed, newName is added and true is returned without any
                    // clash check.
                    if (RADeviceNodeUniqueNames.Contains(newName))
                    {
                        newName = oldName;
                        retVal = false;
                    }
                }
            AddUniqueName(newName);
            return retVal;
        }

        public void UpdateUniqueName(string oldName, string newName)
        {
                if (RADeviceNodeUniqueNames.Contains(oldName))
                {
                    RADeviceNodeUniqueNames.Remove(oldName);
                }
            // No clash check is made. If newName is already listed, the add does nothing while
            // oldName is still removed, so the list gets one shorter.
            AddUniqueName(newName);
        }

        public void RemoveDevice(RADeviceNodeInfo info)
        {
            RADeviceNodes.Remove(info);
            // Removes the device's current name from the name list. Names registered in other ways
            // stay.
            RADeviceNodeUniqueNames.Remove(info.Name);
        }

        public RADeviceNodeInfo AddRADeviceNode(string defaultText)
        {
            RADeviceNodeInfo info = new RADeviceNodeInfo(this);

            int i = 1;
            // "Device" gives "Device1", then "Device2", with no separator, unlike GetUniqueName.
            // The chosen name is not added to the unique-name list.
            string name = defaultText + i;
            while (HasCustomInfo(name))
            {
                i++;
                name = defaultText + i;
            }
            info.Name = name;
            RADeviceNodes.Add(info);

            return info;
        }

        public bool HasCustomInfo(string name)
        {
            foreach (RADeviceNodeInfo info in raDeviceNodes)
            {
                if (info.Name == name)
                    return true;
            }

            return false;
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

        }
        #endregion
    }

}
