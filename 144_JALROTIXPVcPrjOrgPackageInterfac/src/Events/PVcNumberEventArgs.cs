/*
 * Event data pairing an integer id with an integer number; both properties stay writable after
 * construction.
 */
using System;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Events
{
    public class PVcNumberEventArgs : EventArgs
    {
        public PVcNumberEventArgs(int id, int number)
            : base()
        {
            this.Id = id;
            this.Number = number;
        }
        public int Id { get; set; }
        public int Number { get; set; }
    }
}
