// Stand-in for the Visual Studio shell's service provider, the one a package is sited with: it
// answers the services added to it and becomes the SDK's global provider, so the packages' calls
// to Package.GetGlobalService reach them, with the services that sited packages proffer. It also answers the shell's activity log, which the
// SDK writes to when it is sited, and the window services of UIShell and the registry roots of LocalRegistry. Under Mono it hands the SDK this assembly for WPF's
// PresentationFramework and PresentationCore (see Application.cs and PresentationCore.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VsShellHost
{
    public class ShellHost : IOleServiceProvider, IVsActivityLog, IProfferService
    {
        private static ShellHost s_Instance;
        private readonly Dictionary<Guid, object> m_Services = new Dictionary<Guid, object>();
        private readonly Dictionary<Guid, IOleServiceProvider> m_Proffered = new Dictionary<Guid, IOleServiceProvider>();
        private readonly List<Guid> m_Cookies = new List<Guid>();

        /// <summary>The shell of this process, set as the SDK's global provider on first use.</summary>
        public static ShellHost Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                        new AssemblyName(e.Name).Name == "PresentationFramework" || new AssemblyName(e.Name).Name == "PresentationCore" ? typeof(ShellHost).Assembly : null;
                    s_Instance = new ShellHost();
                    s_Instance.Add(typeof(SVsActivityLog), s_Instance);
                    s_Instance.Add(typeof(SProfferService), s_Instance);
                    var shell = new UIShell();
                    s_Instance.Add(typeof(SVsUIShell), shell);
                    s_Instance.Add(typeof(SVsTaskSchedulerService), shell);
                    s_Instance.Add(typeof(SVsRegisterEditors), shell);
                    s_Instance.Add(typeof(SVsUIShellOpenDocument), shell);
                    s_Instance.Add(typeof(IVsUIShellOpenDocument), shell);
                    s_Instance.Add(typeof(SLocalRegistry), new LocalRegistry());
                    ServiceProvider.CreateFromSetSite(s_Instance);
                }
                return s_Instance;
            }
        }

        /// <summary>Answers serviceType with service from now on (null removes it).</summary>
        public void Add(Type serviceType, object service)
        {
            if (service == null)
                m_Services.Remove(serviceType.GUID);
            else
                m_Services[serviceType.GUID] = service;
        }

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            object service;
            IOleServiceProvider package;
            ppvObject = IntPtr.Zero;
            if (m_Proffered.TryGetValue(guidService, out package))
                return package.QueryService(ref guidService, ref riid, out ppvObject);
            if (!m_Services.TryGetValue(guidService, out service))
                return unchecked((int)0x80004002); // E_NOINTERFACE
            ppvObject = Marshal.GetIUnknownForObject(service);
            return 0;
        }

        /// <summary>A package offers a service: asked for from now on, the package answers it.</summary>
        public int ProfferService(ref Guid rguidService, IOleServiceProvider psp, out uint pdwCookie)
        {
            m_Proffered[rguidService] = psp;
            m_Cookies.Add(rguidService);
            pdwCookie = (uint)m_Cookies.Count;
            return 0;
        }

        public int RevokeService(uint dwCookie)
        {
            m_Proffered.Remove(m_Cookies[(int)dwCookie - 1]);
            return 0;
        }

        public int LogEntry(uint actType, string pszSource, string pszDescription) { return 0; }
        public int LogEntryGuid(uint actType, string pszSource, string pszDescription, Guid guid) { return 0; }
        public int LogEntryHr(uint actType, string pszSource, string pszDescription, int hr) { return 0; }
        public int LogEntryGuidHr(uint actType, string pszSource, string pszDescription, Guid guid, int hr) { return 0; }
        public int LogEntryPath(uint actType, string pszSource, string pszDescription, string pszPath) { return 0; }
        public int LogEntryGuidPath(uint actType, string pszSource, string pszDescription, Guid guid, string pszPath) { return 0; }
        public int LogEntryHrPath(uint actType, string pszSource, string pszDescription, int hr, string pszPath) { return 0; }
        public int LogEntryGuidHrPath(uint actType, string pszSource, string pszDescription, Guid guid, int hr, string pszPath) { return 0; }
    }
}
