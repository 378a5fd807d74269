/*
 * Describes the datalog configuration as a CIP object that passes 315 and 1 to the CIPObject base
 * and keeps the DLG_Manager it was built with. GetGuid returns one fixed constant, so every
 * instance reports the same GUID. GetUploadDownloadInfo offers no upload or download details. Two
 * objects are equal when base equality holds and the other object is also a DatalogObject. The
 * manager is not compared.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.Resources;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [TypeVersion("6.0")]
    public class DatalogObject : CIPObject
    {
        public DatalogObject(DLG_Manager dlg_Mgr)
            : base(315, 1)
        {
            DLG_Manager = dlg_Mgr;
        }

        public DLG_Manager DLG_Manager
        {
            get;
            // Only the constructor sets this, so the manager stays fixed for the object's
            // lifetime.
            private set;
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_DatalogConfig;
        }

        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            return null;
        }

        public override int GetHashCode()
        {
            // Delegates to the base class. Equal objects must pass base.Equals, so they hash the
            // same way.
            return base.GetHashCode();
        }
        /// <summary>
        /// Equal function to compare datalog object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            bool isEqual = false;

            // This loop runs once. Each check can break straight to the single return.
            do
            {
                // Check for refernece object
                if (Object.ReferenceEquals(this, obj))
                {
                    isEqual = true;
                    break;
                }
                // Check for CIP Object
                if (!base.Equals(obj))
                {
                    // If the CIP-level comparison fails, the result stays false whatever the
                    // runtime type is.
                    break;
                }
                DatalogObject datalogObj = obj as DatalogObject;
                // Objects of other types stay unequal even when the base comparison succeeds.
                if (null != datalogObj)
                {
                    isEqual = true;
                    break;
                }

            } while (false);

            return isEqual;
        }

    }
}
