/*
 * Turns control bar button presses and releases into new command words and supplies the control
 * bar layout as a readable value. SetCommandButtonPressed and SetCommandButtonReleased start from
 * the owner's last written command word and rewrite only the button's LogicCommandMask bits. They
 * then send the result at highest priority through the owner's CommandBits. PerformRead backs the
 * sync and async reads: it looks up the layout for the drive's series number, caches it in
 * LastRead and raises the owner's data read event.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	class DsiControlBar : IDsiControlBar
	{
		internal DsiControlBar(DsiDriveNetworkIo owner)
		{
			m_owner = owner;

			// Readers get the default bar before any read has run, and its DateTime.MinValue stamp
			// stands apart from the UtcNow stamps that PerformRead sets.
			LastRead = new KindredData<IStdDrvControlBarInfo>(DateTime.MinValue, DefaultControlBar);
		}
		public CanWorkResult CanRead() { return EventSource.CanRead(); }
		public IStdDrvControlBarInfo DefaultControlBar { get { return StdDrvControlBarInfo.DefaultDsiControlBar; } }
		public IDsiDriveNetworkIo Owner { get { return m_owner; } }

		/// <summary>
		/// Worked case: with last command 0x0005, LogicCommandMask 0x0003 and the status bit set,
		/// 0x0005 &amp; ~0x0003 = 0x0004, then OR PressedTrueCommand 0x0002 gives 0x0006. Bits
		/// outside the mask keep their last written state.
		/// </summary>
		public ResponseMessage SetCommandButtonPressed(IStdDrvControlBarButtonInfo buttonPressed, DsiInternalValue reference)
		{
			ushort networkState = (UInt16)Owner.StatusBits.LastRead.Value_Data;
			ushort networkCommand = (UInt16)Owner.CommandBits.LastWritten.Value_Data;

			// The drive's current status for this button chooses which command the press sends, so
			// the same button can toggle a function on or off.
			if ((networkState & buttonPressed.LogicStatusMask) > 0) //network state is true
			{
				networkCommand &= (ushort)~(buttonPressed.LogicCommandMask);
				networkCommand |= buttonPressed.PressedTrueCommand;
			}
			else {
				networkCommand &= (ushort)~(buttonPressed.LogicCommandMask);
				networkCommand |= buttonPressed.PressedFalseCommand;
			}
			return m_owner.CommandBits.SynchronousWrite((DsiNetworkCommands)networkCommand, MessagePriority.Highest);
		}
		/// <summary>
		/// A release does not depend on drive status; it always writes ReleasedCommand into the
		/// masked bits.
		/// </summary>
		public ResponseMessage SetCommandButtonReleased(IStdDrvControlBarButtonInfo buttonReleased, DsiInternalValue reference)
		{
			ushort networkCommand = (UInt16)Owner.CommandBits.LastWritten.Value_Data;
			networkCommand &= (ushort)~(buttonReleased.LogicCommandMask);
			networkCommand |= buttonReleased.ReleasedCommand;

			return m_owner.CommandBits.SynchronousWrite((DsiNetworkCommands)networkCommand, MessagePriority.Highest);
		}
		private readonly DsiDriveNetworkIo m_owner;

		// IChangingValue implementation
		public void BeginRead(MessagePriority priority, Object userToken, Response<KindredData<IStdDrvControlBarInfo>> callback)
		{
			ThreadInvoker.BeginInvoke(new Func<object, Response<KindredData<IStdDrvControlBarInfo>>, ResponseMessage<KindredData<IStdDrvControlBarInfo>>>(PerformRead),
				userToken, callback);
		}
		public void BeginRead(MessagePriority priority, object userToken, Response callback)
		{
			// The untyped callback is wrapped in a typed one that forwards the same response; a
			// null callback stays null, so PerformRead queues nothing.
			ThreadInvoker.BeginInvoke(new Func<object, Response<KindredData<IStdDrvControlBarInfo>>, ResponseMessage<KindredData<IStdDrvControlBarInfo>>>(PerformRead),
				userToken, (callback == null) ? null : new Response<KindredData<IStdDrvControlBarInfo>>(response =>
				{	callback(response);	}));
		}
		public ResponseMessage<KindredData<IStdDrvControlBarInfo>> SynchronousRead(MessagePriority priority) { return PerformRead(null, null); }
		ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority) { return PerformRead(null, null); }
		/// <summary>
		/// An unknown series falls back to the default DSI bar, so the stored value is never null.
		/// Listeners are notified before the callback is queued on ThreadInvoker.
		/// </summary>
		ResponseMessage<KindredData<IStdDrvControlBarInfo>> PerformRead(object userToken, Response<KindredData<IStdDrvControlBarInfo>> callback)
		{
			StdDrvControlBarInfo bar = StdDrvControlBarInfo.GetControlBarInfo(Owner.Owner, Owner.DeviceInfo.SeriesNumber);
			if (ReferenceEquals(bar, null))
				bar = StdDrvControlBarInfo.DefaultDsiControlBar;

			var lastRead = new KindredData<IStdDrvControlBarInfo>(DateTime.UtcNow, bar); 
			LastRead = lastRead;
			ResponseMessage<KindredData<IStdDrvControlBarInfo>> result = new ResponseMessage<KindredData<IStdDrvControlBarInfo>>(lastRead, lastRead.UtcTimeStamp);

            m_owner.FireDataRead(new DataChangingInfo(new DataChangingDatum(lastRead, this, result.ResultInfo)));

			if (callback != null)
				ThreadInvoker.BeginInvoke(callback, result);

			return result;
		}

		public KindredData<IStdDrvControlBarInfo> LastRead { get; private set; }
		KindredData IChangingValue.LastRead { get { return LastRead; } }
		public IConnection Connection { get { return m_owner.Node.Connection; } }
		public IEventSource EventSource { get { return m_owner; } }
	}
}
