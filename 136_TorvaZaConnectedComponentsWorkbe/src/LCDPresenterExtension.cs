namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using System.Windows.Forms;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// Define extension method for LCD presenter class.
    /// </summary>
    public static class LCDPresenterExtension
    {
        /// <summary>
        /// Populates the specified context menu with menus related to LCD presenter
        /// </summary>
        /// <param name="menu">Context menu to be populated.</param>
        public static void PopulateWithLCD(this ContextMenuStrip menu)
        {
            Utility.VerifyParamNotNull(menu, "menu");

            bool isLCDPresent = LCDPresenter.Instance.IsLCDPresentProp.GetCurrValue();
            // The single item toggles its action: Delete when an LCD is present, Add otherwise.
            string caption = isLCDPresent ? PresentationAndUIRes.LCDDeleteCaption : PresentationAndUIRes.LCDAddCaption;

            ToolStripMenuItem item = new ToolStripMenuItem(caption, null, LCDCtxtMenu_Click, caption)
            {
                Tag = LCDPresenter.Instance.IsLCDPresentProp.GetWrappedValue(!isLCDPresent)
            };

            menu.Items.Clear();
            menu.Items.Add(item);
            // LCD changes are blocked while the controller is online.
            menu.Enabled = !ConnectedController.Instance.IsOnline;
        }

        /// <summary>
        /// Handler for menu "click" event.
        /// </summary>
        /// <param name="sender">Event initiator.</param>
        /// <param name="e">Event arguments.</param>
        private static void LCDCtxtMenu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                // The owning menu strip is passed as the initiator of the change.
                LCDPresenter.Instance.ChangeValue((IdentifiedValue)item.Tag, item.Owner);
            }
        }
    }
}
