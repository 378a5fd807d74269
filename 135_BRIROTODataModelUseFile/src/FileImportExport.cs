/*
 * Abstract base for converters between a Module and an external file, with separate import and
 * export extensions; CanExport and CanImportTo report a NodeCompatibility of the kind that Export
 * takes as its exportType.
 */
using BRIROTO.BasicObjects;
namespace BRIROTO.DataModel.UseFile {
	public abstract class FileImportExport : InitialIdCreator {
		public abstract string ImportFileExtension {
			get;
		}
		public abstract string ImportFileExtensionDescription {
			get;
		}
		public abstract string ExportFileExtension {
			get;
		}
		public abstract string ExportFileExtensionDescription {
			get;
		}
		public abstract NodeCompatibility CanExport(Module module);
		public abstract NodeCompatibility CanImportTo(Module module);
		public abstract ResultInfo Export(Module module, NodeCompatibility exportType, string filePath);
		public abstract ResponseMessage<INode> Import(string filePath);
		/// <summary>
		/// Sample ids are not supported for importers, so every call throws.
		/// </summary>
		public sealed override ResponseMessage<ModuleId> CreateSampleId() {
			throw new System.NotSupportedException();
		}
	}
}
