#region

using System;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Rights;
using ZalveLia.ZalveLia5.Core.Rights;
using ZalveLia.Workbench.Dictionary.GUI.Utilities;
using ZalveLia.Workbench.SpyList;

#endregion

namespace SELDALOR.ActivationPkg
{
    /// <summary>
    ///     A copy of the Feature Matrix describing all currently registered features.
    ///     This list is used to populate the Acf license manager.
    /// </summary>
    public class FeatureMatrix
    {
        /// <summary>
        ///     Feature Matrix instance. (singleton pattern)
        /// </summary>
        private static FeatureMatrix instance;

        /// <summary>
        ///     Is this DE ?
        /// </summary>
        public static bool IsDeveloperEditionInstall;

        /// <summary>
        ///     The service containing the list of all installed rights matrices
        /// </summary>
        private IAcfFeatureMatrix acfFeatureMatrixService;

        /// <summary>
        ///     the 'global' feature Matrix.
        /// </summary>
        private IAcfGlobalFeatureMatrix acfGlobalFeatureMatrix;

        /// <summary>
        ///     the 'local' feature Matrix.
        /// </summary>
        private IAcfLocalFeatureMatrix acfLocalFeatureMatrix;

        /// <summary>
        ///     Get the instance of the FeatureMatrix.
        /// </summary>
        /// <returns></returns>
        private static FeatureMatrix GetInstance()
        {
            // The lock makes concurrent first calls share one instance. Only creation is guarded;
            // the licence change itself runs outside it.
            lock (syncHandle)
            {
                if (instance == null)
                {
                    instance = new FeatureMatrix();
                }
                return instance;
            }
        }

        public static void ChangeLicenseToStandard(IAcfFeatureMatrix acfFeatureMatrixService)
        {
            if (acfFeatureMatrixService == null)
                throw new ArgumentNullException("acfFeatureMatrixService");

            // GetInstance also sets the static instance field, which the next line reads directly.
            GetInstance().acfFeatureMatrixService = acfFeatureMatrixService;

            // Reading this property the first time builds the local matrix and registers the three
            // features. That is why line 70 must store the service first. If it throws, the flag
            // below keeps its old value.
            instance.AcfLocalFeatureMatrix.FeaturePermissionAccess = AcfFeaturePermissionAccess.Standard;
            IsDeveloperEditionInstall = false;
        }

        public static void ChangeLicenseToDeveloper(IAcfFeatureMatrix acfFeatureMatrixService)
        {
            if (acfFeatureMatrixService == null)
                throw new ArgumentNullException("acfFeatureMatrixService");

            GetInstance().acfFeatureMatrixService = acfFeatureMatrixService;

            instance.AcfLocalFeatureMatrix.FeaturePermissionAccess = AcfFeaturePermissionAccess.Developer;
            IsDeveloperEditionInstall = true;
        }


        /// <summary>
        /// This module id names the local feature matrix that holds the three features.
        /// </summary>
        private static readonly Guid AcfLicenseModuleGuid = new Guid("2851E0AB-0586-44b9-9200-3D41406E1E06");
        private static object syncHandle = new object();

        /// <summary>
        ///     Private constructor to prevent outside initialization.
        /// </summary>
        private FeatureMatrix()
        {
        }

        /// <summary>
        ///     Get the parameter acfLocalFeatureMatrix
        /// </summary>
        private IAcfLocalFeatureMatrix AcfLocalFeatureMatrix
        {
            get
            {
                // Features are registered only when the local matrix is first created. If the
                // global matrix is null, this returns null and the caller's assignment throws.
                if (acfLocalFeatureMatrix == null && AcfGlobalFeatureMatrix != null)
                {
                    // The field must be assigned before the AddFeature calls, because AddFeature
                    // throws InvalidOperationException while it is still null.
                    acfLocalFeatureMatrix =
                        AcfGlobalFeatureMatrix.GetLocalFeatureMatrix(AcfGlobalFeatureMatrix.New(AcfLicenseModuleGuid));

                    AddFeature(DictionaryFeatureDefinition.GuidDictionaryModule, "Structure Access");
                    AddFeature(SpyListFeatureDefinition.GuidSpyListModule, "SpyList Access");
                    AddFeature(Isa5VsxFeatureDefinition.GuidIsa5VsxPkg, "Password");
                }
                return acfLocalFeatureMatrix;
            }
        }

        /// <summary>
        ///     Get the parameter AcfGlobalFeatureMatrix
        /// </summary>
        private IAcfGlobalFeatureMatrix AcfGlobalFeatureMatrix
        {
            get
            {
                if (acfGlobalFeatureMatrix == null)
                {
                    // Uses the service stored by the last licence change. Once fetched, the global
                    // matrix is kept, so a different service passed later does not replace it.
                    acfGlobalFeatureMatrix = acfFeatureMatrixService.GetGlobalFeatureMatrix();
                }
                return acfGlobalFeatureMatrix;
            }
        }

        /// <summary>
        ///     Add a new feature in the feature Matrix.
        /// </summary>
        /// <param name="moduleId">Module unique Id</param>
        /// <param name="id">Feature unique id</param>
        private void AddFeature(Guid moduleId, string id)
        {
            // A null id and an empty id both raise ArgumentNullException.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            if (acfLocalFeatureMatrix == null)
            {
                throw new InvalidOperationException("acfLocalFeatureMatrix");
            }

            IAcfId featureId = acfLocalFeatureMatrix.New(moduleId, id);

            // Registering an id that already exists is skipped, so the same feature never gets a
            // second permission entry.
            if (acfLocalFeatureMatrix.ContainsKey(featureId) == false)
            {
                acfLocalFeatureMatrix.New(featureId);
            }
        }
    }
}
