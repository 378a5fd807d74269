/*
 * Holds the connection settings of one resource within a configuration: driver, names, primary and
 * secondary IP addresses, serial parameters and an optional custom driver object. It orders
 * resources by configuration name and then by resource name, so a sorted list keeps each
 * configuration's resources together.
 */
using System;

namespace ZalveLia.OPC.DA
{
    internal class ConfigResource : IComparable
    {
        public ushort resNumber;
        public string DriverName = "";
        public string ConfigName = "";
        public string ResourceName = "";
        public string IpAddress = "";
        public string IpSecondary = "";
        /// <summary>
        /// The serial parameters start with a 16-character (0x10) port name buffer.
        /// </summary>
        public netParamRSI RsiParameter = new netParamRSI(0x10);
        public IDeviceConnect CustomDriverParam = null;

        #region IComparable Members

        ///<summary>
        ///Compares first by ConfigurationName, then by ResourceName. 
        ///</summary>
        public int CompareTo(object obj)
        {
            ConfigResource objReferenced = null;

            if (obj is ConfigResource)
            {
                objReferenced = (ConfigResource)obj;
            }
            else
            {
                // A null argument also fails the type test, so null throws here instead of sorting
                // first.
                throw new ArgumentException("Object is not a ConfigResource.");
            }

            if (objReferenced == null)
            {
                return (1);
            }

            // Example: ConfigName "A" against "B" gives -1 before resource names are looked at.
            // Only equal configuration names fall through to the resource-name comparison.
            if (string.Compare(ConfigName, objReferenced.ConfigName) < 0)
            {
                return (-1);
            }
            else if (string.Compare(ConfigName, objReferenced.ConfigName) == 0)
            {
                if (string.Compare(ResourceName, objReferenced.ResourceName) < 0)
                {
                    return (-1);
                }
                else
                {
                    return (string.Compare(ResourceName, objReferenced.ResourceName) == 0 ? 0 : 1);
                }
            }
            else
            {
                return (1);
            }
        }
        #endregion
    }
}
