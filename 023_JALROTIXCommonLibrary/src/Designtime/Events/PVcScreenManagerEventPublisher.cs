/*
 * Defines the arguments and the publisher for screen and UDO notifications in the designer.
 * ScreenEventArgs carries a screen's id, number and name. The publisher exposes four screen events
 * (number changed, name changed, deleted, added) typed with ScreenEventArgs, and two UDO events
 * typed with NameEventArgs. Each Fire method packs its parameters into a new arguments object and
 * passes it, with the private backing event, to EventHelper.Fire. That call does nothing when
 * there are no subscribers and swallows exceptions from individual handlers.
 */
using System;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
    //-----------------------------------------------------------------------

    public class ScreenEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the three values exactly as given with no checks, so Name may be null and Id and
        /// Number may be any int.
        /// </summary>
        public ScreenEventArgs(int id, int number, string name)
        {
            Id = id;
            Number = number;
            Name = name;
        }
        public int Id
        {
            get;
            set;
        }

        public int Number
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }
    }

    //-----------------------------------------------------------------------

    public class PVcScreenManagerEventPublisher
    {
        private event EventHandler<ScreenEventArgs> m_ScreenNumberChangedEvent;
        private event EventHandler<ScreenEventArgs> m_ScreenNameChangedEvent;
        private event EventHandler<ScreenEventArgs> m_ScreenDeletedEvent;
        private event EventHandler<ScreenEventArgs> m_ScreenAddedEvent;
        /// <summary>
        /// The UDO events reuse NameEventArgs, so their handlers receive only an id and a name,
        /// with no number.
        /// </summary>
        private event EventHandler<NameEventArgs> m_UDOAddedEvent;
        private event EventHandler<NameEventArgs> m_UDODeletedEvent;

        #region Events

        public event EventHandler<NameEventArgs> UDOAddedEvent
        {
            add { m_UDOAddedEvent += value; }
            remove { m_UDOAddedEvent -= value; }
        }

        public event EventHandler<NameEventArgs> UDODeletedEvent
        {
            add { m_UDODeletedEvent += value; }
            remove { m_UDODeletedEvent -= value; }
        }


        public event EventHandler<ScreenEventArgs> ScreenNumberChangedEvent
        {
            add { m_ScreenNumberChangedEvent += value; }
            remove { m_ScreenNumberChangedEvent -= value; }
        }

        public event EventHandler<ScreenEventArgs> ScreenNameChangedEvent
        {
            add { m_ScreenNameChangedEvent += value; }
            remove { m_ScreenNameChangedEvent -= value; }
        }

        public event EventHandler<ScreenEventArgs> ScreenDeletedEvent
        {
            add { m_ScreenDeletedEvent += value; }
            remove { m_ScreenDeletedEvent -= value; }
        }

        public event EventHandler<ScreenEventArgs> ScreenAddedEvent
        {
            add { m_ScreenAddedEvent += value; }
            remove { m_ScreenAddedEvent -= value; }
        }
        #endregion Events

        #region Fire Methods
        /// <summary>
        /// The id, number and name are copied unchanged into the arguments; which of them actually
        /// changed is not marked.
        /// </summary>
        public void FireScreenNumberChangedEvent(int screenId, int screenNumber, String screenName)
        {
            // One new ScreenEventArgs is built per call and shared by every handler. Its
            // properties are settable, so a change made by one handler is seen by the handlers
            // that run after it in the same firing.
            ScreenEventArgs args = new ScreenEventArgs(screenId, screenNumber, screenName);
            EventHelper.Fire(m_ScreenNumberChangedEvent, this, args);
        }

        public void FireScreenNameChangedEvent(int screenId, int screenNumber, String screenName)
        {
            ScreenEventArgs args = new ScreenEventArgs(screenId, screenNumber, screenName);
            EventHelper.Fire(m_ScreenNameChangedEvent, this, args);
        }

        public void FireScreenDeletedEvent(int screenId, int screenNum, String screenName)
        {
            ScreenEventArgs args = new ScreenEventArgs(screenId, screenNum, screenName);
            EventHelper.Fire(m_ScreenDeletedEvent, this, args);
        }

        public void FireScreenAddedEvent(int screenId, int screenNumber, String screenName)
        {
            ScreenEventArgs args = new ScreenEventArgs(screenId, screenNumber, screenName);
            EventHelper.Fire(m_ScreenAddedEvent, this, args);
        }

        /// <summary>
        /// Raises UDODeletedEvent with the given id and name; nothing happens if no handler is
        /// attached.
        /// </summary>
        public void FireUDODeletedEvent(int udoId, String udoName)
        {
            NameEventArgs args = new NameEventArgs(udoId, udoName);
            EventHelper.Fire(m_UDODeletedEvent, this, args);
        }

        public void FireUDOAddedEvent(int udoId, String udoName)
        {
            NameEventArgs args = new NameEventArgs(udoId, udoName);
            EventHelper.Fire(m_UDOAddedEvent, this, args);
        }
        #endregion Fire Methods
    }
}
