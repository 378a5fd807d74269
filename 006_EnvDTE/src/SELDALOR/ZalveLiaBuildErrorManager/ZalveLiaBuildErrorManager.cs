using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using ZalveLia.Acf.VsxBase.Utility;

namespace SELDALOR.ZalveLiaBuildErrorManager
{
    public class ZalveLiaBuildErrorManager
    {
        [ImportMany(typeof(IZalveLiaBuildErrorProvider))]
        IEnumerable<IZalveLiaBuildErrorProvider> providerList;

        private List<IZalveLiaBuildError> _zalveliaErrors;
        private List<IZalveLiaBuildError> ZalveLiaErrors
        {
            get
            {
                // Errors are gathered once, on first use, after composition has filled
                // providerList; later provider changes are not seen.
                if (_zalveliaErrors == null)
                {
                    _zalveliaErrors = new List<IZalveLiaBuildError>();
                    if (providerList != null)
                    {
                        foreach (var provider in providerList)
                        {
                            // A provider whose Errors is null contributes nothing rather than
                            // failing the whole list.
                            if (provider.Errors != null) { _zalveliaErrors.AddRange(provider.Errors); }
                        }
                    }
                }
                return _zalveliaErrors;
            }
        }

        /// <summary>
        /// Basic ctor.
        /// </summary>
        public ZalveLiaBuildErrorManager()
        {
            LoadZalveLiaErrorProviders();
        }

        private void LoadZalveLiaErrorProviders()
        {
            // Load the list of IZalveLiaBuildErrorProvider objects
            var catalog = new AggregateCatalog();
            // Only providers exported from this same assembly are discovered; exports in other
            // assemblies are never composed.
            var assembly = Assembly.GetExecutingAssembly();
            catalog.Catalogs.Add(new AssemblyCatalog(assembly));

            var container = new CompositionContainer(catalog);
            // Fills providerList through the ImportMany attribute; composition errors from an
            // export's constructor surface here, in this constructor.
            container.ComposeParts(this);
        }

        /// <summary>
        /// Behaviors of the error when it gets naviagted.
        /// </summary>
        /// <param name="errorTask"></param>
        public void Navigate(LogErrorTask errorTask)
        {
            // A null task is ignored instead of matched.
            if (errorTask == null) { return; }

            foreach (var zalveliaErr in ZalveLiaErrors)
            {
                // First match wins: if two errors share a subcategory and code, only the earlier
                // one in provider order is navigated.
                if (zalveliaErr.IsMatched(errorTask))
                {
                    zalveliaErr.OnNavigate();
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Interface/Base class for ZalveLia Build Error Provider
    /// </summary>
    public interface IZalveLiaBuildErrorProvider
    {
        /// <summary>
        /// List of build errors supported
        /// </summary>
        List<IZalveLiaBuildError> Errors { get; }
    }

    /// <summary>
    /// Error provider for ZalveLia build error.
    /// When user clicked on the error in error window, ErrorOnNavigation will be automatically called.
    /// </summary>
    public abstract class ZalveLiaBuildErrorProvider : IZalveLiaBuildErrorProvider
    {
        /// <summary>
        /// A list of build errors tied to this provider.
        /// </summary>
        public List<IZalveLiaBuildError> Errors { get; protected set; }

        /// <summary>
        /// Default ctor. i.e. no event handling.
        /// </summary>
        protected ZalveLiaBuildErrorProvider()
        {
        }

        /// <summary>
        /// Behaviors when error is navigated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected abstract void ErrorOnNavigation(object sender, EventArgs eventArgs);

        /// <summary>
        /// Feature string to pass to propeties page during naviagtion.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetFeatureName();
    }

    /// <summary>
    /// Export the exported class and intended for MEF import
    /// </summary>
    [Export(typeof(IZalveLiaBuildErrorProvider))]
    public class MemoryUsageBuildErrorProvider : ZalveLiaBuildErrorProvider
    {
        /// <summary>
        /// Both supported errors share this subcategory and differ only by code, so matching needs
        /// both values.
        /// </summary>
        const string MemoryPageErrorCategory = "0001";
        const string ErrorCodeInsufficientSize = "0046";
        const string ErrorCodeExceedLimit = "0009";

        /// <summary>
        /// Add all the supported build errors.
        /// </summary>
        public MemoryUsageBuildErrorProvider()
        {
            Errors = new List<IZalveLiaBuildError>();

            ZalveLiaBuildError buildError = new ZalveLiaBuildError(MemoryPageErrorCategory, ErrorCodeInsufficientSize);
            // Each error forwards its navigation to this provider, which opens the same memory
            // page for either code.
            buildError.ErrorNavigate += ErrorOnNavigation;
            Errors.Add(buildError);

            buildError = new ZalveLiaBuildError(MemoryPageErrorCategory, ErrorCodeExceedLimit);
            buildError.ErrorNavigate += ErrorOnNavigation;
            Errors.Add(buildError);

        }

        /// <summary>
        /// When naviagted, change property page selections.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected override void ErrorOnNavigation(object sender, EventArgs eventArgs)
        {
            // Requires the shell to be running so the global DTE service is available.
            EnvDTE.DTE myDTE = (EnvDTE.DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE));

            //Open the project properties
            uint IDM_OPENPROJNODEPROPERTIES = 0x1227;
            string CMDSETID_StandardCommandSet2K = "{39D28AF3-E975-4B34-BBE0-7F6FB0E9149A}";
            // Looks up the open-project-properties command by its command set and ID, so its
            // localized name can be passed to ExecuteCommand.
            EnvDTE.Command commandObject = myDTE.Commands.Item(CMDSETID_StandardCommandSet2K, (int)IDM_OPENPROJNODEPROPERTIES);
            if(commandObject != null)
            {
                // The feature name is passed as the command argument so the property pages open at
                // that section.
                myDTE.ExecuteCommand(commandObject.Name, GetFeatureName());
            }
        }

        protected override string GetFeatureName()
        {
            // Must match the section name the property pages expect.
            return "Memory";
        }
    }

}
