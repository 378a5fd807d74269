using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using log4net;
using System.Resources;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Defines an object with enough information to create a device.
    /// </summary>
    class DsiNewDevice : DsiExactDevice
    {
        #region Private fields

        /// <summary>
        /// Defaults to true, so the two-argument constructor searches the whole family.
        /// </summary>
        private Boolean m_familyLevel = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiNewDevice"/> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="id">The id.</param>
        public DsiNewDevice(DsiNode manager, DsiId id)
            : base(manager, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiNewDevice"/> class.
        /// </summary>
        /// <param name="manager">The Manager.</param>
        /// <param name="id">The device Id.</param>
        /// <param name="familyLevel">if set to <c>true</c> indicates that this instance will look for newer versions in the
        /// the same family. Otherwise if set to <c>false</c> it just looks for newer versions of the exact device.</param>
        public DsiNewDevice(DsiNode manager, DsiId id, Boolean familyLevel)
            : base(manager, id)
        {
            m_familyLevel = familyLevel;
        }

        #endregion

        /// <summary>
        /// Creates the device represented by this instance.
        /// </summary>
        /// <returns></returns>
        public override ResponseMessage<INode> CreateMe()
        {
            DsiNode newNode = CopyNode;
            DsiId modId = ModuleId;
            List<DsiId> allRev;

            if (m_familyLevel)
            {
                // Family-level search also finds later revisions of related configurations; the
                // other branch only searches this exact device.
                allRev = DsiId.GetAllRevCfg(newNode.DatabaseSearcher, modId, true);
            }
            else
            {
                allRev = DsiId.GetAllRev(newNode.DatabaseSearcher, modId, true);
            }
            // Keeps the highest version found; if none is newer, the requested id is used
            // unchanged.
            foreach (DsiId revision in allRev)
            {
                if (revision.Version > modId.Version)
                {
                    modId = revision;
                }
            }

            try
            {
                ResultInfo load = newNode.LoadConfigData(modId);
                if (!load.IsSuccess)
                {
                    return new ResponseMessage<INode>(load);
                }

            }
            catch (Exception exc)
            {
                // The clone is disposed only when loading throws; a load that merely fails returns
                // without disposing it.
                newNode.Dispose();
                return new ResponseMessage<INode>(new ExceptionResult(exc));
            }

            return new ResponseMessage<INode>(null, newNode.TotalInitResult, newNode, DateTime.UtcNow);            
        }
    }
}
