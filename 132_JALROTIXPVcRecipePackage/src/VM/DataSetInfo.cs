/*
 * Pairs a dataset name, fixed when the object is built, with an untyped value that callers may
 * read and replace at any time.
 */
using JALROTIX.PVcRecipePackage;
using System.Windows;
using JALROTIX.CommonLibrary.Runtime.RecipeManager;


namespace JALROTIX.PVcRecipePackage.VM
{
    public class DataSetInfo
    {
		/// <summary>
		/// Dataset name
		/// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

		/// <summary>
		/// Dataset value
		/// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

		#region Fields
		private string _name; 
		private object _value;
		#endregion

		#region Constructor(s)
		/// <summary>
        ///  Constructor
        /// </summary>
		/// <param name="name"></param>
        public DataSetInfo(string name)
        {
            _name = name;
            // The value starts as an empty string rather than null, so reading it before any
            // assignment returns a string object.
            _value = "";
        }
		#endregion

	}
}
