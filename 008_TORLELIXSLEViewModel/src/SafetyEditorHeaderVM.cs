namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// The editor's header bar: whether new terminals get an I/O item chosen automatically.
    /// </summary>
    public class SafetyEditorHeaderVM : VMBase
    {
        private bool isAutoAssignEnabled_ = true;

        public SafetyEditorHeaderVM(SafetyEditorVM editorVM)
            : base(editorVM)
        {
        }

        public bool IsAutoAssignEnabled
        {
            get { return isAutoAssignEnabled_; }
            set
            {
                if (isAutoAssignEnabled_ != value)
                {
                    isAutoAssignEnabled_ = value;
                    OnPropertyChanged("IsAutoAssignEnabled");
                }
            }
        }
    }
}
