using System;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Events
{
    /// <summary>
    /// Holds the project organizer's events and raises them for the organizer service.
    /// </summary>
    public class PVcProjectOrganizerEventPublisher
    {
        public event EventHandler<EventArgs> PVcApplicationCreatedEvent;
        public event EventHandler<EventArgs> PVcApplicationClosedEvent;
        public event EventHandler<EventArgs> PVcApplicationSavedEvent;
        public event EventHandler<EventArgs> PVcApplicationDirtyEvent;
        public event EventHandler<EventArgs> PVcValidityChangedEvent;
        public event EventHandler<EventArgs> CCWHMINodeAddedEvent;
        public event EventHandler<EventArgs> CCWHMINodeRemovedEvent;
        /// <summary>
        /// Handlers for the screen events must take PVcScreenEventArgs. The tag event takes
        /// PVcTagEventArgs, and the rest take plain EventArgs.
        /// </summary>
        public event EventHandler<PVcScreenEventArgs> PVcScreenAddedEvent;
        public event EventHandler<PVcScreenEventArgs> PVcScreenDeletedEvent;
        public event EventHandler<PVcScreenEventArgs> PVcScreenNameChangedEvent;
        public event EventHandler<PVcScreenEventArgs> PVcScreenNumberChangedEvent;
        public event EventHandler<PVcTagEventArgs> TagAddressDoubleClickedEvent;

        /// <summary>
        /// Every Fire method passes this publisher as the sender, not the organizer service that
        /// calls it.
        /// </summary>
        public void FirePVcApplicationCreatedEvent() { EventHelper.Fire(PVcApplicationCreatedEvent, this, EventArgs.Empty); }
        public void FirePVcApplicationClosedEvent() { EventHelper.Fire(PVcApplicationClosedEvent, this, EventArgs.Empty); }
        public void FirePVcApplicationSavedEvent() { EventHelper.Fire(PVcApplicationSavedEvent, this, EventArgs.Empty); }
        public void FirePVcApplicationDirtyEvent() { EventHelper.Fire(PVcApplicationDirtyEvent, this, EventArgs.Empty); }
        public void FirePVcValidityChangedEvent() { EventHelper.Fire(PVcValidityChangedEvent, this, EventArgs.Empty); }
        /// <summary>
        /// The four screen events carry the same id, number and name, so a handler shared between
        /// them cannot tell from its arguments which change happened.
        /// </summary>
        public void FirePVcScreenAddedEvent(int id, int number, string name) { EventHelper.Fire(PVcScreenAddedEvent, this, new PVcScreenEventArgs(id, number, name)); }
        public void FirePVcScreenDeletedEvent(int id, int number, string name) { EventHelper.Fire(PVcScreenDeletedEvent, this, new PVcScreenEventArgs(id, number, name)); }
        public void FirePVcScreenNameChangedEvent(int id, int number, string name) { EventHelper.Fire(PVcScreenNameChangedEvent, this, new PVcScreenEventArgs(id, number, name)); }
        public void FirePVcScreenNumberChangedEvent(int id, int number, string name) { EventHelper.Fire(PVcScreenNumberChangedEvent, this, new PVcScreenEventArgs(id, number, name)); }
        /// <summary>
        /// The tag event carries only an id and a name, with no screen number.
        /// </summary>
        public void FireTagAddressDoubleClickedEvent(int id, string name) { EventHelper.Fire(TagAddressDoubleClickedEvent, this, new PVcTagEventArgs(id, name)); }
    }
}
