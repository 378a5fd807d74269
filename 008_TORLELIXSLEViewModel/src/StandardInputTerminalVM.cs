/*
 * Standard input terminal that supplies its own selected and normal background color strings and a
 * selection list ordered with COM0 and COM1 terminals first.
 */
using System.Collections.Generic;
using System.Windows.Data;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Globalization;
using TORLELIX.Logger;


namespace TORLELIX.SLE.ViewModel
{
    public class StandardInputTerminalVM : InputTerminalVM
    {
        public StandardInputTerminalVM(VMBase parent)
            : base(parent)
        {

        }

        protected override string SelectedBackgroundColor
        {
            get
            {
                return "#3174C5";
            }
        }

        protected override string NormalBackgroundColor
        {
            get
            {
                return "#8EB4E3";
            }
        }

        /// <summary>
        /// Terminals passing the COM0 | COM1 filter are added first in filtered order, then every
        /// other TerminalList entry in its own order; the result is a new view over the copied
        /// list.
        /// </summary>
        protected override ListCollectionView GetOrderedTerminalListForSelection()
        {
            SMFInputTerminalType terminalTypeMask = SMFInputTerminalType.COM0 | SMFInputTerminalType.COM1;
            ListCollectionView terminalType = TerminalList.RefreshListByFilter(terminalTypeMask);
            List<TerminalItemVM> orderedTerminals = new List<TerminalItemVM>();
            foreach (TerminalItemVM item in terminalType)
            {
                orderedTerminals.Add(item);
            }

            //Put COM2 terminal at the end
            foreach (TerminalItemVM item in TerminalList)
            {
                // Membership is checked against the filtered view, so no terminal from the first
                // pass is added again.
                if (!terminalType.Contains(item))
                {
                    orderedTerminals.Add(item);
                }
            }

         
            
            return new ListCollectionView(orderedTerminals);

        }

    }
}
