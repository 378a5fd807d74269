/*
 * Moves the task structure out of a project and back in through an archive file, using the
 * import/export service. Export writes the archive and Import reads it back silently from the same
 * fixed path, overwriting duplicate configurations or resources. Both calls get their service
 * provider from the bridge manager and do nothing when none is registered. The service is created
 * on first use and reused after that.
 */
using System;
using ZalveLia.ZalveLia5.Core.DistributedComponents;
using ZalveLia.ZalveLia5.Workbench.ImportExport;
using ZalveLia.Acf;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class ZalveLiaImportExportManager
    {
        private Isa5ImportExportService isa5ImportExportService;

        public ZalveLiaImportExportManager()
        {
        }

        private string ZipFilePath
        {
            get
            {
                // The path is the user's Personal folder plus CCW\temp.7z. Export and Import use
                // the same path, so an import reads whatever the last export wrote.
                string zipFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+"\\CCW\\temp.7z";
                return zipFilePath;
            }
        }

        private Isa5ImportExportService Isa5ImportExportService
        {
            get
            {
                // Created lazily and kept for the lifetime of this manager.
                if (isa5ImportExportService == null)
                {
                    isa5ImportExportService = new Isa5ImportExportService();
                }
                return isa5ImportExportService;
            }
        }

        public void Import()
        {
            // The status bar message is written even when no provider is found and no import takes
            // place.
            ControllerChangeOutput.Instance.WriteToStatusBar(PresentationAndUIRes.ControllerChangeImportConfigMessage);
            ImportExportOptions options = new ImportExportOptions();
            options.Silent = true;
            options.Content = ImportExportContent.TaskStructure;
            // Lets the imported configuration and resource replace existing ones with the same
            // names instead of conflicting with them.
            options.OverwriteDuplicatesConfigurationOrResource = true;
            IAcfServiceProviderElement provider = GetIAcfServiceProviderElement();
            if( provider!=null)
                Isa5ImportExportService.Import(ZipFilePath, provider, options, null);
        }

        public void Export()
        {
            ImportExportOptions options = new ImportExportOptions();
            options.Silent = true;
            options.Content = ImportExportContent.TaskStructure;
            IAcfServiceProviderElement provider = GetIAcfServiceProviderElement();
            if (provider != null)
                Isa5ImportExportService.Export(ZipFilePath, provider, options, null);

        }

	private IAcfServiceProviderElement GetIAcfServiceProviderElement()
	{
            // Yields null when the stored value is missing or is not an
            // IAcfServiceProviderElement. Callers then skip the operation without reporting it.
            object provider = CCWBridgeManager.Instance.GetValue(CCWBridgeManagerConstants.IAcfServiceProviderElement);
            return provider as IAcfServiceProviderElement;
	}
    }
}
