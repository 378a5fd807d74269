using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Microsoft.VisualStudio.Shell;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
    /// <summary>
    /// The UI data entity
    /// </summary>
    public class IngredientVM : INotifyPropertyChanged, IDataErrorInfo
    {
        // the ingredient entity
        private Ingredient _data;
        

        /// <summary>
        /// Initializes a new instance of the <see cref="IngredientVM"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="data">The data.</param>
        public IngredientVM(RecipeVM parent, Ingredient data)
        {
            this.Parent = parent;
            this._data = data;
        }


        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get { return _data.Id; }
        }


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _data.Name; }
            set
            {
                // The local value changes only if it differs and the runtime accepts it, so a
                // rejected edit leaves the old value in place.
                if (_data.Name != value && this.SetRuntimeProperty("Name", value))
                {
                    _data.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }


        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        /// <value>The max value.</value>
        public Nullable<double> MaxValue
        {
            get { return _data.MaxValue; }
            set
            {
                // Limits reach the runtime only for Numeric ingredients; for String ingredients
                // only clearing to null is applied.
                if (this.DataType == IngredientDataType.Numeric)
                {
                    if (this.SetRuntimeProperty("MaxValue", value))
                    {
                        // assign value if not null
                        if (value.HasValue)
                        {
                            _data.MaxValue = (double)value;
                        }
                        else
                        {
                            // clear value if it's setting from null to value
                            _data.MaxValue = null;
                        }
                        // Both limits are raised because each one's validation depends on the
                        // other.
                        OnPropertyChanged("MaxValue");
                        OnPropertyChanged("MinValue");
                    }
                }
                else
                {
                    // for String dataType, there's no need to set to runtime service
                    if (!value.HasValue)
                    {
                        SetRuntimeProperty("MaxValue", null);
                        _data.MaxValue = null;
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        /// <value>The min value.</value>
        public Nullable<double> MinValue
        {
            get { return _data.MinValue; }
            set
            {
                if (this.DataType == IngredientDataType.Numeric)
                {
                    if (this.SetRuntimeProperty("MinValue", value))
                    {
                        // assign value if not null
                        if (value.HasValue)
                        {
                            _data.MinValue = (double)value;
                        }
                        else
                        {
                            // clear value if it's setting from null to value
                            _data.MinValue = null;
                        }

                        // Both limits are raised because each one's validation depends on the
                        // other.
                        OnPropertyChanged("MaxValue");
                        OnPropertyChanged("MinValue");
                    }
                }
                else
                {
                    // for String dataType, there's no need to set to runtime service
                    if (!value.HasValue)
                    {
                        SetRuntimeProperty("MinValue", null);
                        _data.MinValue = null;
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public string Tag
        {
            get { return _data.Tag; }
            set
            {
                if (_data.Tag != value && this.SetRuntimeProperty("Tag", value))
                {
                    _data.Tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }


        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        public IngredientDataType DataType
        {
            get { return Int2DataType(_data.DataType); }
            set
            {
                // The comparison and the runtime call use the enum's integer code, which is what
                // is stored on the Ingredient.
                if (_data.DataType != (int)value && this.SetRuntimeProperty("DataType", (int)value))
                {
                    _data.DataType = (int)value;
                    OnPropertyChanged("DataType");

                    // Clearing must happen after the type is stored; the limit setters see
                    // DataType String and take the null-only branch.
                    if (this.DataType == IngredientDataType.String)
                    {
                        // if data type is converted to String, set Min and Max Value to null
                        this.MinValue = null;
                        this.MaxValue = null;

                        OnPropertyChanged("MinValue");
                        OnPropertyChanged("MaxValue");
                    }

                    // update Value binding to clear current edit
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get
            {
                if (this.Parent == null)
                {
                    return null;
                }

                // Values are per dataset, so the value shown depends on the parent's
                // SelectedDataset.
                return GetDatasetValue(this.Parent.SelectedDataset);
            }

            set
            {
                // The runtime's accept or reject result is dropped, and no change notification is
                // raised here.
                SetDatasetValue(this.Parent.SelectedDataset, value);
            }
        }
        #region IDataErrorInfo Members
        /// <summary>
        /// Error
        /// </summary>
        public string Error
        {
            get { return null; }
        }


        /// <summary>
        /// this
        /// </summary>
        /// <param name="columnName">The column.</param>
        /// <returns>String.</returns>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case "Name":
                        error = RecipeValidator.ValidateIngredientName(this, this.Name);
                        break;

                    case "Tag":
                        error = RecipeValidator.ValidateIngredientTag(this.Tag);
                        break;

                    case "DataType":
                        error = RecipeValidator.ValidateIngredientDataType(this);
                        break;

                    case "MinValue":
                        error = RecipeValidator.ValidateIngredientMinValue(this);
                        break;

                    case "MaxValue":
                        error = RecipeValidator.ValidateIngredientMaxValue(this);
                        break;

                    case "Value":
                        error = RecipeValidator.ValidateIngredientValue(this);
                        break;
                }
                return error;
            }
        }
        #endregion
        #region IConvertText Members

        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Fields are tab separated in the order Name, Tag, DataType, MinValue, MaxValue,
            // Value, which is the order FromString reads them in; null limits give empty fields.
            StringBuilder text = new StringBuilder();

            text.Append(this.Name);
            text.Append("\t");
            text.Append(this.Tag);
            text.Append("\t");
            text.Append(this.DataType);
            text.Append("\t");
            text.Append(this.MinValue);
            text.Append("\t");
            text.Append(this.MaxValue);
            text.Append("\t");
            text.Append(this.Value);

            return text.ToString();
        }


        /// <summary>
        /// From the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>true or false</returns>
        public bool FromString(string text)
        {
            // string can't be empty
            if (string.IsNullOrEmpty(text))
            {
                // Returns false only for null or empty text; any text that can be split gives
                // true, even with fewer than six fields.
                return false;
            }

            // A name or tag containing a tab would shift every later field.
            string[] elements = text.Split('\t');
            int i = 0;
            bool isFlagBreak = false;
            foreach (string element in elements)
            {
                switch (i)
                {
                    case 0:
                        this.Name = element;
                        break;

                    case 1:
                        this.Tag = element;
                        break;

                    case 2:
                        // Matching is case-insensitive; an unknown type name falls back to
                        // Numeric.
                        if (String.Compare(element, "Numeric", true) == 0)
                        {
                            // DataType is set before the limits so that the limit setters use the
                            // new type; for String rows the limit fields are then ignored unless
                            // empty.
                            this.DataType = IngredientDataType.Numeric;
                        }
                        else if (String.Compare(element, "String", true) == 0)
                        {
                            this.DataType = IngredientDataType.String;
                        }
                        else
                        {
                            // the default type is Numeric
                            this.DataType = IngredientDataType.Numeric;
                        }
                        break;

                    case 3:
                        if (String.IsNullOrEmpty(element))
                        {
                            this.MinValue = null;
                        }
                        else
                        {
                            // Text that does not parse becomes 0, not null. For example "abc" sets
                            // a minimum of 0.
                            this.MinValue = Text2Double(element);
                        }
                        break;

                    case 4:
                        if (String.IsNullOrEmpty(element))
                        {
                            this.MaxValue = null;
                        }
                        else
                        {
                            this.MaxValue = Text2Double(element);
                        }
                        break;

                    case 5:
                        this.Value = element;
                        break;

                    default:
                        // Fields past the sixth are ignored.
                        isFlagBreak = true;
                        break;

                }
                ++i;

                if (isFlagBreak) { break; }
            }

            return true;
        }

        /// <summary>
        /// Gets the value from dataset.
        /// </summary>
        /// <param name="dataset">The dataset.</param>
        /// <returns></returns>
        public string GetDatasetValue(DatasetVM dataset)
        {
            object value = null;
            // Values are looked up by the dataset's Index, not its Id.
            this.RecipeManager.GetDatasetValue(this.Parent.Id, this.Id, dataset.Index, out value);
            if (value != null)
            {
                return value.ToString();
            }
            // A missing value is shown as an empty string rather than null.
            return "";
        }

        /// <summary>
        /// Converts the text to a double.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The converted value, or 0.</returns>
        private double Text2Double(String text)
        {
            double value = 0;

            try
            {
                // TryParse uses the current culture, so "1,5" parses differently depending on
                // locale.
                double.TryParse(text, out value);
            }
            catch (Exception)
            {
                // not to alert conversion error
                value = 0;
            }
            return value;
        }
        #endregion

        /// <summary>
        /// the property "Type" data type convert
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>IngredientDataType.</returns>
        private IngredientDataType Int2DataType(int code)
        {
            // Unknown codes map to Numeric.
            IngredientDataType value = IngredientDataType.Numeric;
            switch (code)
            {
                case (int)IngredientDataType.String:
                    value = IngredientDataType.String;
                    break;

                case (int)IngredientDataType.Numeric:
                    value = IngredientDataType.Numeric;
                    break;

                default:
                    break;
            }
            return value;
        }


        /// <summary>
        /// Sets an ingredient property in the runtime service.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <param name="value">The value.</param>
        /// <returns>true if the runtime accepted the value.</returns>
        private bool SetRuntimeProperty(string name, object value)
        {
            return this.RecipeManager.SetIngredientProperty(this.Parent.Id, this.Id, name, value);
        }


        /// <summary>
        /// Sets the ingredient value of the dataset in the runtime service.
        /// </summary>
        /// <param name="dataset">The dataset.</param>
        /// <param name="value">The value.</param>
        /// <returns>true if the runtime accepted the value.</returns>
        private bool SetDatasetValue(DatasetVM dataset, string value)
        {
            return this.RecipeManager.SetDatasetValue(this.Parent.Id, this.Id, dataset.Index, value);
        }


        #region INotifyPropertyChanged Event Member

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(name);
                this.PropertyChanged(this, args);

                // Validation of the other ingredients runs only while a listener is attached, so
                // without a bound view siblings are not rechecked.
                this.Parent.ValidateOtherIngredients(this, name);
            }
        }

        /// <summary>
        /// Validates the name of the property.
        /// </summary>
        /// <param name="name">The name.</param>
        public void ValidateProperty(string name)
        {
            // Unlike OnPropertyChanged this does not notify siblings, so the
            // ValidateOtherIngredients call from OnPropertyChanged does not start again from here.
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(name);

                this.PropertyChanged(this, args);
            }
        }
        #endregion


        /// <summary>
        /// The recipe manager.
        /// </summary>
        private IPVcRecipeManager _RecipeManager;
        /// <summary>
        /// Gets the recipe manager.
        /// </summary>
        /// <value>The recipe manager.</value>
        public IPVcRecipeManager RecipeManager
        {
            get
            {
                if (_RecipeManager == null)
                {
                    _RecipeManager = Package.GetGlobalService(
                        typeof(SPVcBridgeServices)) as IPVcRecipeManager;
                }
                return _RecipeManager;
            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public RecipeVM Parent { get; set; }
    }
}
