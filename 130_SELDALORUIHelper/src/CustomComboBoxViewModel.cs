namespace SELDALOR.UIHelper
{
    /// <summary>
    /// One entry of a combo box: the text it shows and the value it stands for.
    /// </summary>
    public class CustomComboBoxViewModel
    {
        public CustomComboBoxViewModel(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        /// <summary>The text shown for the entry (its Name).</summary>
        public string DisplayName { get { return Name; } }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
