/*
 * Represents one flash object of a DPI component, identified by its instance number, and bundles
 * readable values for its name, revision and checksum. Each value gets this object as its owner
 * and reaches, through m_owner, the component and the device-level object that supplies the
 * translator and port.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
    //===========================================================/

    internal class DpiFlashObject : IDpiFlashObject
    {
        internal DpiComponent m_owner;

        public DpiFlashObject( DpiComponent owner, ushort flashObjectInstance )
        {
            m_owner = owner;
            FlashObjectInstance = flashObjectInstance;
            // Owner and instance are set first because each child's base constructor reads
            // owner.m_owner.m_owner and its reads use FlashObjectInstance.
            m_flashObjectName = new DpiFlashObjectName( this );
            m_flashObjectChecksum = new DpiFlashObjectChecksum( this );
            m_flashObjectRevision = new DpiFlashObjectRevision( this );
        }
        public IDpiComponent Owner
        { get { return m_owner; } }

        public IDpiFlashObjectName Name
        { get { return m_flashObjectName; } }
        private DpiFlashObjectName m_flashObjectName;

        public IDpiFlashObjectRevision Revision
        { get { return m_flashObjectRevision; } }
        private DpiFlashObjectRevision m_flashObjectRevision;

        public IDpiFlashObjectChecksum Checksum
        { get { return m_flashObjectChecksum; } }
        private DpiFlashObjectChecksum m_flashObjectChecksum;

        public ushort FlashObjectInstance
        { get; internal set; }
    }

    //===========================================================/
}
