using System;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Singleton class to handle thread-specific culture info
    /// </summary>
    public class ThreadCultureUtil
    {
        // singleton instance of the class ThreadCultureUtil
        private static ThreadCultureUtil m_instance = null;

        // mutually exclusive lock for singleton instance creation
        private static readonly object mylock = new object();

        // thread-specific instance
        System.Globalization.CultureInfo MainThreadUICultureInfo = null;

        public static ThreadCultureUtil CurrentThreadCulture
        {
            get
            {
                // returns the object after locking the singleton instance creation
                lock (mylock)
                {
                    // Creation happens inside the lock, so two threads racing on the first access
                    // cannot build two instances.
                    if (m_instance == null)
                    {
                        m_instance = new ThreadCultureUtil();
                    }
                    return m_instance;
                }
            }
        }


        /// <summary>
        /// constructor
        /// </summary>
        private ThreadCultureUtil()
        {
            // Captured once at construction; later changes to any thread's UI culture are not
            // reflected here.
            MainThreadUICultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// gets the thread-specific culture info
        /// </summary>
        public System.Globalization.CultureInfo GetCurrentUICultureInfo()
        {
            return MainThreadUICultureInfo;
        }
    }

    public class ProductInfo
    {
        public static string GetCopyright()
        {
            string copyright = string.Empty;

            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] customAttributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            if (customAttributes != null && customAttributes.Length > 0)
            {
                AssemblyCopyrightAttribute assemblyCopyright = customAttributes[0] as AssemblyCopyrightAttribute;
                if (assemblyCopyright != null)
                {
                    copyright = assemblyCopyright.Copyright;
                }
            }

            // The result is an empty string when the executing assembly carries no
            // AssemblyCopyrightAttribute.
            return copyright;
        }

        public static string GetProductVersion()
        {
            // Version.Parse throws if ProductVersion is not a dotted numeric version string.
            return GetVerString(Version.Parse(System.Windows.Forms.Application.ProductVersion));
        }

        public static string GetVerString(Version version)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1:D2}.{2:D2}", version.Major, version.Minor, version.Build);
        }
    }
}
