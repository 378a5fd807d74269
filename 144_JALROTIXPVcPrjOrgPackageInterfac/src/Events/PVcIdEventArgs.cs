/*
 * Event data carrying a single integer id, which handlers can still change after construction.
 */
using System;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Events
{
    public class PVcIdEventArgs : EventArgs
    {
        public PVcIdEventArgs(int id )
            : base()
        {
            this.Id = id;           
        }
        public int Id { get; set; }
    }
}
