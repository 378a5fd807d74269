/*
 * Keeps a write-enabled value's LastRead in step with a write-mask value. SetWriteMask registers
 * the mask source with a DirectUpdate that raises its Update event with main-thread callback data.
 * Each update from the current source is passed to the owner through UpdateLastRead, unless it is
 * not newer than the mask's own last read.
 */
using System;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

using DataUtils = BRIROTO.DataModel.DataObjectUtilities;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class WriteMaskSync
    {
        private DpiWriteEnabledValue m_owner;
        private IDpiWriteMaskActiveValue m_syncTo;
        /// <summary>
        /// Reentrancy guard: set while UpdateWriteEnableForMask runs, so a nested update is
        /// cancelled instead of recursing.
        /// </summary>
        private Boolean m_synchronizing;
        private DirectUpdate m_update = new DirectUpdate();

        public WriteMaskSync(DpiWriteEnabledValue owner)
        {
            m_owner = owner;
            m_update.CallbackData = CallbackData.MainThread;
            m_update.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(SyncTo_Update);
        }

        public void SetWriteMask(IDpiWriteMaskActiveValue syncTo)
        {
            // Clearing first ensures that at most one mask source is watched. Passing null simply
            // stops synchronization.
            m_update.Items.Clear();
            m_syncTo = syncTo;
            if (syncTo.IsNotNull())
                m_update.Items.Add(syncTo);
        }

        private void SyncTo_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            // Updates from any source other than the current mask are ignored, including those
            // from a previously registered one.
            if (RefEqualityExtensions.RefEquals(e.Value.DataSource, m_syncTo))
                UpdateWriteEnableForMask((KindredData<PortMask>)e.Value.Data);
        }

        private ResultInfo UpdateWriteEnableForMask(KindredData<PortMask> maskValue)
        {
            if (m_synchronizing)
                return ResultInfo.GetCanceledResult();

            m_synchronizing = true;
            try
            {
                DateTime writeMaskTimeStamp = m_syncTo.LastRead.UtcTimeStamp;
                // A value that is not newer than the mask's last read is skipped, unless that
                // timestamp is MinValue, meaning the mask has never been read. For example, a
                // value stamped 10:00 against a last read of 10:05 is skipped.
                if (maskValue.UtcTimeStamp <= writeMaskTimeStamp && writeMaskTimeStamp != DateTime.MinValue)
                    return ResultInfo.GetCanceledResult();

                m_owner.UpdateLastRead(new ResponseMessage<KindredData<PortMask>>(maskValue, maskValue.UtcTimeStamp));

                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                m_synchronizing = false;
            }
        }
    }
}
