/*
 * Host-IO variant reporting the ParameterValue host type. It builds eight to-drive and eight
 * to-network datalinks from two consecutive runs of parameters. Each parameter is registered with
 * a DirectUpdate whose handler uses the parameter number to push present-value changes into the
 * matching datalink.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.DeviceLogix;
using BRIROTO.DataModel.EventArgParams;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal class DpiHostIoTorrozaValueClass : DpiHostIoClass
    {
        #region Constructor
        /// <summary>
        /// Wiring happens in the constructor, so every instance, including one made by
        /// CloneWithoutData, forwards updates.
        /// </summary>
        public DpiHostIoTorrozaValueClass()
        {
            m_update.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_update_Update);
            m_update.CallbackData = CallbackData.PresentValue;
        }

        /// <summary>
        /// Sources that are not parameter values, or whose number is not a datalink parameter, are
        /// ignored.
        /// </summary>
        private void m_update_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            IDpiBasicParameterValue parValue = e.Value.DataSource as IDpiBasicParameterValue;
            IUpdatable datalink;
            if (parValue.IsNotNull() && m_parToDatalink.TryGetValue(parValue.Owner.Number, out datalink))
            {
                datalink.UpdateValue(((KindredData<DpiParameterData>)e.Value.Data).Value_Data.GetUIntToWrite(), e.Value.Data.UtcTimeStamp);
            }
        }
        #endregion

        /// <summary>
        /// ToDrive1 and ToNetwork1 give the first parameter numbers. For example, 10 and 20 produce
        /// to-drive parameters 10–17 and to-network parameters 20–27, each tagged with index 0–7.
        /// Overlapping runs leave the later datalink in m_parToDatalink for a shared number.
        /// </summary>
        protected override void ParseDatalinks(XmlNode node, out IList<IDpiTorrozaDatalinkValue> toDrive, out IList<IDpiTorrozaDatalinkValue> toNetwork)
        {
            toDrive = new List<IDpiTorrozaDatalinkValue>();
            toNetwork = new List<IDpiTorrozaDatalinkValue>();
            
            ushort toDriveFirst, toNetworkFirst;
            if ( Math2.TryParseInteger(node.Attributes["ToDrive1"].Value, out toDriveFirst) == false ||
                 Math2.TryParseInteger(node.Attributes["ToNetwork1"].Value, out toNetworkFirst) == false )
            {
                throw new Exception("Invalid value for datalink parameter number");
            }
            DpiTorrozaValueDatalinkValue tempDl;
            ushort curPar;

            for(ushort i = 0; i < 8; i++)
            {
                // The ushort cast wraps, so a start of 65535 gives 65535, 0, 1 and so on.
                curPar = (ushort)(toDriveFirst + i);
                // The boolean is true for the to-drive run and false for the to-network run below.
                tempDl = new DpiTorrozaValueDatalinkValue(this, Parameters.Parameters[curPar], true, i);
                toDrive.Add(tempDl);
                m_parToDatalink[curPar] = tempDl;
                m_update.Items.Add(tempDl.Parameter.InternalValue);

                curPar = (ushort)(toNetworkFirst + i);
                tempDl = new DpiTorrozaValueDatalinkValue(this, Parameters.Parameters[curPar], false, i);
                toNetwork.Add(tempDl);
                m_parToDatalink[curPar] = tempDl;
                m_update.Items.Add(tempDl.Parameter.InternalValue);
            }
        }

        protected override CacheableObject CloneWithoutData()
        {
            return new DpiHostIoTorrozaValueClass();
        }

        public override DpiHostType HostType
        {
            get
            {
                return DpiHostType.ParameterValue;
            }
        }

        #region Private data
        /// <summary>
        /// Receives the InternalValue of all sixteen datalink parameters.
        /// </summary>
        DirectUpdate m_update = new DirectUpdate();
        /// <summary>
        /// Parameter number to datalink, filled only by ParseDatalinks.
        /// </summary>
        Dictionary<ushort, IUpdatable> m_parToDatalink = new Dictionary<ushort, IUpdatable>();
        #endregion
    }
}
