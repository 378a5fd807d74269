using System;
using SELDALOR.ActivationPkg;
using Xunit;
using ZalveLia.Acf.Core.Rights;

namespace Activation.Tests
{
    /// <summary>Everything runs behind the licence stand-in, which refuses every licence.</summary>
    public class ActivationTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CheckActivation_IsRefusedPersonalizedOrNot_AndTheProductStaysStandard(bool personalized)
        {
            // Setting an environment variable to null deletes it, so the false case runs with no
            // FTA_PERSONALIZED at all. The finally block deletes it again so later tests never see
            // "1".
            Environment.SetEnvironmentVariable("FTA_PERSONALIZED", personalized ? "1" : null);
            try
            {
                var service = new ActivationService(null);

                Assert.False(service.CheckActivation());
                Assert.EndsWith("Standard Edition", service.GetProductName());
            }
            finally
            {
                Environment.SetEnvironmentVariable("FTA_PERSONALIZED", null);
            }
        }

        [Fact]
        public void FTAInit_LoadsTheActivationClient()
        {
            object loader;
            string errMsg;
            Assert.True(new ActivationService(null).FTAInit(out loader, null, out errMsg));
            Assert.Same(SELDALOR.ActivationPkg.Activation.FTALoader, loader);
            Assert.Equal(string.Empty, errMsg);
        }

        [Fact]
        public void ChangeLicenseToStandard_SetsTheLicenceModuleToStandard()
        {
            var matrix = new AcfFeatureMatrix();
            FeatureMatrix.ChangeLicenseToStandard(matrix);

            var global = matrix.GetGlobalFeatureMatrix();
            // This passes only if ChangeLicenseToStandard files its features under this same
            // component id, since GetLocalFeatureMatrix creates an empty matrix for any id not
            // seen before.
            var licence = global.GetLocalFeatureMatrix(global.New(new Guid("2851E0AB-0586-44b9-9200-3D41406E1E06")));
            Assert.Equal(AcfFeaturePermissionAccess.Standard, licence.FeaturePermissionAccess);
            Assert.Equal(3, licence.Count);
            Assert.False(FeatureMatrix.IsDeveloperEditionInstall);
            // The null check runs after the valid call, so it cannot undo the standard setting
            // checked above.
            Assert.Throws<ArgumentNullException>(() => FeatureMatrix.ChangeLicenseToStandard(null));
        }
    }
}
