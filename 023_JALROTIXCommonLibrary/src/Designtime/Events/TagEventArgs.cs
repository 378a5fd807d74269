using System;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
    /// <summary>
    /// Event data naming a tag by its id and name (the tag editor's address double-click).
    /// </summary>
    public class TagEventArgs : EventArgs
    {
        public TagEventArgs(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
