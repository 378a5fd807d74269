namespace BRIROTO.Comm.FenleRo
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using log4net;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm.FenleRo.Properties;
    using ElnoVan;

    /// <summary>
    /// RS Linx Browser
    /// </summary>
    public class FenleRoCommBrowser : CommBrowser, IConfigure
    {
        /// <summary>
        /// Initializes a new instance of the FenleRoCommBrowser class.
        /// </summary>
        public FenleRoCommBrowser()
        {
            // s_logger is shared through the base class and is set only if nothing has set it
            // already.
            if (CommBrowser.s_logger.IsNull())
            {
                CommBrowser.s_logger = LogManager.GetLogger(typeof(FenleRoCommBrowser));
            }
        }

        /// <summary>
        /// Gets the menu text.
        /// </summary>
        /// <value>The menu text.</value>
        public override string MenuText
        {
            get
            {
                return Resources.MenuText;
            }
        }

        /// <summary>
        /// Shows the rs who.
        /// </summary>
        /// <param name="state">The state.</param>
        private void ShowRsWho(object state)
        {
            RsWhoData rswho = (RsWhoData)state;

            // Winforms uses only the culture of the main thread.
            // If the thread is a background thread, winforms uses the civariant culture to load the resources from
            // .resx file.
            // So making the current culture of the new background thread to that of main thread. This problem is not
            // seen in framework 1.1 with .net studio 2003 because winforms knows that if its thread is not a background
            // thread, it infact is.'
            Thread.CurrentThread.CurrentCulture = rswho.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = rswho.CurrentUICulture;

            try
            {
                // The invocation of NavigateForm is time consuming and might  present a sticky race condition
                // when calling ShowDialog while also trying to close the form.
                // If the form is closed before ShowDialog has been called on the
                // form, then calling ShowDialog on a closed form, will not result in the dialog being displayed.
                // Therefore only call ShowDialog after the form has been created (Run), and then close the dialog
                // instead of the form itself
                rswho.LockingForm.DialogShownResetEvent.WaitOne();

                using (NavigateForm navForm = new NavigateForm(this))
                {
                    // THIS METHOD CAN FAIL IF WE PASS IN A NON-WINFORMS HWND
                    rswho.LockingForm.AutoActivateForm = navForm;
                    if (rswho.ParentWindowHandle != IntPtr.Zero)
                    {
                        navForm.SetOwner(new Win32WindowWrapper(rswho.ParentWindowHandle));
                    }

                    // Run, rather than ShowDialog, gives this thread its own message loop; it
                    // returns when the form closes.
                    Application.Run(navForm);

                    if (navForm.DialogResult == DialogResult.OK)
                    {
                        rswho.ConnectionPath = navForm.ConnectionPath;
                        rswho.Result = ResultInfo.GetSuccessResult();
                    }
                    else
                    {
                        rswho.Result = ResultInfo.GetCanceledResult();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes the result instead of escaping the thread, so Browse always
                // returns a response.
                rswho.Result = new ExceptionResult(ex);
            }
            finally
            {
                // instead of simply calling rswho.LockingForm.Close(), we need to specify
                // the billion dollar thread callback
                // failing to do this will periodically result in a deadlock, seemingly because
                // the UI thread and browse thread are trying to close the form at the same time.
                rswho.LockingForm.CanClose = true;
                // Invoke closes the form on the thread that owns it and waits for that to finish.
                rswho.LockingForm.Invoke(new Action(rswho.LockingForm.Close));
            }
        }

        /// <summary>
        /// Browses the specified parent window.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="itemDependencyDictionary">The dictionary of item dependency call back methods.</param>
        /// <returns>the response message with the selected path</returns>
        public override ResponseMessage<string> Browse(IWin32Window parentWindow, Dictionary<string, BrowserItemDependency> itemDependencyDictionary)
        {
            this.AddDependencyDictionary(itemDependencyDictionary);
            return this.Browse(parentWindow);
        }

        /// <summary>
        /// Browses the specified parent window.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <returns>the response message with the selected path</returns>
        public override ResponseMessage<string> Browse(IWin32Window parentWindow)
        {
            // Disposing the data disposes the invisible form after ShowDialog has returned.
            using (RsWhoData rswho = new RsWhoData())
            {
                rswho.LockingForm = new InvisibleForm();

                if (parentWindow != null)
                {
                    rswho.ParentWindowHandle = parentWindow.Handle;
                }
                else
                {
                    rswho.ParentWindowHandle = IntPtr.Zero;
                }

                // start up a background thread for displaying the rs who
                // so we don't block the caller thread
                ParameterizedThreadStart start = new ParameterizedThreadStart(this.ShowRsWho);
                Thread backgroundThread = new Thread(start);
                // Hosting the browse control needs a single-threaded apartment thread.
                backgroundThread.SetApartmentState(ApartmentState.STA);
                backgroundThread.Start(rswho);

                // all windows must be called from the same thread, regardless
                // of which thread called to CreateWindow or not.
                rswho.LockingForm.ShowDialog();

                if (parentWindow != null)
                {
                    // return focus to the top level ladder logic editor window after the dialog closes
                    NativeMethods.SetForegroundWindow(parentWindow.Handle);
                }
                
                // Result and path are read after ShowDialog, when the browse thread has already
                // filled them in.
                return new ResponseMessage<string>(null, rswho.Result, rswho.ConnectionPath, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Creates the comm.
        /// </summary>
        /// <returns>
        /// The communication connection.
        /// </returns>
        public override CommConnection CreateComm()
        {
            return new FenleRoCommConnection();
        }

        public void LaunchConfig(IntPtr hwnd)
        {
            FenleRoCommConnection.LaunchConfig();
        }

        /// <summary>
        /// RsWhoData.
        /// </summary>
        private class RsWhoData : IDisposable
        {
            /// <summary>
            /// The connection path
            /// </summary>
            public volatile string ConnectionPath;

            /// <summary>
            /// Gets or sets the result.
            /// </summary>
            /// <value>The result.</value>
            public volatile ResultInfo Result;

            /// <summary>
            /// Gets or sets the parent window handle.
            /// </summary>
            /// <value>The parent window handle.</value>
            public volatile IntPtr ParentWindowHandle;

            /// <summary>
            /// Gets or sets the locking form.
            /// </summary>
            /// <value>The locking form.</value>
            public InvisibleForm LockingForm;

            /// <summary>
            /// Current Culture.
            /// </summary>
            public System.Globalization.CultureInfo CurrentCulture = System.Globalization.CultureInfo.CurrentCulture;

            /// <summary>
            /// Current UI Culture.
            /// </summary>
            public System.Globalization.CultureInfo CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;

            /// <summary>
            /// Releases the unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                if (this.LockingForm.IsNotNull())
                {
                    this.LockingForm.Dispose();
                }
            }
        }
    }
}
