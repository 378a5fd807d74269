/*
 * Describes .csf files as importable but not exportable: CanExport reports None and Export throws,
 * while Import passes the file path to a FileNodeCreator, which builds the node. Whether a file
 * can be imported depends only on whether a target module is given and on the type of its module
 * id.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using ElnoVan;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    public class CsfFileImportExport : FileImportExport
    {

        // this can support only import, csf again shd not suport export.
        public override String ImportFileExtension
        {
            get { return ".csf"; }
        }

        public override String ImportFileExtensionDescription
        {
            get { return My.Resources.Resources.DriveExplorerConfigStorageFiles; }
        }

        public override String ExportFileExtension
        {
            get { return ".csf"; }
        }

        public override String ExportFileExtensionDescription
        {
            get { return My.Resources.Resources.DriveExplorerConfigStorageFiles; }
        }

        public override NodeCompatibility CanExport(Module module)
        {
            return NodeCompatibility.None;
        }

        /// <summary>
        /// A null module means no target is fixed yet, so the file is offered for any target.
        /// </summary>
        public override NodeCompatibility CanImportTo(Module module)
        {
            if (module.IsNull())
            {
                return NodeCompatibility.AvailableForAll;
            }
            else
            {
                return IsCompatibleModule(module);
            }
        }

        private NodeCompatibility IsCompatibleModule(Module module)
        {
            // The as cast yields null for any other id type, or when ModuleID is null, and such a
            // module is reported as incompatible.
            RaStdDriveId id = module.ModuleID as RaStdDriveId;
            if (id.IsNull())
            {
                return NodeCompatibility.None;
            }
            else
            {
                // A matching id type only narrows the result to exactly matching modules.
                return NodeCompatibility.AvailableForExactlyMatching;
            }
        }

        public override ResultInfo Export(Module module, NodeCompatibility exportType, string filePath)
        {
            throw new NotSupportedException();
        }

        public override ResponseMessage<INode> Import(string filePath)
        {
            FileNodeCreator f = new FileNodeCreator();
            return f.CreateNode(new LongTaskData(null), filePath);
        }

        public override Guid PrimaryConnectionType
        {
            get
            {
                return new Guid("0E9606B4-E117-47B0-A9E7-B419867438EE");
            }
        }

        protected override InitialIdCreator CloneWithoutData()
        {
            return new CsfFileImportExport();
        }
    }
}
