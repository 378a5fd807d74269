using System;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Recipe Object
    /// </summary>
    [TypeVersion("6.0")]
    public class RecipeObject : CIPObject
    {
        /// <summary>
        /// Initializes a new instance of the RecipeObject class.
        /// </summary>
        /// <param name="rcp_Mgr">Reference to RCP_Manager instance</param>
        public RecipeObject(RCP_Manager rcp_Mgr)
            : base(316, 1)
        {
            // The manager is set only here; the private setter keeps it fixed afterward.
            RCP_Manager = rcp_Mgr;
        }

        /// <summary>
        /// gets and sets the GUID
        /// </summary>
        /// <returns>GUID_RecipeConfig</returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_RecipeConfig;
        }

        /// <summary>
        /// Gets the UploadDownload Information
        /// </summary>
        /// <param name="uploadDownloadType">Eupload or Download</param>
        /// <returns>null</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // This object supplies no upload or download info, so callers get null and must handle
            // it.
            return null;
        }

        /// <summary>
        /// For Code analysis. 
        /// </summary>
        /// <returns>Hash code of base class</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// This function is used to compare Recipe Object
        /// </summary>
        /// <param name="obj">The comparing object</param>
        /// <returns>true if this instance is equal to obj value, otherwise false</returns>
        public override bool Equals(object obj)
        {
            // Equality needs only base equality and the RecipeObject type, because this class
            // compares no fields of its own.
            bool result = false;

            if (object.ReferenceEquals(this, obj))
            {
                result = true;
            }
            else if (base.Equals(obj))
            {
                RecipeObject recipeObject = obj as RecipeObject;
                if (recipeObject != null)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets RCP_Manager object
        /// </summary>
        public RCP_Manager RCP_Manager { get; private set; }
    }
}
