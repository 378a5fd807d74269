/*
 * Implements the action-view manager with WinForms Forms owned by a given window. New forms are
 * sized around the ViewItemHost, shown modally or modelessly, and on closing hand focus back to
 * the owner through the Win32 SetFocus call. Help requests go to the IUDCHost2 host when it
 * manages help. Once any form has been shown modally, IsWindowValid reports every form as invalid,
 * so later CreateActionView calls build new windows.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.GUI.IBaseUserControl
{
    public class FormActionManager : ActionViewManager<Form>
    {
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        private IWin32Window m_ownerWindow;
        private IUDCHost2 m_host;
        /// <summary>
        /// Holds the host from the most recent CreateNewWindow; help requests from any form read
        /// its HelpContext.
        /// </summary>
        private ViewItemHost m_userControl;
        private bool m_wasModal;

        public FormActionManager(IWin32Window ownerWindow, IUDCHost2 host)
        {
            m_ownerWindow = ownerWindow;
            m_host = host;
        }

        protected override Form CreateNewWindow(ViewItemHost userControl)
        {
            m_userControl = userControl;

            Form ret = new Form();

            ret.AutoScaleMode = AutoScaleMode.None;
            ret.MinimizeBox = false;
            ret.MaximizeBox = false;
            ret.ShowInTaskbar = false;
            ret.ShowIcon = false;
            ret.StartPosition = FormStartPosition.CenterParent;

            ret.HelpRequested += Form_HelpRequested;
            ret.FormClosing += new FormClosingEventHandler(ret_FormClosing);

            // Width minus client width is the border size. Example: a form 300 wide with a 284
            // client area and a 400-wide control becomes 416 wide with the default zero padding.
            ret.Width = userControl.Width + ret.Padding.Right + ret.Padding.Left + ret.Width - ret.ClientRectangle.Width;
            ret.Height = userControl.Height + ret.Padding.Top + ret.Padding.Bottom + ret.Height - ret.ClientRectangle.Height;

            int miniWidth = 0;
            int miniHeight = 0;
            // A zero minimum dimension stays 0, leaving that direction without a minimum size.
            if (userControl.MinimumSize.Width != 0)
                miniWidth = userControl.MinimumSize.Width + ret.Padding.Right + ret.Padding.Left + ret.Width - ret.ClientRectangle.Width;

            if (userControl.MinimumSize.Height != 0)
                miniHeight = userControl.MinimumSize.Height + ret.Padding.Top + ret.Padding.Bottom + ret.Height - ret.ClientRectangle.Height;

            ret.MinimumSize = new System.Drawing.Size(miniWidth, miniHeight);
            
            userControl.BackColor = System.Drawing.Color.White;
            userControl.Dock = DockStyle.Fill;

            ret.Controls.Add(userControl);

            return ret;
        }

        void ret_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Focus goes back to the owner window; any exception from the native call is swallowed
            // so the form still closes.
            if (m_ownerWindow.IsNotNull() && m_ownerWindow.Handle != IntPtr.Zero)
            {
                try
                {
                    SetFocus(m_ownerWindow.Handle);
                }
                catch { }
            }
        }

        private void Form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (m_host.HostManagesHelp)
            {
                hlpevent.Handled = true;
                m_host.DisplayHelpTopic(m_userControl.BaseUserControl.HelpContext);
            }
        }

        protected override void ShowWindow(Form form, bool modal)
        {
            if (modal)
            {
                // ShowDialog blocks until the dialog closes, so m_wasModal is set only afterwards.
                form.ShowDialog(m_ownerWindow);
                m_wasModal = true;
            }
            else
            {
                form.Show(m_ownerWindow);
            }
        }

        protected override void UpdateWindowTitle(Form viewItem, string title)
        {
            viewItem.Text = title;
        }



        protected override ResultInfo CloseWindow(Form viewItem, bool deleting)
        {
            // The form is hidden in every case and disposed only when deleting, so an undeleted
            // form can still pass IsWindowValid.
            viewItem.Visible = false;
            if (deleting)
            {
                viewItem.Dispose();
            }
            return ResultInfo.GetSuccessResult();
        }

        protected override bool IsWindowValid(Form viewItem)
        {
            return viewItem.IsNotNull()
                && !viewItem.IsDisposed
                && !viewItem.Disposing
                && !m_wasModal;
        }

        protected override void BringWindowToFront(Form viewItem)
        {
            viewItem.BringToFront();
        }
    }

}
