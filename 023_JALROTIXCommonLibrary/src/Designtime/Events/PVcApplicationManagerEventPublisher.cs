/*
 * Lets listeners subscribe to four parameterless notifications about an application (validation
 * started, validation complete, application invalid, application modified) and raises them on
 * request. Each public event's add and remove accessors forward to a private backing event. Each
 * Fire method builds a fresh EventArgs and hands that backing event to EventHelper.Fire, which
 * runs every handler separately and ignores any exception a handler throws.
 */
using System;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
	public class PVcApplicationManagerEventPublisher
	{
		private event EventHandler<EventArgs> m_ValidationStartedEvent;
		private event EventHandler<EventArgs> m_ValidationCompleteEvent;
		private event EventHandler<EventArgs> m_ApplicationInvalidEvent;
    private event EventHandler<EventArgs> m_ApplicationModifiedEvent;
		
		#region Events

		public event EventHandler<EventArgs> ValidationStartedEvent 
		{
			add { m_ValidationStartedEvent += value; }
			remove { m_ValidationStartedEvent -= value; }
		}
		
		public event EventHandler<EventArgs> ValidationCompleteEvent 
		{
			add { m_ValidationCompleteEvent += value; }
			remove { m_ValidationCompleteEvent -= value; }
		}

		public event EventHandler<EventArgs> ApplicationInvalidEvent 
		{
			add { m_ApplicationInvalidEvent += value; }
			remove { m_ApplicationInvalidEvent -= value; }
		}

    public event EventHandler<EventArgs> ApplicationModifiedEvent 
    {
      add { m_ApplicationModifiedEvent += value; }
      remove { m_ApplicationModifiedEvent -= value; }
    }

		#endregion Events

		#region Fire Methods

		public void FireValidationStartedEvent()
		{
			EventArgs args = new EventArgs();
			// If nobody has subscribed, the backing event is null and EventHelper.Fire returns
			// without doing anything.
			EventHelper.Fire(m_ValidationStartedEvent, this, args);
		}

		public void FireValidationCompleteEvent()
		{
			EventArgs args = new EventArgs();
			EventHelper.Fire(m_ValidationCompleteEvent, this, args);
		}

		public void FireApplicationInvalidEvent()
		{
			EventArgs args = new EventArgs();
			EventHelper.Fire(m_ApplicationInvalidEvent, this, args);
		}
		
		public void FireApplicationModifiedEvent()
    {
      EventArgs args = new EventArgs();
      EventHelper.Fire(m_ApplicationModifiedEvent, this, args);
		}
		#endregion Fire Methods
	}
}
