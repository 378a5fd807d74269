/*
 * Runs every build task found through MEF, collects their errors and warnings, and passes each one
 * to the error task service. It then writes a summary to the shell's build output pane. The
 * constructor composes the tasks from the executing assembly and, if it exists, a BuildTasks
 * folder beside the assembly's folder. BuildAll runs the tasks in the order composition yields
 * them and counts errors and warnings into the caller's ref parameters and into ErrorNumber and
 * WarningNumber. The output methods read those fields, so they run only after counting.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using SELDALOR.Logger;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using System.Text;
using System;
using System.Diagnostics;
using System.IO;
using static TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenter;

namespace SELDALOR.BuildTask
{
    public class CCWBuildManager : ICCWBuildManager
    {
        /// <summary>
        /// These copy the counts of the last BuildAll that got past the null check, and the output
        /// methods read them. An early return leaves the previous values in place.
        /// </summary>
        private int ErrorNumber;
        private int WarningNumber;
        private CompositionContainer container;
        private static SELDALOR.Logger.CCWLogger logger;
        /// <summary>
        /// Set by BuildAll and placed into the configuration name slots of the output messages.
        /// </summary>
        private string ConfigurationName = string.Empty;

        /// <summary>
        /// Filled by ComposeParts in LoadBuildTasks; stays null if composition throws, and BuildAll
        /// then treats the build as failed.
        /// </summary>
        [ImportMany(typeof(ICCWBuildTask))]
        private IEnumerable<ICCWBuildTask> buildTasks;

        /// <summary>
        /// Initializes a new instance of CCWBuildManager class.
        /// </summary>
        public CCWBuildManager()
        {
            LoadBuildTasks();
        }

        /// <summary>
        /// Gets the logger of this class
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // Inside this getter, GetCurrentMethod returns the property accessor, so
                    // DeclaringType is CCWBuildManager and log entries are tagged with this class.
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        public bool BuildAll(object parent, string configName, IErrorTaskService errorTaskService, bool isDownloadProcess, ref int buildErrorNums, ref int buildWarningNums)
        {
            // The counters are reset before the null check. If composition failed, the caller gets
            // false with zero errors and zero warnings, and no summary is written.
            buildErrorNums = 0;
            buildWarningNums = 0;

            if (this.buildTasks == null)
            {
                return false;
            }
            this.ConfigurationName = configName;
            List<CCWBuildError> results = null;
            List<CCWBuildError> allErrors = new List<CCWBuildError>();
            foreach (ICCWBuildTask task in this.buildTasks)
            {
                // A task that returns null, as tasks do when their feature is unsupported, is
                // skipped; an empty list adds nothing either.
                results = task.Execute();
                if (results != null)
                {
                    allErrors.AddRange(results);
                }
            }
            foreach (CCWBuildError error in allErrors)
            {
                // Only Error and Warning types are counted. Any other type is still handed to the
                // error task service but raises neither count.
                if (error.Type == CCWBuildErrorType.Error)
                {
                    buildErrorNums++;
                }
                else if (error.Type == CCWBuildErrorType.Warning)
                {
                    buildWarningNums++;
                }
                // Each entry gets the configuration name as its Document before it is added, so
                // the service sees the name passed to BuildAll.
                OnBuildError(errorTaskService, configName, error);
            }

            ErrorNumber = buildErrorNums;
            WarningNumber = buildWarningNums;
            OnBuildFinished(isDownloadProcess);

            // Success depends only on the error count, so a build with warnings alone returns
            // true.
            return (buildErrorNums == 0);
        }

        private void LoadBuildTasks()
        {
            AggregateCatalog aggregateCatalog = new AggregateCatalog();

            Assembly entryAssembly = Assembly.GetExecutingAssembly();
            aggregateCatalog.Catalogs.Add(new AssemblyCatalog(entryAssembly));

            // The extra catalog is a BuildTasks folder one level above the assembly's folder. For
            // example, an assembly in Tools\Bin leads to Tools\Bin\..\BuildTasks, which is
            // Tools\BuildTasks.
            string tasksPath = Path.GetDirectoryName(entryAssembly.Location) + "\\..\\BuildTasks";
            if (Directory.Exists(tasksPath))
            {
                aggregateCatalog.Catalogs.Add(new DirectoryCatalog(tasksPath));
            }

            this.container = new CompositionContainer(aggregateCatalog);
            try
            {
                // Fills buildTasks with every exported ICCWBuildTask from both catalogs. The task
                // constructors run here, when the manager is constructed, not when a build starts.
                AttributedModelServices.ComposeParts(container, this);
            }
            catch (CompositionException ce)
            {
                // A composition failure is logged; buildTasks then stays null and builds
                // report failure.
                Logger.Error(ce.ToString());
            }
        }

        private void OnBuildError(IErrorTaskService errorTaskService, string docName, CCWBuildError error)
        {
            error.Document = docName;
            errorTaskService.AddErrorTask(error);
        }

        private void OnBuildFinished(bool isDownloadProcess)
        {
            OutputBuildResultInfo(isDownloadProcess);

            // A download with at least one error gets a second block after the normal output:
            // download failure headers followed by the error and warning summary.
            if (isDownloadProcess && (ErrorNumber > 0))
            {
                //output failed message for download process.
                OutputDownloadFailInfo();
            }
        }

        private void OutputBuildResultInfo(bool isDownloadProcess)
        {
            ICCWShellUtilities shellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            // Without the shell utilities service nothing is written, but BuildAll still returns
            // its result.
            if (shellUtilities != null)
            {
                StringBuilder finalMessage = new StringBuilder();

                if (isDownloadProcess)
                {
                    // Only the first line of each output block passes true to
                    // WriteToOutputWindowBuildPane; the lines after it pass false.
                    shellUtilities.WriteToOutputWindowBuildPane(PresentationAndUIRes.Build_Message_Header1 + "\n", true);

                    finalMessage.AppendFormat(PresentationAndUIRes.Build_Message_Header2, ConfigurationName, ConfigurationName);
                    shellUtilities.WriteToOutputWindowBuildPane(finalMessage.ToString() + "\n", false);

                    // project up-to-date information is shown regardless of actual creation of output file
                    shellUtilities.WriteToOutputWindowBuildPane(PresentationAndUIRes.PreDownload_Message_ProjectUpToDate + "\n", false);

                    // build result, we dont do any rebuild in CCW, triggering the download always builds the project again, so 1 project is always build 
                    finalMessage = new StringBuilder();
                    // The footer gets four values: 0, then 1 if any errors exist or 0 if none,
                    // then 1, then 0. With 3 errors that is 0, 1, 1, 0.
                    finalMessage.AppendFormat(PresentationAndUIRes.Build_Message_Footer, 0, ErrorNumber > 0 ? 1 : 0, 1, 0);
                    shellUtilities.WriteToOutputWindowBuildPane(finalMessage.ToString() + "\n", false);
                }
                else
                {
                    shellUtilities.WriteToOutputWindowBuildPane(PresentationAndUIRes.PostBuild_Message_Header1 + "\n", false);
                    finalMessage.AppendFormat(PresentationAndUIRes.PostBuild_Message_Header2, ConfigurationName, ConfigurationName);
                    shellUtilities.WriteToOutputWindowBuildPane(finalMessage.ToString() + "\n", false);
                    finalMessage = new StringBuilder();
                    // The summary is filled with the configuration name, the error count and the
                    // warning count, for example "Debug", 2, 1 for two errors and one warning.
                    finalMessage.AppendFormat(PresentationAndUIRes.ProjectPostBuild_Message_Summary, ConfigurationName,
                        this.ErrorNumber, this.WarningNumber);
                    shellUtilities.WriteToOutputWindowBuildPane(finalMessage.ToString() + "\n", false);
                    shellUtilities.WriteToOutputWindowBuildPane(PresentationAndUIRes.PostBuild_Message_Footer + "\n", false);
                }
            }
        }

        private void OutputDownloadFailInfo()
        {
            ICCWShellUtilities shellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (shellUtilities != null)
            {
                StringBuilder finalMessage = new StringBuilder();
                shellUtilities.WriteToOutputWindowBuildPane(PresentationAndUIRes.PreDownload_Message_Header1 + "\n", true);
                finalMessage.AppendFormat(PresentationAndUIRes.PreBuild_Message_Header2, ConfigurationName, ConfigurationName);
                shellUtilities.WriteToOutputWindowBuildPane(finalMessage.ToString() + "\n", false);
                finalMessage = new StringBuilder();
                finalMessage.AppendFormat(PresentationAndUIRes.ProjectPostBuild_Message_Summary, ConfigurationName,
                    this.ErrorNumber, this.WarningNumber);
                shellUtilities.WriteToOutputWindowBuildPane(finalMessage.ToString() + "\n", false);
                shellUtilities.WriteToOutputWindowBuildPane(PresentationAndUIRes.PostBuild_Message_Footer + "\n", false);
            }
        }
    }
}
