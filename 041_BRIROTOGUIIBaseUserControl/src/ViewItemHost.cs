/*
 * Wraps an action user control in a fill panel and keeps a hidden top area for a reconnection
 * progress screen. ActionUserControl places the control and copies its size, so FormActionManager
 * can size its form from this host. ToggleReconnectScreen swaps the visible area, showing a WPF
 * ProgressItem while a task is starting and the user control otherwise.
 */
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using System.Windows.Forms.Integration;
using BRIROTO.GUI.Utilities;
using System.Windows.Media;
using System.Windows;

namespace BRIROTO.GUI.IBaseUserControl
{
    public class ViewItemHost : UserControl
    {
        UserControl m_baseUserControl;
        public IBaseUserControl BaseUserControl
        {
            get
            {
                // Throws InvalidCastException when the stored control does not implement
                // IBaseUserControl.
                return (IBaseUserControl)m_baseUserControl;
            }
        }

        public UserControl ActionUserControl
        {
            get
            {
                return m_baseUserControl;
            }
            // Only one control is hosted at a time: the panel is cleared before the new one is
            // added, and the host takes its width, height and minimum size.
            internal set
            {
                m_baseUserControl = value;
                this.Width = value.Width;
                this.Height = value.Height;
                this.MinimumSize = value.MinimumSize;
                value.Dock = DockStyle.Fill;
                m_itemHost.Controls.Clear();
                m_itemHost.Controls.Add(value);
            }
        }

        // Made apart from the class's layout: Mono has no WPF interop, and there a plain panel stands in for the
        // reconnection area so the action views open.
        Control m_elementHost = NewElementHost();

        static Control NewElementHost()
        {
            try { return CreateElementHost(); }
            catch (System.Exception e) when (e is System.IO.FileNotFoundException || e is System.TypeLoadException) { return new Panel(); }
        }

        /// <summary>
        /// Keeping the ElementHost reference in its own method lets a failed type load surface as
        /// an exception at this call, where NewElementHost can catch it.
        /// </summary>
        static Control CreateElementHost() { return new ElementHost(); }
        Panel m_itemHost = new Panel();

        public ViewItemHost()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The element host is added after the item panel, so its Top dock is laid out first and
        /// the fill panel takes the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            m_elementHost.Dock = DockStyle.Top;
            m_elementHost.Visible = false;
            m_itemHost.Dock = DockStyle.Fill;
            this.Controls.Add(m_itemHost);
            this.Controls.Add(m_elementHost);
        }

        public void ToggleReconnectScreen(TaskEventArgs e)
        {
            // Returns early on a disposed host, so a toggle arriving after its form is gone does
            // nothing.
            lock (this)
            {
                if (this.IsDisposed)
                    return;
                if (e.IsStarting)
                {
                    ProgressItem item = new ProgressItem(e.Owner);

                    ((ElementHost)m_elementHost).Child = item;
                    m_elementHost.Visible = true;
                    m_itemHost.Visible = false;

                    item.Background = Brushes.White;
                }
                else
                {
                    ((ElementHost)m_elementHost).Child = null;
                    m_elementHost.Visible = false;
                    m_itemHost.Visible = true;
                }
            }
        }
    }
}
