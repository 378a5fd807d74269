#region Using Directives
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;
using IServiceProvider = System.IServiceProvider;

#endregion

namespace SELDALOR.FeatureMatrix
{
    /// <summary>
    /// SolutionListener
    /// </summary>
    public class SolutionListener : IVsSolutionEvents3, IVsSolutionEvents2, IVsSolutionEvents, IVsSolutionEvents4, IDisposable
    {
        #region Fields

        /// <summary>
        /// The _package.
        /// </summary>
        private readonly FeatureMatrixPackage _package;

        /// <summary>
        /// The _application object.
        /// </summary>
        private readonly DTE2 _applicationObject;

        /// <summary>
        /// The _events cookie.
        /// </summary>
        private uint _eventsCookie;

        /// <summary>
        /// The _solution.
        /// </summary>
        private IVsSolution _solution;

        /// <summary>
        /// The _service provider.
        /// </summary>
        private IServiceProvider _serviceProvider;

        /// <summary>
        /// The _is disposed.
        /// </summary>
        private bool _isDisposed;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionListener"/> class.
        /// </summary>
        /// <param name="pkg">
        /// The PKG.
        /// </param>
        /// <param name="applicationObject">
        /// The application object.
        /// </param>
        public SolutionListener(FeatureMatrixPackage pkg, DTE2 applicationObject)
        {
            // The package is kept so that Refresh can reach the feature service each time an event
            // arrives.
            _package = pkg;
            _applicationObject = applicationObject;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The advise.
        /// </summary>
        public void Advise()
        {
            // If SVsSolution cannot be obtained, no subscription is made. The cookie then stays 0,
            // and Dispose skips the unadvise.
            if (Solution != null)
            {
                // A failing HRESULT throws here. The cookie is stored because it is the only
                // handle for unsubscribing later.
                ErrorHandler.ThrowOnFailure(Solution.AdviseSolutionEvents(this, out _eventsCookie));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the events cookie.
        /// </summary>
        /// <value>
        /// The events cookie.
        /// </value>
        protected uint EventsCookie
        {
            get
            {
                return _eventsCookie;
            }
        }

        /// <summary>
        /// Gets or sets the solution.
        /// </summary>
        /// <value>
        /// The solution.
        /// </value>
        protected virtual IVsSolution Solution
        {
            get
            {
                // Cached once found. A null lookup result is not kept, so the next read asks the
                // provider again.
                return _solution ?? (_solution = ServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution);
            }
        }

        /// <summary>
        /// Gets or sets the service provider.
        /// </summary>
        /// <value>
        /// The service provider.
        /// </value>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "don't dispose applicationObject")]
        protected virtual IServiceProvider ServiceProvider
        {
            get
            {
                // Wraps the DTE object as an OLE service provider. It is built once and reused for
                // every lookup.
                return _serviceProvider ?? (_serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)_applicationObject));
            }
        }

        #endregion

        #region IVsSolutionEvents Members


        #region IVsSolutionEvents

        /// <summary>
        /// The on after close solution.
        /// </summary>
        /// <param name="pUnkReserved">
        /// The p unk reserved.
        /// </param>
        /// <returns>
        /// The on after close solution.
        /// </returns>
        public int OnAfterCloseSolution(object pUnkReserved)
        {
            // Refreshes every registered feature after the solution closes, so features reflect
            // the state with no solution open.
            Refresh(this, new PropertyChangedEventArgs("Solution.OnAfterCloseSolution"));
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after closing children.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <returns>
        /// The on after closing children.
        /// </returns>
        public int OnAfterClosingChildren(IVsHierarchy pHierarchy)
        {
            // Not a refresh trigger. Returning S_OK lets the shell continue.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after load project.
        /// </summary>
        /// <param name="pStubHierarchy">
        /// The p stub hierarchy.
        /// </param>
        /// <param name="pRealHierarchy">
        /// The p real hierarchy.
        /// </param>
        /// <returns>
        /// The on after load project.
        /// </returns>
        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            // Refreshes when a project is loaded, such as a reload after an unload.
            Refresh(this, new PropertyChangedEventArgs("Solution.OnAfterLoadProject"));
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after merge solution.
        /// </summary>
        /// <param name="pUnkReserved">
        /// The p unk reserved.
        /// </param>
        /// <returns>
        /// The on after merge solution.
        /// </returns>
        public int OnAfterMergeSolution(object pUnkReserved)
        {
            // Merging a solution does not trigger a refresh.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after open project.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <param name="fAdded">
        /// The f added.
        /// </param>
        /// <returns>
        /// The on after open project.
        /// </returns>
        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            // Refreshes after each project opens or is added to the solution.
            Refresh(this, new PropertyChangedEventArgs("Solution.OnAfterOpenProject"));
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after open solution.
        /// </summary>
        /// <param name="pUnkReserved">
        /// The p unk reserved.
        /// </param>
        /// <param name="fNewSolution">
        /// The f new solution.
        /// </param>
        /// <returns>
        /// The on after open solution.
        /// </returns>
        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            // Refreshes after a solution opens, whether it is new or existing.
            Refresh(this, new PropertyChangedEventArgs("Solution.OnAfterOpenSolution"));
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after opening children.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <returns>
        /// The on after opening children.
        /// </returns>
        public int OnAfterOpeningChildren(IVsHierarchy pHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on before close project.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <param name="fRemoved">
        /// The f removed.
        /// </param>
        /// <returns>
        /// The on before close project.
        /// </returns>
        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            // Closing or removing a project does not refresh here. Only OnAfterCloseSolution
            // refreshes on the close side.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on before close solution.
        /// </summary>
        /// <param name="pUnkReserved">
        /// The p unk reserved.
        /// </param>
        /// <returns>
        /// The on before close solution.
        /// </returns>
        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            // Nothing happens before the close. The refresh waits for OnAfterCloseSolution.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on before closing children.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <returns>
        /// The on before closing children.
        /// </returns>
        public int OnBeforeClosingChildren(IVsHierarchy pHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on before opening children.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <returns>
        /// The on before opening children.
        /// </returns>
        public int OnBeforeOpeningChildren(IVsHierarchy pHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on before unload project.
        /// </summary>
        /// <param name="pRealHierarchy">
        /// The p real hierarchy.
        /// </param>
        /// <param name="pStubHierarchy">
        /// The p stub hierarchy.
        /// </param>
        /// <returns>
        /// The on before unload project.
        /// </returns>
        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            // Unloading does not refresh. OnAfterLoadProject handles the reload.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on query close project.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <param name="fRemoving">
        /// The f removing.
        /// </param>
        /// <param name="pfCancel">
        /// The pf cancel.
        /// </param>
        /// <returns>
        /// The on query close project.
        /// </returns>
        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            // pfCancel is left unchanged, so this listener never vetoes a project close.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on query close solution.
        /// </summary>
        /// <param name="pUnkReserved">
        /// The p unk reserved.
        /// </param>
        /// <param name="pfCancel">
        /// The pf cancel.
        /// </param>
        /// <returns>
        /// The on query close solution.
        /// </returns>
        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            // pfCancel is left unchanged, so this listener never vetoes a solution close.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on query unload project.
        /// </summary>
        /// <param name="pRealHierarchy">
        /// The p real hierarchy.
        /// </param>
        /// <param name="pfCancel">
        /// The pf cancel.
        /// </param>
        /// <returns>
        /// The on query unload project.
        /// </returns>
        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            // pfCancel is left unchanged, so this listener never vetoes an unload.
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSolutionEvents4

        /// <summary>
        /// The on after asynch open project.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <param name="fAdded">
        /// The f added.
        /// </param>
        /// <returns>
        /// The on after asynch open project.
        /// </returns>
        public int OnAfterAsynchOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            // Asynchronous opens do not refresh here. Only OnAfterOpenProject does.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after change project parent.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <returns>
        /// The on after change project parent.
        /// </returns>
        public int OnAfterChangeProjectParent(IVsHierarchy pHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on after rename project.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <returns>
        /// The on after rename project.
        /// </returns>
        public int OnAfterRenameProject(IVsHierarchy pHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The on query change project parent.
        /// </summary>
        /// <param name="pHierarchy">
        /// The p hierarchy.
        /// </param>
        /// <param name="pNewParentHier">
        /// The p new parent hierarchy.
        /// </param>
        /// <param name="pfCancel">
        /// The pf cancel.
        /// </param>
        /// <returns>
        /// The on query change project parent.
        /// </returns>
        public int OnQueryChangeProjectParent(IVsHierarchy pHierarchy, IVsHierarchy pNewParentHier, ref int pfCancel)
        {
            // pfCancel is left unchanged, so reparenting a project is never vetoed.
            return VSConstants.S_OK;
        }


        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes from solution events. After this the listener no longer refreshes
            // features.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose call does nothing.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // remove listener
                    if (EventsCookie != 0 && Solution != null)
                    {
                        // Must use the same cookie that AdviseSolutionEvents returned.
                        Solution.UnadviseSolutionEvents(EventsCookie);
                        // Resetting the cookie stops a second unadvise from being attempted with a
                        // stale cookie.
                        _eventsCookie = 0;
                    }
                }

                _isDisposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Forwards every triggering solution event to all registered features. The listener is the
        /// sender, and the event name is the property name.
        /// </summary>
        private void Refresh(object sender, PropertyChangedEventArgs e)
        {
            if (_package == null)
            {
                return;
            }
            // Reading this property builds the feature service if it does not exist yet. The first
            // solution event can be what creates it.
            if (_package.CcwFeatureMatrixService == null)
            {
                return;
            }
            _package.CcwFeatureMatrixService.Refresh(sender, e);
        }
    }
}
