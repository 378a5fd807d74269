/*
 * Wraps a lazily created FTAApp object and, while it is alive, resolves missing assemblies from
 * resources embedded in this assembly. The constructor hooks AppDomain.AssemblyResolve, and
 * Dispose unhooks it and disposes the app object. Any assembly load that needs the embedded copies
 * must therefore happen between those two calls.
 */
using TorvaZa.FactoryTalk.FTAManagedApp;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SELDALOR.ActivationPkg
{
    public class FTALoader : IDisposable, IFTALoader
    {
        private object ftaAppObject;

        public FTALoader()
        {
            // Track and resolve the location of Managed FT Client
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            // The handler is static, so removing it before adding leaves a single subscription in
            // the AppDomain no matter how often this runs.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        public void Dispose()
        {
            // Undo Track and resolve the location of Managed FT Client
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;

            if (ftaAppObject != null)
            {
                IDisposable disposable = ftaAppObject as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                ftaAppObject = null;
            }
        }

        object FTAAppObject
        {
            get
            {
                // Created on first use; both Init and SetOwnerHwnd go through this getter, so
                // either one may trigger the creation.
                if (ftaAppObject == null)
                {
                    ftaAppObject = new FTAApp();
                }
                return ftaAppObject as FTAApp;
            }
        }

        public eFTAAppInit Init(string uniqueID, string productID, string stubPath, bool hasUI, IWin32Window owner, CultureInfo culture)
        {
            FTAApp app = FTAAppObject as FTAApp;

            if (app == null)
            {
                return eFTAAppInit.InitFail;
            }

            // The integer result of app.Init is cast directly to eFTAAppInit.
            return (eFTAAppInit)app.Init(uniqueID, productID, stubPath, hasUI, owner, culture);
        }

        public void SetOwnerHwnd(IWin32Window owner)
        {
            FTAApp app = FTAAppObject as FTAApp;

            if (app == null)
            {
                return;
            }

            app.SetHwndOwner(owner);
        }

        #region "AssemblyResolve "
        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            String assemblyFileName = new AssemblyName(args.Name).Name + ".dll";
            String resourceToLoad = null;

            foreach (var resource in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resource.ToUpperInvariant().EndsWith(assemblyFileName.ToUpperInvariant()))
                {
                    resourceToLoad = resource;
                    break;
                }
            }

            if (resourceToLoad == null)
            {
                return null;
            }

            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceToLoad))
            {
                // The buffer is sized to the full stream length so the whole embedded assembly is
                // read into memory before loading.
                byte[] assemblyData = new byte[s.Length];

                s.Read(assemblyData, 0, assemblyData.Length);
                return Assembly.Load(assemblyData);
            }
        }
        #endregion
    }
}
