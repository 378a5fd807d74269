/*
 * Wraps a XAML list view, exposing it and re-raising its left-button release as a plain event.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Interaction logic for FilterDropDown_List.xaml
    /// </summary>
    internal partial class FilterDropDown_List
    {
        #region ListView_Content_MouseLeftButtonUp event

        /// <summary>
        /// Re-raises with this control as sender and empty arguments, so subscribers get no mouse
        /// details.
        /// </summary>
        private void ListView_Content_MouseLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
            => ThreadInvoker.InvokeEvent(ListView_Content_MouseLeftButtonUp, this, EventArgs.Empty);

        public event EventHandler<EventArgs> ListView_Content_MouseLeftButtonUp;

        #endregion

        public FilterDropDown_List()
        {
            this.InitializeComponent();
        }

        public ListView List
        {
            // Set by InitializeComponent, so valid only after construction.
            get { return this.PART_ListView; }
        }
    }
}
