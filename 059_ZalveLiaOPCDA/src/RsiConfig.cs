/*
 * Groups what one configuration needs to reach its target: the target and configuration names, the
 * password, the target's byte order, the serial parameters, its resource list and two request
 * queues.
 */
using System.Collections;

namespace ZalveLia.OPC.DA
{
    // configuration = set of resources (taken from DSX file)
    // configuration = application (as stated in ZalveLia 3.4)
    internal class RsiConfig
    {
        public IsaComList MyRsiReadManagerQueue { get; set; }
        public IsaComList MyRsiOtherRequestQueue { get; set; }

        public ArrayList ResourceList { get; set; }
        public string ConfigPassword { get; set; }
        public string ConfigName { get; set; }
        public bool TargetIsBigEndian { get; set; }
        public bool TargetIsMemoryLarge { get; set; }
        public string TargetName { get; set; }
        public netParamRSI RsiParameter { get; set; }

        public RsiConfig(string theTargetName, string theConfigName, string password, bool isBigEndian)
        {
            TargetName = theTargetName;
            ConfigName = theConfigName;
            // The 16 sets the port name buffer length. TargetIsMemoryLarge and both queues keep
            // their default values until they are assigned.
            RsiParameter = new netParamRSI(16);
            ResourceList = new ArrayList();
            ConfigPassword = password;
            TargetIsBigEndian = isBigEndian;
        }
    }
}
