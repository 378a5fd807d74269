using System;
using System.Text;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.StdDriveConnections
{
	public class NativeFileImportExport : FileImportExport
	{
		
		/// <summary>
        /// Gets file extensions supported by this IO
        /// </summary>
        public override string ImportFileExtension
        {
            get 
            {
                // Builds ".iuu;*.iuux", a dialog filter pattern list. The first entry has no
                // leading "*" of its own, so the part before the ';' is used exactly as written.
                StringBuilder exts = new StringBuilder(42);

                exts.Append(".iuu");
                exts.Append(";*");
                exts.Append(".iuux");
                return exts.ToString(); 
            }
        }

        /// <summary>
        /// Gets description of file types imported by FileIO object.
        /// </summary>
        public override string ImportFileExtensionDescription
        { 
            get 
            { 
                return My.Resources.Resources.AllNativeFiles; 
            } 
        }

        /// <summary>
        /// Gets file extension exported from FileIO object.
        /// </summary>
        public override string ExportFileExtension
        {
            // Exports are always written in the newer format, even though both the older and newer
            // extensions can be imported.
            get { return ".iuux"; }
        }

        /// <summary>
        /// Gets description of file types exported from FileIO object.
        /// </summary>
        public override string ExportFileExtensionDescription
        { 
            get { return My.Resources.Resources.NativeFile; } 
        }
		
        /// <summary>
        /// Gets compatibility of data with this IO.
        /// </summary>
        /// <returns>
        /// Whether the type report supplied is able to export into the IO.
        /// </returns>
        public override NodeCompatibility CanExport(Module module)
        {
            // Every module is declared exportable, whatever its type.
            return NodeCompatibility.SameType;
        }

        /// <summary>
        /// Gets whether the IO supports opening this driver.
        /// </summary>
        /// <returns>
        /// Whether the type report supplied is able to be opened into the IO.
        /// </returns>
        public override NodeCompatibility CanImportTo(Module module)
        {
            // A null module is reported as SameType, so the file opens as a fresh node. Any
            // existing module makes the file a NewType instead of merging into it.
            return module.IsNull() ? NodeCompatibility.SameType : NodeCompatibility.NewType;
        }
			
        /// <summary>
        /// Exports the DataReport to the file.
        /// </summary>
        /// <param name="module">Data that needs exported.</param>
        /// <param name="exportType">What type of export it will be.  It will be based on the supported types.</param>
        /// <param name="filePath">Path to where the data needs to be saved.</param>
        /// <returns>Success result once the export is completed.</returns>
        public override ResultInfo Export(Module module, NodeCompatibility exportType, string filePath)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(filePath);
            // The folder is created first so that Save does not fail on a path whose directory is
            // missing.
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }

            // The result is always success. Failures inside Save are not turned into a ResultInfo
            // here.
            module.Node.Save(filePath);

            return ResultInfo.GetSuccessResult();
        }
		
        /// <summary>
        /// Imports the data report from the physical file.
        /// </summary>
        /// <param name="filePath">Path to the file that needs imported.</param>
        /// <returns>The imported data report.</returns>
        public override ResponseMessage<DataModel.INode> Import(string filePath)
		{
			FileNodeCreator translator = new FileNodeCreator();
			// The task data is created with no owner, so the import cannot be tracked as a long
			// task.
			return translator.CreateNode(new LongTaskData(null), filePath);
        }
			
        /// <summary>
        /// Guid of the object that foreign applications would use to identify this object.
        /// </summary>
        public override Guid PrimaryConnectionType
        {
            // This fixed identifier identifies the handler to other applications. Changing it
            // breaks any lookup that uses it.
            get { return new Guid("7CFF6D6B-D73D-45F6-ADCE-764143DD57FA"); }
        }

        protected override InitialIdCreator CloneWithoutData()
        {
            return new NativeFileImportExport();
        }
       
    }
}
