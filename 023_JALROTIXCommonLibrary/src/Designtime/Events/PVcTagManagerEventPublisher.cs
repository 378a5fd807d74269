using System;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
	public class PVcTagManagerEventPublisher
	{
		public event EventHandler<EventArgs> TagListChangedEvent;

		/// <summary>
		/// Raised with this publisher as sender and a new EventArgs.
		/// </summary>
		public void FireTagListChangedEvent()
		{
			EventHelper.Fire(TagListChangedEvent, this, new EventArgs());
		}
	}

	public class PVcSecurityManagerEventPublisher
	{
		public event EventHandler<EventArgs> RightListChangedEvent;

		/// <summary>
		/// Raised the same way for the right list.
		/// </summary>
		public void FireRightListChangedEvent()
		{
			EventHelper.Fire(RightListChangedEvent, this, new EventArgs());
		}
	}
}
