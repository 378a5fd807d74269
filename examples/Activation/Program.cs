// Plays the part of the shell at start-up for the activation package (119): the activation client is
// initialized, the licence is checked (the licence stand-in refuses it) and the feature matrix falls back to
// the standard edition, whose name the product then shows.
using System;
using SELDALOR.ActivationPkg;
using ZalveLia.Acf.Core.Rights;

namespace ActivationExample
{
    internal static class Program
    {
        private static void Main()
        {
            var service = new ActivationService(null);
            object loader;
            string errMsg;
            Console.WriteLine("FTAInit: {0} {1}", service.FTAInit(out loader, null, out errMsg), errMsg);
            Console.WriteLine("Personalized: {0}", service.IsPersonalized());

            bool licensed = service.CheckActivation();
            Console.WriteLine("CheckActivation: {0}", licensed);

            var matrix = new AcfFeatureMatrix();
            if (!licensed)
            {
                FeatureMatrix.ChangeLicenseToStandard(matrix);
            }
            var global = matrix.GetGlobalFeatureMatrix();
            var licence = global.GetLocalFeatureMatrix(global.New(new Guid("2851E0AB-0586-44b9-9200-3D41406E1E06")));
            Console.WriteLine("Licence features: {0}, access {1}, developer edition: {2}", licence.Count,
                licence.FeaturePermissionAccess, FeatureMatrix.IsDeveloperEditionInstall);
            Console.WriteLine("Product: {0}", service.GetProductName());
            Activation.FTADispose(loader);
        }
    }
}
