/*
 * Event data describing a screen by id, number and name, all set in the constructor and writable
 * afterwards by handlers.
 */
using System;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Events
{
    public class PVcScreenEventArgs : EventArgs
    {
        public PVcScreenEventArgs(int id, int number, string name)
            : base()
        {
            this.Id = id;
            this.Number = number;
            this.Name = name;
        }

        public int Id { get; set; }

        public int Number { get; set; }

        public string Name { get; set; }
    }
}
