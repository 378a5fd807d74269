/*
 * Keeps a BootP selection held by its owner and an integer drive parameter in step in both
 * directions, translating through a selection-to-value map and its reverse. When the parameter is
 * read, the value is mapped back to a selection and reported as if the owner had read it. When a
 * selection is written, it is mapped and written to the parameter. A shared flag stops one
 * direction from running while the other is in progress, and timestamps drop stale values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Router
{
    class BootPParameterSync
    {
        private DpiBootPEnable m_owner;
        private IDpiParameterInstance m_parameter;
        private IDictionary<BootPSelection, int> _bootPToPar;
        private IDictionary<int, BootPSelection> _parToBootP;
        private Response<BootPSelection> m_callback;
        private DirectUpdate m_update = new DirectUpdate();
        
        public BootPParameterSync(DpiBootPEnable owner, IDpiParameterInstance bootPParameter, IDictionary<BootPSelection, int> bootPToPar, Response<BootPSelection> callback)
        {
            m_owner = owner;
            m_parameter = bootPParameter;
            m_callback = callback;
            _bootPToPar = bootPToPar;
            // The reverse map is built from the given map, and two selections mapped to the same
            // value make Dictionary.Add throw, so the map must be one-to-one.
            _parToBootP = new Dictionary<int, BootPSelection>();
            foreach (KeyValuePair<BootPSelection, int> pair in _bootPToPar)
            {
                _parToBootP.Add(pair.Value, pair.Key);
            }

            // Without a parameter no update is subscribed, so parameter reads are never forwarded
            // and UpdateParameterForBootP cancels.
            if (m_parameter.IsNull())
            {
                return;
            }

            m_update.CallbackData = CallbackData.ReadValue;
            
            //If the parameter value is set, use that callback too.
            m_update.Items.Add(bootPParameter.InternalValue);
            m_update.Update += new EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>>(Parameter_Update);
        }
        
        /// <summary>
        /// Only updates whose source is this parameter's value object are acted on, and the
        /// returned result is discarded.
        /// </summary>
        void Parameter_Update(object sender, ElnoVan.EventArgs<DirectUpdateInfo> e)
        {
            if (e.Value.DataSource.RefEquals(m_parameter.InternalValue))
            {
                UpdateBootPForParameter((KindredData<DpiParameterData>)e.Value.Data);
            }
        }
        
        private int m_synchronizing = 0;
        
        private ResultInfo UpdateBootPForParameter(KindredData<DpiParameterData> paramValue)
        {
            // Set while either direction runs, so a parameter update arriving during this object's
            // own write is canceled rather than echoed back to the owner.
            if (m_synchronizing != 0)
            {
                return ResultInfo.GetCanceledResult();
            }
            m_synchronizing = 1;
            try
            {
                DateTime lastReadTime = m_owner.LastRead.UtcTimeStamp;
                // A value no newer than the owner's last read is canceled, unless the owner has
                // never been read and its timestamp is still DateTime.MinValue.
                if (paramValue.UtcTimeStamp <= lastReadTime && lastReadTime != DateTime.MinValue)
                {
                    return ResultInfo.GetCanceledResult();
                }
                BootPSelection converted;
                // Example: if the map sends some selection S to 1, a parameter value of 1 becomes
                // S, and a value with no entry yields an error result.
                if (!_parToBootP.TryGetValue((int)paramValue.Value_Data.GetUIntToWrite(), out converted))
                {
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantWriteBootP_Header, string.Empty));
                }
                //Mimic a read from the BootPValue.
                m_owner.SetLastRead(converted, paramValue.UtcTimeStamp);
                // Listeners get the owner's full data built for the converted selection, stamped
                // with the parameter's timestamp.
                m_owner.Owner.FireDataRead(new DataChangingDatum(this.m_owner.GetFullData2(converted, paramValue.UtcTimeStamp), m_owner, ResultInfo.GetSuccessResult()));
                
                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                m_synchronizing = 0;
            }
        }

        
        public ResultInfo UpdateParameterForBootP(KindredData<BootPSelection> bootPValue)
        {
            if (m_parameter.IsNull())
            {
                return ResultInfo.GetCanceledResult();
            }
            if (m_synchronizing != 0)
            {
                return ResultInfo.GetCanceledResult();
            }
            m_synchronizing = 1;
            try
            {
                DateTime lastReadTime = m_parameter.InternalValue.LastRead.UtcTimeStamp;
                // A selection no newer than the parameter's last read is canceled, so an older
                // value never overwrites a fresher one.
                if (bootPValue.UtcTimeStamp <= lastReadTime)
                {
                    return ResultInfo.GetCanceledResult();
                }
                int converted;
                if (!_bootPToPar.TryGetValue(bootPValue.Value_Data, out converted))
                {
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantWriteBootP_Header, string.Empty));
                }
                // The mapped integer is written synchronously at polled priority, and that write's
                // own result is returned.
                return m_parameter.InternalValue.SynchronousWrite(DpiParameterData.Create((uint)converted, m_parameter.Descriptor), MessagePriority.Polled).ResultInfo;
            }
            finally
            {
                m_synchronizing = 0;
            }
        }
    }
}
