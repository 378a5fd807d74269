using System;
using System.ComponentModel;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using Microsoft.VisualStudio.Shell;

namespace JALROTIX.PVcRecipePackage.VM
{
    /// <summary>
    /// Data type of an ingredient in the WinForms recipe editor; the numbers are the runtime's
    /// DataType codes. No numbers were given: String and Numeric take 0 and 1, the order of
    /// RecipeEditorVM.DataTypes.
    /// </summary>
    public enum IngredientDT
    {
        String = 0,
        Numeric = 1
    }

    /// <summary>
    /// One ingredient row of the WinForms recipe editor. The property setters (grid edits) write
    /// the runtime first and keep the value only when it is accepted; the Set* methods and
    /// setDataSetValue only fill the row from runtime data. Each data set slot DATASET_01 ..
    /// DATASET_50 is a bindable property of the row (VMIngredientTypeDescriptionProvider).
    /// </summary>
    [TypeDescriptionProvider(typeof(VMIngredientTypeDescriptionProvider))]
    public class VMIngredient : INotifyPropertyChanged
    {
        private readonly RecipeEditorVM m_Parent;
        private readonly int m_RecipeId;
        private string m_Name;
        private string m_TagName = string.Empty;
        private IngredientDT m_DataType = IngredientDT.String;
        private double? m_MinValue;
        private double? m_MaxValue;
        /// <summary>
        /// One entry per slot, kDSLimit in all; index i holds slot DATASET_(i+1), so index 0 is
        /// DATASET_01.
        /// </summary>
        private readonly DataSetInfo[] m_DataSets = new DataSetInfo[RecipeEditorVM.kDSLimit];

        public VMIngredient(RecipeEditorVM parent, int recipeId, string name)
        {
            m_Parent = parent;
            m_RecipeId = recipeId;
            m_Name = name;
            // Every slot gets an entry here, so any name that DataSetIndex accepts finds a
            // DataSetInfo and never an empty array cell.
            for (int i = 0; i < m_DataSets.Length; i++)
            {
                m_DataSets[i] = new DataSetInfo(DataSetName(i));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Id and the recipe id given at construction are sent with every runtime write. Set Id
        /// before any grid edit reaches the runtime.
        /// </summary>
        public int Id { get; set; }

        public DataSetInfo[] DataSets
        {
            get { return m_DataSets; }
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (SetRuntimeProperty("Name", value))
                {
                    SetName(value);
                }
            }
        }

        public string TagName
        {
            get { return m_TagName; }
            set
            {
                // The runtime calls this property "Tag", while the grid binds to "TagName". SetTag
                // raises the change notice under the grid name.
                if (SetRuntimeProperty("Tag", value))
                {
                    SetTag(value);
                }
            }
        }

        /// <summary>The data type as the grid shows it ("String" or "Numeric").</summary>
        public string DataType
        {
            get { return m_DataType.ToString(); }
            set
            {
                IngredientDT type;
                // Text that does not parse as an IngredientDT is dropped without a runtime call.
                // The runtime receives the int code, so "Numeric" sends 1.
                if (Enum.TryParse(value, out type) && SetRuntimeProperty("DataType", (int)type))
                {
                    SetDataType(type);
                }
            }
        }

        public IngredientDT DataTypeValue
        {
            get { return m_DataType; }
        }

        public double? MinValue
        {
            get { return m_MinValue; }
            set
            {
                // A null bound is passed to the runtime as is and, if accepted, kept as null.
                if (SetRuntimeProperty("MinValue", value))
                {
                    SetMin(value);
                }
            }
        }

        public double? MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (SetRuntimeProperty("MaxValue", value))
                {
                    SetMax(value);
                }
            }
        }

        /// <summary>
        /// The Set* methods never write to the runtime. They only change the row and raise the
        /// notice under the grid's property name.
        /// </summary>
        public void SetName(string name)
        {
            m_Name = name;
            OnPropertyChanged("Name");
        }

        public void SetTag(string tag)
        {
            m_TagName = tag;
            OnPropertyChanged("TagName");
        }

        public void SetDataType(IngredientDT type)
        {
            m_DataType = type;
            OnPropertyChanged("DataType");
        }

