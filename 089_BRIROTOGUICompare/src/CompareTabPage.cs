/*
 * A tab page that also serves as an ICompareControl: it stores Category and PrintTasks itself and
 * passes FilterReadOnly and UpdateFormatting on to the ICompareControl handed to its constructor.
 */
using System.Collections.Generic;
using BRIROTO.GUI.Utilities;
using System.Windows.Forms;

namespace BRIROTO.GUI.Compare {
    public class CompareTabPage : TabPage, ICompareControl {
        private ICompareControl m_hostedControl;

        public CompareTabPage(ICompareControl hostedControl) {
            m_hostedControl = hostedControl;
        }

        public CompareTabPage()
        {
        }

        #region ICompareControl Members

        public CompareCategory Category { get; set; }

        public SortedList<ushort, PrintTask> PrintTasks { get; set; }

        /// <summary>
        /// A page built with the parameterless constructor hosts no control, so this call and
        /// UpdateFormatting do nothing.
        /// </summary>
        public void FilterReadOnly(bool showReadOnly) {
            if (m_hostedControl != null) {
                m_hostedControl.FilterReadOnly(showReadOnly);
            }
        }

        public void UpdateFormatting() {
            if (m_hostedControl != null) {
                m_hostedControl.UpdateFormatting();
            }
        }

        #endregion
    }
}
