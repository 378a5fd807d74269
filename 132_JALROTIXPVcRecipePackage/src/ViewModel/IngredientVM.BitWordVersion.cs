using System.ComponentModel;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;
using JALROTIX.PVcRecipePackage;
using System.Windows;
using JALROTIX.CommonLibrary.DataModel;
using JALROTIX.CommonLibrary.Domain;

namespace JALROTIX.PVcRecipePackage.ViewModel
{
	/// <summary>
	/// View model for one ingredient row. Each setter writes the model and then pushes the value to
	/// the runtime under the parent recipe's Id.
	/// </summary>
	public class IngredientVM : INotifyPropertyChanged, IDataErrorInfo
	{
		#region Fields

        #endregion


		#region Constructor(s)

		public IngredientVM(RecipeVM parent, Ingredient ingredient)
		{
			this.Parent = parent;
			this.Model = ingredient;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Parent RecipeVM object
		/// </summary>
		public RecipeVM Parent
		{
			get;
			private set;
		}

		/// <summary>
		/// RecipeViewModel object
		/// </summary>
		public RecipeViewModel RecipeParent
		{
			get
			{
				return this.Parent.Parent;
			}
		}

		/// <summary>
		/// Model object (Ingredient)
		/// </summary>
		public Ingredient Model
		{
			get;
			private set;
		}

		/// <summary>
		/// Id of ingredient (fetched from model object)
		/// </summary>
		public int Id
		{
			get
			{
				return Model.Id;
			}
		}

		/// <summary>
		/// Name of ingredient
		/// </summary>
		public string Name
		{
			get
			{
				return Model.Name;
			}
			set
			{
				Model.Name = value;
				SetRuntimeProperty("Name", Model.Name);
			}
		}

		/// <summary>
		/// Tag associated with ingredient
		/// </summary>
		public string Tag
		{
			get
			{
				return Model.Tag;
			}
			set
			{
				Model.Tag = value;
				SetRuntimeProperty("Tag", Model.Tag);
			}
		}

		/// <summary>
		/// Ingredient data type
		/// </summary>
		public IngredientDataType DataType
		{
			get
			{
				// Any stored type other than 0 reads back as WORD.
				return (Model.DataType == 0 ? IngredientDataType.BIT : IngredientDataType.WORD);
			}
			set
			{
				Model.DataType = (int)value;
				SetRuntimeProperty("DataType", (int)value);

				// Changing the type resets the limits and value. BIT becomes 0..1 with value 0,
				// WORD becomes -32768..32767 with value 0.
				if (value == IngredientDataType.BIT)
				{
					this.MinValue = 0;
					this.MaxValue = 1;
					this.Value = 0;
				}
				else
				{
					this.MinValue = short.MinValue;
					this.MaxValue = short.MaxValue;
					this.Value = 0;
				}
				OnPropertyChanged("DataType");
			}
		}

		/// <summary>
		/// Minimum allowed value for ingredient quantity
		/// </summary>
		public int MinValue
		{
			get
			{
				return Model.MinValue;
			}
			set
			{
				if (Model.MinValue != value)
				{
					Model.MinValue = value;
					SetRuntimeProperty("MinValue", Model.MinValue);

					if (HasValidMinError(value) == false)
					{
						// Reclamp and resend the stored value against the new limit.
						ReapplyValueLimits();
					}
					OnPropertyChanged("MinValue");
				}
			}
		}

		/// <summary>
		/// Maximum allowed value for ingredient quantity
		/// </summary>
		public int MaxValue
		{
			get
			{
				return Model.MaxValue;
			}
			set
			{
				if (Model.MaxValue != value)
				{
					Model.MaxValue = value;
					SetRuntimeProperty("MaxValue", Model.MaxValue);

					if (HasValidMaxError(value) == false)
					{
						ReapplyValueLimits();
					}
					OnPropertyChanged("MaxValue");
				}
			}
		}

		/// <summary>
		/// Units for ingredient value
		/// </summary>
		public string Units
		{
			get
			{
				return Model.Units;
			}
			set
			{
				// For BIT ingredients the validator receives an empty string, but the requested
				// units are still stored if it accepts them.
				string prop = this.DataType == IngredientDataType.BIT ? "" : value;
				bool result = IngredientValidator.IncorporateRateChanges(prop, Model.Units, this);					
				if (result)
				{
					Model.Units = value;
					SetRuntimeProperty("Units", Model.Units);
					OnPropertyChanged("Units");
				}
			}
		}

		/// <summary>
		/// Ingredient's value
		/// </summary>
		public int Value
		{
			get
			{
				return Model.Value;
			}
			set
			{
				if ((Model.DataType == 0))
				{
					//BIT or SINT type
					if (value < 0 || value > 1)
					{
						// An out-of-range BIT value keeps the old value instead of being clamped.
						value = Model.Value;
					}
				}			
				else
				{
					//INT or REAL type					
					value = ClampToLimits(value * this.Parent.SelectedDataset.ScaleFactorGet);
				}

				Model.Value = value;
				// Written to the selected dataset only.
				this.Parent.SelectedDataset.SetDatasetValue(this, value);
				OnPropertyChanged("Value");
			}
		}
		#endregion

		#region Public methods

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Event fired when ingredient property changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Notify when a property has changed
		/// </summary>
		/// <param name="name"></param>
		public void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region Validation members

		string IDataErrorInfo.Error { get { return null; } }

		string IDataErrorInfo.this[string columnName]
		{
			get
			{
				string result = null;
				return result;
			}
		}

		/// <summary>
		/// Adjust ingredient's value leaning towards minValue
		/// </summary>
		/// <returns></returns>
		public int AdjustValueTowardsMinimum()
		{   
			// Each AdjustValueTowards method checks its own bound first, so if the value breaks
			// both limits (Min > Max), the Minimum version returns MinValue and the Maximum
			// version returns MaxValue.
			if (this.Value < this.MinValue)
			{				
				return this.MinValue;
			}

			if (HasValidMinError(this.Value))
			{
				return this.MinValue;
			}
			else if (HasValidMaxError(this.Value))
			{
				return this.MaxValue;
			}
			return this.Value;         
		}

		/// <summary>
		/// Adjust ingredient's value leaning towards maxValue
		/// </summary>
		/// <returns></returns>
		public int AdjustValueTowardsMaximum()
		{			
			if (this.Value > this.MaxValue)
			{
				return this.MaxValue;
			}
			if (HasValidMaxError(this.Value))
			{
				return this.MaxValue;
			}
			else if (HasValidMinError(this.Value))
			{
				return this.MinValue;
			}			
			return this.Value;
		}

		#endregion
		#endregion

		#region Private Methods

		/// <summary>
		/// Check if ingredient's value is outside min/max limits. For use with IDataErrorInfo
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private bool HasValidMinError(int value)
		{
			if (value < this.MinValue)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Check if ingredient's value is outside min/max limits. For use with IDataErrorInfo
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private bool HasValidMaxError(int value)
		{
			if (value > this.MaxValue)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Validate properties for other ingredients based on the one validated
		/// </summary>
		/// <param name="propertyName"></param>
		public void ValidateProperty(string propertyName)
		{
			switch (propertyName)
			{
				case "MinValue":
					break;
				case "MaxValue":
					break;
			}
		}

		/// <summary>
		/// Reclamp the stored value against the current limits and resend it, without rescaling
		/// </summary>
		private void ReapplyValueLimits()
		{
			// A BIT value is kept as it is, as the Value setter keeps it.
			int value = Model.DataType == 0 ? Model.Value : ClampToLimits(Model.Value);
			Model.Value = value;
			this.Parent.SelectedDataset.SetDatasetValue(this, value);
			OnPropertyChanged("Value");
		}

		/// <summary>
		/// The value held within MinValue and MaxValue
		/// </summary>
		private int ClampToLimits(int value)
		{
			if (value > this.MaxValue)
			{
				return this.MaxValue;
			}
			if (value < this.MinValue)
			{
				return this.MinValue;
			}
			return value;
		}

		public bool SetRuntimeProperty(string name, object value)
		{
			Parent.RecipeManager.SetIngredientProperty(Parent.Id, Model.Id, name, value);
			return true;
		}
		#endregion
	}    
}
