/*
 * Raises a single notification that the panel device selection changed, routing subscriptions
 * through a private backing event and delivery through EventHelper.Fire, which discards handler
 * exceptions.
 */
using System;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
	public class PVcScreenEditorEventPublisher 
	{
		private event EventHandler<EventArgs> m_PanelDeviceSelectionChangedEvent;
		
		#region Events

		public event EventHandler<EventArgs> PanelDeviceSelectionChangedEvent 
		{
			add { m_PanelDeviceSelectionChangedEvent += value; }
			remove { m_PanelDeviceSelectionChangedEvent -= value; }
		}

		#endregion Events

		#region Fire Methods

		public void FirePanelDeviceSelectionChangedEvent()
		{
			EventArgs args = new EventArgs();
			EventHelper.Fire(m_PanelDeviceSelectionChangedEvent, this, args);
		}
		#endregion Fire Methods
	}
}
