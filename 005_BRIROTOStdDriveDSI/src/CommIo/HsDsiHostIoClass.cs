/*
 * Builds datalink value objects for a drive from the "Datalinks" children of its DSI XML node and
 * keeps them current from parameter updates. Initialization is skipped in boot mode; otherwise it
 * fetches the device's parameter set and then parses each Datalinks node. Each parse creates four
 * consecutive to-drive links and four to-network links, records their parameter numbers, maps each
 * number to its link, and registers each parameter's internal value with a DirectUpdate. When that
 * DirectUpdate raises Update, the handler finds the link by parameter number and pushes the new
 * value and timestamp to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Capabilities;

namespace BRIROTO.StdDrive.DSI.CommIo
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    /// Implementation of the IHsDsiHostIo class
    /// </summary>
    ///--------------------------------------------------------------------------------
    internal class HsDsiHostIoClass : DsiModuleData, IHsDsiHostIoClass
    {
        internal const string IHsDsiHostIoGuid = "CDB1E883-2415-416D-A8C2-8A0422D000D8";

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor for the HsDsiHostIoClass class
        /// </summary>
        /// ------------------------------------------------------------------------------------------
        public HsDsiHostIoClass()
            : base(new Guid(IHsDsiHostIoGuid))
        {
            // Subscribed here so that items added to m_update later, in ParseDatalinks, are routed
            // to m_update_Update.
            m_update.Update += m_update_Update;
            m_update.CallbackData = CallbackData.Id;
        }

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// The node from the DSI XML file containing information about the parameters that exist on
        /// this device's tree
        /// </summary>
        /// ------------------------------------------------------------------------------------------
        public IDsiParameters Parameters { get; private set; }

        /// <summary>
        /// Watches the internal value of every datalink parameter; items are added only in
        /// ParseDatalinks.
        /// </summary>
        readonly DirectUpdate m_update = new DirectUpdate();

        /// <summary>
        /// Maps a parameter number to its link; assignment by indexer means a repeated number keeps
        /// only the latest link.
        /// </summary>
        Dictionary<UInt16, IUpdatable> m_parToDatalink
            = new Dictionary<UInt16, IUpdatable>();

        /// ------------------------------------------------------------------------------------------
        /// <summary>
        /// The list of datalinks that exist in this device's parameter set
        /// </summary>
        /// ------------------------------------------------------------------------------------------
        public HashSet<UInt16> DatalinkParameters
        {
            get { return m_datalinkParameters; }
        }

        /// <summary>
        /// Holds every parameter number used by any datalink set; repeats collapse into one entry.
        /// </summary>
        public HashSet<UInt16> m_datalinkParameters
            = new HashSet<UInt16>();

        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject,
            XmlNode loadNode, ProgressTask progressTask,
            InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Stays Nothing on the boot-mode early return, in which case no datalinks are built
            // and the port collections remain null.
            didInitializeFrom = InitializeFrom.Nothing;

            // Cannot initialize these settings in Boot Mode
            if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootMode))
                return ResultInfo.GetSuccessResult();

            // Must be set before the loop, because ParseDatalinks indexes Parameters.Parameters.
            Parameters = Owner.Data_GetValue<IDsiParameters>();

            // Any child other than "Datalinks" is ignored, and a second node for the same port
            // replaces that port's collections.
            foreach (XmlNode node in loadNode.ChildNodes)
            {
                switch (node.Name)
                {
                    // This is for the datalinks that we need
                    case "Datalinks":
                        {
                            ParseDatalinks(node);
                        }
                        break;
                }
            }

            didInitializeFrom = InitializeFrom.DsiXml;
            return ResultInfo.GetSuccessResult();
        }

        private void ParseDatalinks(XmlNode node)
        {
            var toDrivePort0 = new List<IHsDsiDatalinkValue>();
            var toNetworkPort0 = new List<IHsDsiDatalinkValue>();

            HsDsiDatalinkValue link;
            UInt16 param;

            UInt16 port, toDrive1, toNetwork1;

            // An absent attribute makes the indexer return null, so .Value throws rather than
            // reaching this check.
            if (!Math2.TryParseInteger(node.Attributes["Port"].Value, out port) ||
                !Math2.TryParseInteger(node.Attributes["ToDrive1"].Value, out toDrive1) ||
                !Math2.TryParseInteger(node.Attributes["ToNetwork1"].Value, out toNetwork1))
            {
                throw new Exception("Invalid value for datalink parameter number");
            }

            // Example: ToDrive1 = 101 and ToNetwork1 = 111 give to-drive parameters 101 to 104 and
            // to-network parameters 111 to 114.
            for (ushort i = 0; i < 4; i++)
            {
                // The ushort cast wraps, so 65535 + 1 becomes 0.
                param = (ushort)(toDrive1 + i);
                m_datalinkParameters.Add(param);
                // The third argument is true for the to-drive list and false for the to-network
                // list below.
                link = new HsDsiDatalinkValue(this, Parameters.Parameters[param], true);
                toDrivePort0.Add(link);
                m_parToDatalink[param] = link;
                // Registering the internal value is what makes DirectUpdate report this
                // parameter's changes.
                m_update.Items.Add(link.Parameter.InternalValue);

                param = (ushort)(toNetwork1 + i);
                m_datalinkParameters.Add(param);
                link = new HsDsiDatalinkValue(this, Parameters.Parameters[param], false);
                toNetworkPort0.Add(link);
                m_parToDatalink[param] = link;
                m_update.Items.Add(link.Parameter.InternalValue);
            }


            // The lists are built the same way for either port; the port number only picks which
            // pair of properties receives them.
            if (port == 0)
            {
                ToDrivePort0Datalinks = new ReadOnlyCollection<IHsDsiDatalinkValue>(toDrivePort0);
                ToNetworkPort0Datalinks = new ReadOnlyCollection<IHsDsiDatalinkValue>(toNetworkPort0);
            }
            else if (port == 1)
            {
                ToDrivePort1Datalinks = new ReadOnlyCollection<IHsDsiDatalinkValue>(toDrivePort0);
                ToNetworkPort1Datalinks = new ReadOnlyCollection<IHsDsiDatalinkValue>(toNetworkPort0);
            }
            else
                throw new Exception("Invalid port # for datalink set");
        }

        void m_update_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            // Updates whose source is not a DSI parameter value are dropped.
            var parValue = e.Value.DataSource as IDsiParameterValue<DsiInternalValue>;
            if (parValue.IsNull())
                return;

            IUpdatable link;
            // Numbers that were never mapped are ignored.
            if (m_parToDatalink.TryGetValue(parValue.ParameterItem.Number, out link))
                link.UpdateValue(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value, e.Value.Data.UtcTimeStamp);
        }

        protected override CacheableObject CloneWithoutData()
        {
            // The copy is a fresh instance with no parsed datalinks.
            return new HsDsiHostIoClass();
        }

        #region IHsDsiHostIoClass Members

        /// <summary>
        /// Null until a Datalinks node with Port 0 has been parsed; the Port 1 properties below
        /// follow the same rule.
        /// </summary>
        public ReadOnlyCollection<IHsDsiDatalinkValue> ToDrivePort0Datalinks { get; private set; }
        public ReadOnlyCollection<IHsDsiDatalinkValue> ToNetworkPort0Datalinks { get; private set; }

        public ReadOnlyCollection<IHsDsiDatalinkValue> ToDrivePort1Datalinks { get; private set; }
        public ReadOnlyCollection<IHsDsiDatalinkValue> ToNetworkPort1Datalinks { get; private set; }

        #endregion
    }
}
