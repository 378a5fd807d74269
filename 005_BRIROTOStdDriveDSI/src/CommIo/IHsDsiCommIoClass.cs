/*
 * Describes a module's communication I/O: its host, the tags sent to and from the controller, the
 * datalinks toward drive and network, and config data. The config data can be saved to or loaded
 * from a MelvizaModuleDataStore, or moved between program and device as long tasks.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.CommIo
{
    [Guid("980366FF-77CF-453D-8990-3C384BD92E57")]
    public interface IHsDsiCommIoClass : IDsiModuleData, IComparableModuleData
    {

        IHsDsiHostIoClass Host
        {
            get;
        }

        IList<HsDsiCommIoTag> GetToControllerTags();

        IList<HsDsiCommIoTag> GetFromControllerTags();

        MelvizaModuleDataStore SaveConfigData();

        /// <summary>
        /// options defaults to LoadConfigOptions.None, so callers may pass only the store.
        /// </summary>
        void LoadConfigData(MelvizaModuleDataStore loadObject,
                            LoadConfigOptions options = LoadConfigOptions.None);

        MelvizaModuleDataStore GetNewConfigObj();

        ReadOnlyCollection<IHsDsiDatalinkValue> ToDriveHostDatalinks
        {
            get;
        }

        ReadOnlyCollection<IHsDsiDatalinkValue> ToNetworkHostDatalinks
        {
            get;
        }

        XmlNode CustomXmlTag
        {
            get;
            set;
        }

        /// <summary>
        /// Upload takes DsiUploadDataOptions, while download takes only the task data.
        /// </summary>
        ResponseMessage UploadConfigData(LongTaskData taskData,
                                         DsiUploadDataOptions options);

        ResponseMessage DownloadConfigData(LongTaskData taskData);

    } // end interface IHsDsiCommIoClass

} // end namespace BRIROTO.StdDrive.DSI.CommIo
