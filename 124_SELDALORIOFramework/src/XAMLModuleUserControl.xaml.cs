/*
 * Hosts a general control and a plugin control in one grid, and disables the plugin control while
 * the parent container reports that it is online. The constructor subscribes to the container's
 * OnlineStatusChanged event, and Dispose removes that subscription. While subscribed, the
 * container's event keeps this control reachable, so Dispose has to be called. The plugin
 * control's index in the grid depends on whether the page was created as a general page.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Interaction logic for XAMLModuleUserControl.xaml
    /// </summary>
    internal partial class XAMLModuleUserControl : UserControl, IDisposable
    {
        private const int FirstChildIndex = 0;
        private const int SecondChildIndex = 1;
        private readonly bool isGeneralPage;
        private readonly WPFControlContainer wpfContainer;
        private bool disposed;

        /// <summary>
        ///     Constructor
        /// </summary>
        public XAMLModuleUserControl(WPFControlContainer parent, bool isGeneralPage)
        {
            this.InitializeComponent();

            wpfContainer = parent;
            this.isGeneralPage = isGeneralPage;

            // With a null parent there is no subscription, and the plugin control is never enabled
            // or disabled by online status.
            if (wpfContainer != null)
            {
                wpfContainer.OnlineStatusChanged += new EventHandler<OnlineStateChangeEventArgs>(
                    this.OnlineStatusChanged);
            }
        }

        /// <summary>
        ///     Destructor
        /// </summary>
        ~XAMLModuleUserControl()
        {
            // Finalization only marks the object disposed. The event subscription is removed
            // solely through Dispose(true).
            Dispose(false);
        }

        /// <summary>
        ///     OnlineStatusChanged
        /// </summary>
        private void OnlineStatusChanged(
            object sender,
            OnlineStateChangeEventArgs onlineStateChangeEventArgs)
        {
            SetPlugInControlStatus(onlineStateChangeEventArgs.IsOnline);
        }

        /// <summary>
        ///     Get plugin control index
        /// </summary>
        private int GetPluginCtrIndex()
        {
            // On a general page the general control sits at index 0 and pushes the plugin control
            // to index 1. Otherwise the plugin control is the first child.
            if (!this.isGeneralPage)
            {
                return XAMLModuleUserControl.FirstChildIndex;
            }

            return XAMLModuleUserControl.SecondChildIndex;
        }

        /// <summary>
        ///     Set Plugin control status
        /// </summary>
        private void SetPlugInControlStatus(bool isOnline)
        {
            int index = this.GetPluginCtrIndex();
            // The bounds check turns a status change into a no-op when the plugin control is not
            // in the grid yet. The same holds on a general page that has only one child, where
            // index 1 is out of range.
            if (index >= 0 && index < this.mainGrid.Children.Count)
            {
                // Online disables the plugin control, and offline enables it again.
                this.mainGrid.Children[index].IsEnabled = !isOnline;
            }
        }

        /// <summary>
        ///     Add genreal control
        /// </summary>
        public void AddGenreralControl(UserControl ctrl)
        {
            Grid.SetColumn(ctrl, 0);
            Grid.SetRow(ctrl, 0);
            // Inserted at the front so it stays at index 0 even if the plugin control was added
            // first, which is the layout GetPluginCtrIndex expects for general pages.
            this.mainGrid.Children.Insert(0, ctrl);
        }

        /// <summary>
        ///     Add plugin control
        /// </summary>
        public void AddPlugInControl(UserControl ctrl)
        {
            Grid.SetColumn(ctrl, 0);
            Grid.SetRow(ctrl, 1);
            // Appended after any existing children and placed in grid row 1, below the general
            // control in row 0.
            this.mainGrid.Children.Add(ctrl);
        }

        /// <summary>
        ///     Dispose function(must call)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (wpfContainer != null)
                    {
                        // A new delegate for the same method and target removes the earlier
                        // subscription, because delegates compare equal by target and method.
                        wpfContainer.OnlineStatusChanged -= new EventHandler<OnlineStateChangeEventArgs>(
                            this.OnlineStatusChanged);
                    }
                }
                disposed = true;
            }
        }
    }
}
