/*
 * Grants or denies a fixed set of named features by setting the permission on two local feature
 * matrices that come from a feature matrix service. Init stores the DTE2 object, and nothing else
 * is set up ahead of time. On first use, the service is looked up through that object, the global
 * matrix is read from the service, and each local matrix is created from its module Guid and
 * filled with its feature names. DisableAccess and RemoveAccessConstraints switch the license
 * matrix and remember the last choice, so a repeated call writes nothing. DisableAccessForStandard
 * writes to the standard matrix on every call.
 */
using System;
using EnvDTE80;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Rights;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using System.Windows.Forms;

namespace SELDALOR.Shell.CmdPackage
{
    /// <summary>
    /// Records which permission was last written to the license matrix; None is the first member,
    /// so a new field holds it.
    /// </summary>
    internal enum MatrixSelection
    {
        None,
        Disabled,
        Enabled,
    }

    internal class FeatureMatrix
    {
        /// <summary>
        /// Starts as None, so the first call to DisableAccess or RemoveAccessConstraints always
        /// writes, whichever it is.
        /// </summary>
        MatrixSelection m_LastSelected;
        /// <summary>
        /// Module Guid from which the license local matrix is created; the next Guid plays the same
        /// role for the standard matrix.
        /// </summary>
        private static readonly Guid _localModuleGuid = new Guid("BE9F1E6C-285F-4dfe-917E-E60EE8532ECB");
        private static readonly Guid _localModuleGuidStandard = new Guid("94C6796E-59AC-4b3f-A8A4-4DF57CF16C0C");

        /// <summary>
        /// Cached on first successful lookup by the matching property getter below.
        /// </summary>
        private IAcfLocalFeatureMatrix _localFeatureMatrix;
        private IAcfLocalFeatureMatrix _localFeatureMatrixForStandard;
        private DTE2 _applicationObject;
        private IAcfFeatureMatrix _featureMatrixService;
        private IAcfGlobalFeatureMatrix _globalFeatureMatrix;

        /// <summary>
        /// Accessing LocalFeatureMatrixForLicense may create and fill the matrix first; if it is
        /// still null, the assignment throws NullReferenceException.
        /// </summary>
        public void DisableAccess()
        {
            if (m_LastSelected != MatrixSelection.Disabled)
            {
                LocalFeatureMatrixForLicense.FeaturePermissionAccess = AcfFeaturePermissionAccess.Denied;
                m_LastSelected = MatrixSelection.Disabled;
            }
        }

        /// <summary>
        /// Keeps no state, so it writes Denied again on every call; the first call also builds the
        /// standard matrix.
        /// </summary>
        public void  DisableAccessForStandard()
        {
            LocalFeatureMatrixForStandard.FeaturePermissionAccess = AcfFeaturePermissionAccess.Denied;
        }

        public void RemoveAccessConstraints()
        {
            if (m_LastSelected != MatrixSelection.Enabled)
            {
                // Combined flags: both Allow and Enabled are set in one value.
                LocalFeatureMatrixForLicense.FeaturePermissionAccess = (AcfFeaturePermissionAccess.Allow | AcfFeaturePermissionAccess.Enabled);
                m_LastSelected = MatrixSelection.Enabled;
            }
        }


        /// <summary>
        /// Gets the local feature matrix used for license validation.
        /// </summary>
        /// <value>The local feature matrix.</value>
        public IAcfLocalFeatureMatrix LocalFeatureMatrixForLicense
        {
            get
            {
                // While the global matrix cannot be resolved, this stays null and creation is
                // retried on the next access.
                if (_localFeatureMatrix == null && GlobalFeatureMatrix != null)
                {
                    // The field must be assigned before AddFeature runs, because AddFeature reads
                    // it and throws InvalidOperationException when it is null.
                    _localFeatureMatrix = GlobalFeatureMatrix.GetLocalFeatureMatrix(GlobalFeatureMatrix.New(_localModuleGuid));
                   
                    AddFeature("Debug");
                    AddFeature("Build");
                }
                return _localFeatureMatrix;
            }
        } 

         /// <summary>
        /// Gets the local feature matrix used for cycle used for standard.
        /// </summary>
        /// <value>The local feature matrix.</value>
        public IAcfLocalFeatureMatrix LocalFeatureMatrixForStandard
         {
            get
            {
                if (_localFeatureMatrixForStandard == null && GlobalFeatureMatrix != null)
                {
                    _localFeatureMatrixForStandard = GlobalFeatureMatrix.GetLocalFeatureMatrix(GlobalFeatureMatrix.New(_localModuleGuidStandard));
                    // All seven features are registered under the same package Guid;
                    // AddFeatureForStandard skips any name that is already present.
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Breakpoint");
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Cycle-to-Cycle");
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "One Cycle");
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Show Next Statement");
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Simulation");
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Step Into");
                    AddFeatureForStandard(FeatureDefinitionAcfVsx.guidAcfVsxPkg, "Step Over");
                }
                return _localFeatureMatrixForStandard;
            }
        }


        /// <summary>
        /// Builds an id from the package Guid and the name, then adds it to the license matrix
        /// without checking for duplicates.
        /// </summary>
        void AddFeature(string id)
        {
            // An empty string is rejected with ArgumentNullException just like null.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            if (_localFeatureMatrix == null)
            {
                throw new InvalidOperationException("_localFeatureMatrixForLicense");
            }
            _localFeatureMatrix.New(_localFeatureMatrix.New(FeatureDefinitionAcfVsx.guidAcfVsxPkg, id));
        }


        void AddFeatureForStandard(Guid moduleId, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            if (_localFeatureMatrixForStandard == null)
            {
                throw new InvalidOperationException("_localFeatureMatrixForLicense");
            }
            // The id is built first so the ContainsKey check can stop duplicates from being added
            // twice.
            IAcfId idNew = _localFeatureMatrixForStandard.New(moduleId, id);
            if(!_localFeatureMatrixForStandard.ContainsKey(idNew))
            _localFeatureMatrixForStandard.New(idNew);
        }

        public void Init(DTE2 applicationObject)
        {
            _applicationObject = applicationObject;
        }

        /// <summary>
        /// Each call wraps the stored DTE2 object as an OLE service provider; Init must have run
        /// first.
        /// </summary>
        protected object GetService(Type serviceType)
        {
            ServiceProvider serviceProvider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)_applicationObject);
            return serviceProvider.GetService(serviceType);
        }

        public IAcfFeatureMatrix FeatureMatrixService
        {
            get
            {
                // If the lookup returns null or an object that is not an IAcfFeatureMatrix, the
                // field stays null and the lookup repeats on the next access.
                return _featureMatrixService ?? (_featureMatrixService = GetService(typeof(SAcfFeatureMatrix)) as IAcfFeatureMatrix);
            }
        }

        public IAcfGlobalFeatureMatrix GlobalFeatureMatrix
        {
            get
            {
                // Same lazy pattern: a null service leaves the global matrix null, and the later
                // getters return null too.
                if (_globalFeatureMatrix == null && FeatureMatrixService != null)
                {
                    _globalFeatureMatrix = FeatureMatrixService.GetGlobalFeatureMatrix();
                }
                return _globalFeatureMatrix;
            }
        }
    }
}
