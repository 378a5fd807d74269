using System;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DSI.Properties;

namespace BRIROTO.StdDrive.DSI
{
    internal partial class DsiSaveCsv : ModuleData, IDsiSaveCsv, IFileSaving
    {
        /// <summary>
        /// Fixed GUID that identifies this module-data object; changing it breaks the lookup of
        /// saved instances.
        /// </summary>
        public const string IDsiSaveCsvGuid = "9ca71266-9c71-4e98-bf92-67b20ee45c47";

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiSaveCsv"/> class.
        /// </summary>
        internal DsiSaveCsv() : base(new Guid(IDsiSaveCsvGuid))
        {
        }

        /// <summary>
        /// Gets the file extension(s) corresponding to IFileSaving.
        /// </summary>
        /// <value></value>
        public string FileExtension
        {
            get
            {
                return ".csv";
            }
        }

        /// <summary>
        /// Gets the file extension description corresponding to IFileSaving.
        /// </summary>
        /// <value></value>
        public string FileExtensionDescription
        {
            get
            {
                return Resources.CSVDesc;
            }
        }

        /// <summary>
        /// Gets the version mapping of this object.
        /// </summary>
        /// <value></value>
        protected override Version ObjectVersion
        {
            get
            {
                return DsiModuleData.Version1;
            }
        }

        /// <summary>
        /// There is nothing to load, so loading always succeeds and reports that no source was
        /// used.
        /// </summary>
        protected override ResultInfo Initialize(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask,
                                                 InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = 0;
            return ResultInfo.GetSuccessResult();
        }

        protected override CacheableObject CloneWithoutData()
        {
            return new DsiSaveCsv();
        }
    }
}
