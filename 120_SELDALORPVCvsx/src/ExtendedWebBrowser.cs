namespace SELDALOR.PVC.vsx
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Web browser of the panel tabs: raises NewWindow2 from the browser's events, so a page's popup
    /// can be given a browser of ours, and hands out its automation object for that.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
        /// <summary>Internet feature controls of urlmon that the control sets.</summary>
        public enum INTERNETFEATURELIST
        {
            FEATURE_LOCALMACHINE_LOCKDOWN = 8
        }

        /// <summary>Where a feature control is set.</summary>
        public enum CoInternetSetFeatureEnabledEnum
        {
            SET_FEATURE_ON_PROCESS = 0x00000002
        }

        [DllImport("urlmon.dll")]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        public static extern int CoInternetSetFeatureEnabled(INTERNETFEATURELIST FeatureEntry, [MarshalAs(UnmanagedType.U4)] int dwFlags, bool fEnable);

        private AxHost.ConnectionPointCookie cookie;

        public event EventHandler<NewWindow2EventArgs> NewWindow2;

        /// <summary>The browser's automation object (the one a popup is opened in).</summary>
        public object Application
        {
            get
            {
                object instance = ActiveXInstance;
                return instance == null ? null : instance.GetType().InvokeMember("Application", BindingFlags.GetProperty, null, instance, null);
            }
        }

        protected override void CreateSink()
        {
            base.CreateSink();
            cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new WebBrowserEventSink(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        protected virtual void OnNewWindow2(NewWindow2EventArgs e)
        {
            EventHandler<NewWindow2EventArgs> handler = NewWindow2;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The browser's event interface; only the event the control raises.</summary>
        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
        public interface DWebBrowserEvents2
        {
            [DispId(251)]
            void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel);
        }

        [ClassInterface(ClassInterfaceType.None)]
        private class WebBrowserEventSink : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly ExtendedWebBrowser browser;

            public WebBrowserEventSink(ExtendedWebBrowser browser)
            {
                this.browser = browser;
            }

            public void NewWindow2(ref object ppDisp, ref bool cancel)
            {
                NewWindow2EventArgs e = new NewWindow2EventArgs(ref ppDisp, ref cancel);
                browser.OnNewWindow2(e);
                ppDisp = e.PPDisp;
                cancel = e.Cancel;
            }
        }
    }
}
