/*
 * Publishes three locale notifications, each carrying only an empty EventArgs: the application
 * language changed, its text changed, and the locale preference list changed. Subscriptions go
 * through explicit accessors onto private backing events. The Fire methods pass those events to
 * EventHelper.Fire, so one failing handler does not stop the rest from running.
 */
using System;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
	public class PVcLocaleManagerEventPublisher
	{
		#region Event Definitions

		/// <summary>
		/// The backing events stay private, so outside code can only subscribe or unsubscribe, and
		/// only the Fire methods below can raise them.
		/// </summary>
		private event EventHandler<EventArgs> m_AppLanguageChangedEvent;
		private event EventHandler<EventArgs> m_AppLanguageTextChangedEvent;
		private event EventHandler<EventArgs> m_LocalePreferenceListChangedEvent;

		#endregion Event Definitions

		#region Events

		public event EventHandler<EventArgs> AppLanguageChangedEvent 
		{
			add { m_AppLanguageChangedEvent += value; }
			remove { m_AppLanguageChangedEvent -= value; }
		}
		
		public event EventHandler<EventArgs> AppLanguageTextChangedEvent 
		{
			add { m_AppLanguageTextChangedEvent += value; }
			remove { m_AppLanguageTextChangedEvent -= value; }
		}

		public event EventHandler<EventArgs> LocalePreferenceListChangedEvent 
		{
			add { m_LocalePreferenceListChangedEvent += value; }
			remove { m_LocalePreferenceListChangedEvent -= value; }
		}

		#endregion Events

		#region Fire Methods

		public void FireAppLanguageChangedEvent()
		{
			EventArgs args = new EventArgs();
			EventHelper.Fire(m_AppLanguageChangedEvent, this, args);
		}
		
		public void FireAppLanguageTextChangedEvent()
		{
			EventArgs args = new EventArgs();
			EventHelper.Fire(m_AppLanguageTextChangedEvent, this, args);
		}

		public void FireLocalePreferenceListChangedEvent()
		{
			EventArgs args = new EventArgs();
			EventHelper.Fire(m_LocalePreferenceListChangedEvent, this, args);
		}
		#endregion Fire Methods
	}
}
