using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.Package;
using ElnoVan;


namespace BRIROTO.DataModel.Storage
{
    /// <summary>
    /// Used by all nodes (this is nearly identical to ModuleDataStore except for File name reference and ConnectionInfo)
    /// </summary>
    public abstract class MelvizaNodeStore : MelvizaStore
    {
        /// <summary>
        /// The last connection used on this node, Source, Save and ConnectTo only. This information is only saved to the MELVIZA file.
        /// </summary>
        public ConnectionInfo LastConnection
        {
            get;
            set;
        }
                
        /// <summary>
        /// Name set by the application. Not saved to the MELVIZA
        /// </summary>
        public string ApplicationName
        {
            get;
            set;
        }

        /// <summary>
        /// A defined custom xml block for this node
        /// </summary>
        public XmlNode CustomXmlTag
        {
            get;
            set;
        }

        /// <summary>
        /// Overridden together with Equals so the two stay consistent; neither LastConnection,
        /// ApplicationName nor CustomXmlTag takes part in the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equality relies on the payload only, so properties that are not saved through SaveData
        /// do not make otherwise equal nodes different.
        /// </summary>
        public override bool Equals(MelvizaStore other)
        {
            return base.Equals(other);
        }
    }
}
