/*
 * Holds the fault-handling settings of one communication I/O module: which drive parameters choose
 * the action on comm, idle, peer and message faults, and which parameters hold the fault logic,
 * reference and datalink values. The constructor reads parameter numbers from XML attributes,
 * looks each one up in the owner's parameter table, and throws if a required one is missing. Each
 * fault-action parameter is wrapped in a value object and registered with one shared DirectUpdate.
 * When that update fires, the handler finds the wrapper by parameter number and passes it the new
 * raw value and timestamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal class DpiCommIoFault : IDpiCommIoFaultAction
    {
        private DpiCommIoClass m_owner;
        private DirectUpdate m_update = new DirectUpdate();
        private Dictionary<ushort, IUpdatable> m_parToUpdate = new Dictionary<ushort, IUpdatable>();
        /// <summary>
        /// Subscribing and setting AlwaysCallback come first because ParseFaultAction adds items to
        /// m_update. Comm and Idle actions, the logic and reference parameters and the datalinks
        /// must all be present; Peer and Message actions may stay null.
        /// </summary>
        public DpiCommIoFault(DpiCommIoClass owner, XmlNode initNode)
        {
            this.m_update.Update += m_update_Update;
            this.m_update.CallbackData = CallbackData.AlwaysCallback;
            this.m_owner = owner;
            //get our actions
            this.CommFaultAction = this.ParseFaultAction(initNode, "CommFaultAction");
            if (this.CommFaultAction.IsNull())
                throw new Exception("No CommFaultAction specified in XML");
            this.IdleFaultAction = this.ParseFaultAction(initNode, "IdleFaultAction");
            if (this.IdleFaultAction.IsNull())
                throw new Exception("No IdleFaultAction specified in XML");
            this.PeerFaultAction = this.ParseFaultAction(initNode, "PeerFaultAction");
            this.MessageFaultAction = this.ParseFaultAction(initNode, "MessageFaultAction");

            this.FaultConfigLogic = (IDpiParameterInstanceBit)this.ParseParam(initNode, "FaultConfigLogic");
            if (this.FaultConfigLogic.IsNull())
                throw new Exception("No FaultConfigLogic specified in XML");
            this.FaultConfigReference = this.ParseParam(initNode, "FaultConfigReference");
            if (this.FaultConfigReference.IsNull())
                throw new Exception("No FaultConfigReference specified in XML");
            //and our links
            foreach (XmlNode i in initNode.ChildNodes)
            {
                if (i.Name == "FaultConfigDatalinks")
                {
                    this.ParseFaultConfigDL(i);
                }
            }
            if (this.FaultConfigDatalinks.IsNull())
                throw new Exception("No FaultConfigDatalinks specified in XML");
        }

        /// <summary>
        /// Builds a run of consecutive parameters starting at ToDrive1. For example ToDrive1 = 300
        /// and Count = 4 gives parameters 300, 301, 302 and 303; Count = 0 gives an empty, non-null
        /// collection that still passes the constructor's check.
        /// </summary>
        private void ParseFaultConfigDL(XmlNode item)
        {
            ushort td1, count;
            string data = item.Attributes["ToDrive1"].Value;
            if (!Math2.TryParseInteger(data, out td1))
                throw new Exception("fault datalink has bad attribute");
            data = item.Attributes["Count"].Value;
            if (!Math2.TryParseInteger(data, out count))
                throw new Exception("fault datalink has bad attribute");
            var pars = new List<IDpiParameterInstance>();
            for (ushort k = 0; k < count; k++)
            {
                pars.Add(this.m_owner.Parameters.Parameters[(ushort)(td1 + k)]);
            }
            this.FaultConfigDatalinks = new ReadOnlyCollection<IDpiParameterInstance>(pars);
        }

        /// <summary>
        /// Returns null when the attribute is absent. Otherwise it wraps the enum parameter, adds
        /// its internal value to the shared update, and maps its number to the wrapper so
        /// m_update_Update can route changes. Dictionary.Add throws if two attributes name the same
        /// parameter number.
        /// </summary>
        private DpiCommIoFaultActionValue ParseFaultAction(XmlNode initNode, string attr)
        {
            var param = (IDpiParameterInstanceEnum)this.ParseParam(initNode, attr);
            if (param.IsNull())
                return null;
            var ret = new DpiCommIoFaultActionValue(this, param);
            this.m_update.Items.Add(param.InternalValue);
            this.m_parToUpdate.Add(param.Number, ret);
            return ret;
        }

        /// <summary>
        /// A missing attribute yields null, which lets callers treat the setting as optional. Text
        /// that does not parse as an integer throws instead.
        /// </summary>
        private IDpiParameterInstance ParseParam(XmlNode initNode, string attrStr)
        {
            var a = initNode.Attributes[attrStr];
            if (a.IsNull())
                return null;
            var str = a.Value;
            if (str.IsNull())
                return null;
            ushort num;
            if (!Math2.TryParseInteger(str, out num))
                throw new Exception(a + " has bad #");
            return this.m_owner.Parameters.Parameters[num];
        }

        /// <summary>
        /// Runs for each item in the shared update. Sources that are not basic parameter values, or
        /// whose parameter number was not registered, are ignored. A match receives the raw
        /// unsigned value together with the data's UTC timestamp.
        /// </summary>
        void m_update_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            var param = e.Value.DataSource as IDpiBasicParameterValue;
            if (param.IsNotNull())
            {
                IUpdatable help;
                if (this.m_parToUpdate.TryGetValue(param.Owner.Number, out help))
                {
                    help.UpdateValue(((KindredData<DpiParameterData>)e.Value.Data).Value_Data.GetUIntToWrite(), e.Value.Data.UtcTimeStamp);
                }
            }
        }
#region IDpiCommIoFaultAction Members

        public IDpiCommIoClass Owner
        {
            [DebuggerStepThrough]
            get { return this.m_owner; }
        }

        public IDpiCommIoFaultActionValue CommFaultAction { get; private set; }

        public IDpiCommIoFaultActionValue IdleFaultAction { get; private set; }

        /// <summary>
        /// Null when the XML has no PeerFaultAction attribute.
        /// </summary>
        public IDpiCommIoFaultActionValue PeerFaultAction { get; private set; }

        /// <summary>
        /// Null when the XML has no MessageFaultAction attribute.
        /// </summary>
        public IDpiCommIoFaultActionValue MessageFaultAction { get; private set; }

        public IDpiParameterInstanceBit FaultConfigLogic { get; private set; }
        public IDpiParameterInstance FaultConfigReference { get; private set; }
        public ReadOnlyCollection<IDpiParameterInstance> FaultConfigDatalinks { get; private set; }

#endregion
    }
}
