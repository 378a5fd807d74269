/*
 * Event data for a tag, pairing an integer id with its name; both are writable properties.
 */
using System;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Events
{
    public class PVcTagEventArgs : EventArgs
    {
        public PVcTagEventArgs(int id, string name)
            : base()
        {
            this.Id = id;
            this.Name = name;
        }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
