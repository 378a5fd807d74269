/*
 * Holds the drive's last network status word, which the owning network IO module sets through
 * SetLastRead. Instead of raising an event itself, it adds its change to the caller's batch.
 * Running tests the Active bit of that word. Events and reads for trending come from the owner's
 * node.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	class DsiStatus : IDsiStatus
	{
		#region internal methods
		internal DsiStatus(DsiDriveNetworkIo owner)
		{
			m_owner = owner;
			// Until the first status arrives, the word is zero with a DateTime.MinValue stamp, so
			// Running reads false.
			LastRead = new KindredData<DsiNetworkStatuses>(DateTime.MinValue, 0, string.Empty, (decimal)0);
		}
		/// <summary>
		/// Appending to toReadSend lets the caller send this change in the same event as other
		/// data.
		/// </summary>
		internal void SetLastRead(KindredData<DsiNetworkStatuses> lastRead, List<DataChangingDatum> toReadSend)
		{
			LastRead = lastRead;
			toReadSend.Add(new DataChangingDatum(lastRead, this, ResultInfo.GetSuccessResult()));
		}
		#endregion

		#region IDsiStatus Implementation
		public IDsiDriveNetworkIo Owner { get { return m_owner; } }
		public bool Running { get { return EnumHelper.IsBitSetUInt16(LastRead.Value_Data, DsiNetworkStatuses.Active); } }
		public KindredData<DsiNetworkStatuses> LastRead { get; private set; }

		KindredData IChangingValue.LastRead { get { return LastRead; } }
		public IConnection Connection { get { return m_owner.Owner.Node.Connection; } }

		// ITrendable.  Specifically required for FastPoll
		public IEventSource EventSource { get { return m_owner.Node; } }
		public DataUsage DataUsage { get { return DataUsage.StatusBits; } }
		public IReadableValue ReadSource { get { return m_owner.Node.StatusFeedback; } }
		#endregion
		private readonly DsiDriveNetworkIo m_owner;
	}
}
