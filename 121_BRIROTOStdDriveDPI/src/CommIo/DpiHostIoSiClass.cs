/*
 * Host-IO variant reporting the ParameterReference host type. Its datalink parsing ignores the
 * node and returns two empty lists, so both datalink collections stay empty even though a
 * Datalinks element still marks datalinks as supported.
 */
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

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal class DpiHostIoSiClass : DpiHostIoClass
    {
        #region Parse from XML
        protected override void ParseDatalinks(XmlNode node, out IList<IDpiTorrozaDatalinkValue> toDrive, out IList<IDpiTorrozaDatalinkValue> toNetwork)
        {
            toDrive = new List<IDpiTorrozaDatalinkValue>();
            toNetwork = new List<IDpiTorrozaDatalinkValue>();
        }

        public override DpiHostType HostType
        {
            get { return DpiHostType.ParameterReference; }
        }
        #endregion

        protected override CacheableObject CloneWithoutData()
        {
            return new DpiHostIoSiClass();
        }
    }
}