        public void SetMin(double? value)
        {
            m_MinValue = value;
            OnPropertyChanged("MinValue");
        }

        public void SetMax(double? value)
        {
            m_MaxValue = value;
            OnPropertyChanged("MaxValue");
        }

        public object getDataSetValue(string dsname)
        {
            int index = DataSetIndex(dsname);
            // An unknown or out-of-range slot name reads as null and does not throw.
            return index < 0 ? null : m_DataSets[index].Value;
        }

        public void setDataSetValue(string dsname, object value)
        {
            int index = DataSetIndex(dsname);
            if (index >= 0)
            {
                m_DataSets[index].Value = value;
                // The notice carries the slot name, which is also the property name the descriptor
                // provider adds, so the bound column refreshes.
                OnPropertyChanged(dsname);
            }
        }

        /// <summary>A value typed into a data set cell: written to the runtime, then kept.</summary>
        internal void EditDataSetValue(string dsname, object value)
        {
            int index = DataSetIndex(dsname);
            // The service is looked up on every edit. Without it, or when the runtime refuses the
            // value, the cell keeps its old value.
            IPVcRecipeManager recipeManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcRecipeManager;
            if (index >= 0 && recipeManager != null && recipeManager.SetDatasetValue(m_RecipeId, Id, index, value))
            {
                setDataSetValue(dsname, value);
            }
        }

        /// <summary>Slot names are DATASET_01 .. DATASET_50, as RecipeEditorVM names them.</summary>
        internal static string DataSetName(int index)
        {
            // The "00" format pads to two digits: index 0 gives "DATASET_01" and index 49 gives
            // "DATASET_50".
            return "DATASET_" + (index + 1).ToString("00");
        }

        private static int DataSetIndex(string dsname)
        {
            int number;
            // Substring(8) skips the eight-character prefix, so "DATASET_07" gives 7 and returns
            // index 6. "DATASET_00", a number above kDSLimit, or non-digits give -1.
            if (dsname != null && dsname.StartsWith("DATASET_") && int.TryParse(dsname.Substring(8), out number)
                && number >= 1 && number <= RecipeEditorVM.kDSLimit)
            {
                return number - 1;
            }
            return -1;
        }

        private bool SetRuntimeProperty(string name, object value)
        {
            IPVcRecipeManager recipeManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcRecipeManager;
            // Returns false when the service is missing or the runtime refuses the value. The
            // caller then leaves the row unchanged.
            return recipeManager != null && recipeManager.SetIngredientProperty(m_RecipeId, Id, name, value);
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Adds the data set slots DATASET_01 .. DATASET_50 to VMIngredient's properties, so the
    /// editor's data set columns bind to them by name.
    /// </summary>
    public class VMIngredientTypeDescriptionProvider : TypeDescriptionProvider
    {
        public VMIngredientTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(object)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new Descriptor(base.GetTypeDescriptor(objectType, instance));
        }

        private class Descriptor : CustomTypeDescriptor
        {
            public Descriptor(ICustomTypeDescriptor parent)
                : base(parent)
            {
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                // A new collection is built so the slot descriptors can be appended after the
                // reflected properties.
                var properties = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor property in base.GetProperties(attributes))
                {
                    properties.Add(property);
                }
                // The slots are added whatever attribute filter was asked for.
                for (int i = 0; i < RecipeEditorVM.kDSLimit; i++)
                {
                    properties.Add(new DataSetPropertyDescriptor(VMIngredient.DataSetName(i)));
                }
                return properties;
            }
        }

        private class DataSetPropertyDescriptor : PropertyDescriptor
        {
            public DataSetPropertyDescriptor(string name)
                : base(name, null)
            {
            }

            public override Type ComponentType
            {
                get { return typeof(VMIngredient); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                // Slot values keep whatever type the runtime or the grid stored.
                get { return typeof(object); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return ((VMIngredient)component).getDataSetValue(Name);
            }

            public override void ResetValue(object component)
            {
            }

            /// <summary>
            /// Grid edits go through EditDataSetValue, so a value is written to the runtime before
            /// the row keeps it.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                ((VMIngredient)component).EditDataSetValue(Name, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                // Slot values are never serialized.
                return false;
            }
        }
    }
}
