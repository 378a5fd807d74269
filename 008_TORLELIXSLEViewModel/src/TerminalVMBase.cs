using System.Windows.Data;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// A terminal drawn beside a function block: one pin, and the I/O item chosen for it from the
    /// I/O list. Choosing an item marks it assigned; choosing another or deleting the terminal
    /// releases it.
    /// </summary>
    public abstract class TerminalVMBase : VMBase, ITerminalVMBase
    {
        private TerminalItemVM selectedItem_;
        private bool isHighLevel_;

        public TerminalVMBase(VMBase parent)
            : base(parent)
        {
        }

        public IOPinVMBase PinVM { get; protected set; }

        /// <summary>
        /// Instance id of the function block the terminal belongs to.
        /// </summary>
        public int FBInstanceNumber { get; set; }

        /// <summary>
        /// Position of the terminal among the terminals of its block, starting at 1.
        /// </summary>
        public int Index { get; set; }

        public IOListVM IOVM
        {
            get { return EditorVM == null ? null : EditorVM.IOVm; }
        }

        public TerminalItemVM SelectedItem
        {
            get { return selectedItem_; }
            set
            {
                if (selectedItem_ == value)
                {
                    return;
                }
                if (selectedItem_ != null)
                {
                    selectedItem_.DecreaseAssignedCount();
                }
                selectedItem_ = value;
                if (selectedItem_ != null)
                {
                    selectedItem_.IncreaseAssignedCount();
                }
                OnSelectedItemChanged();
                OnPropertyChangedAndTriggerDirty("SelectedItem");
                OnPropertyChanged("TerminalNumber");
            }
        }

        /// <summary>
        /// The terminal number written to the configuration; null when no item is chosen.
        /// </summary>
        public virtual byte? TerminalNumber
        {
            get { return SelectedItem == null ? null : SelectedItem.Number; }
            set
            {
                SelectedItem = value == null || IOVM == null ? null : IOVM.TerminalItemList.Find(t => t.Number == value.Value && TerminalList.Contains(t));
            }
        }

        public virtual EmbededTerminalType ConfiguredEmbeddedType
        {
            get
            {
                var embedded = SelectedItem as EmbeddedTerminalItemVM;
                return embedded == null ? EmbededTerminalType.NotConfigured : embedded.ConfiguredType;
            }
        }

        /// <summary>
        /// The I/O items this terminal may take.
        /// </summary>
        public abstract ListCollectionView TerminalList { get; }

        public virtual FunctionBlockVM ConnectedFBVM
        {
            get
            {
                foreach (ConnectLineVM line in PinVM.ConnectLines)
                {
                    VMBase other = line.VMInput == PinVM ? line.VMOutput.VMParent : line.VMInput.VMParent;
                    if (other is FunctionBlockVM)
                    {
                        return (FunctionBlockVM)other;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// True while the terminal's signal is on in online monitoring.
        /// </summary>
        public bool IsHighLevel
        {
            get { return isHighLevel_; }
            set
            {
                if (isHighLevel_ != value)
                {
                    isHighLevel_ = value;
                    OnHighLevelChanged();
                    OnPropertyChanged("IsHighLevel");
                    OnPropertyChanged("ViewBackgroundColor");
                }
            }
        }

        public string ViewBackgroundColor
        {
            get { return IsHighLevel ? SelectedBackgroundColor : NormalBackgroundColor; }
        }

        protected virtual string SelectedBackgroundColor
        {
            get { return "#00FF00"; }
        }

        protected virtual string NormalBackgroundColor
        {
            get { return "#FFFFFF"; }
        }

        protected virtual void OnHighLevelChanged()
        {
        }

        protected virtual void OnSelectedItemChanged()
        {
        }

        /// <summary>
        /// The order in which an automatic choice looks at the items.
        /// </summary>
        protected virtual ListCollectionView GetOrderedTerminalListForSelection()
        {
            return TerminalList;
        }

        /// <summary>
        /// Chooses the first item that no other terminal uses.
        /// </summary>
        public void SelectFirstAvailableItem()
        {
            foreach (TerminalItemVM item in GetOrderedTerminalListForSelection())
            {
                if (item.Available)
                {
                    SelectedItem = item;
                    return;
                }
            }
        }

        /// <summary>
        /// A terminal lives only with its line: when the line is deleted the terminal goes too.
        /// </summary>
        public void OnConnectLineDelete(VMBase sender)
        {
            var line = sender as ConnectLineVM;
            if (line != null && (line.VMOutput == PinVM || line.VMInput == PinVM))
            {
                Delete();
            }
        }

        protected override void InternalDelete()
        {
            SelectedItem = null;
            base.InternalDelete();
        }
    }
}
