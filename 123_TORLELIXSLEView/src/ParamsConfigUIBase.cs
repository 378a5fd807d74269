using System.Windows.Controls;
using System.Windows.Data;
using TORLELIX.SLE.View.Helpers;
using TORLELIX.SLE.ViewModel;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Base class of all FB params config controls
    /// </summary>
    public class ParamsConfigUIBase: UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ParamsConfigUIBase() : this(null)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent FunctionBlockCtrl</param>
        public ParamsConfigUIBase(FunctionBlockCtrl parent)
        {
            // Parent may be null when the parameterless constructor is used.
            ParentCtrl = parent;
        }

        /// <summary>
        /// ParentCtrl.  
        /// </summary>
        public FunctionBlockCtrl ParentCtrl { get; protected set; }

        #region public methods

        /// <summary>
        /// Init the view based on the passed in view model
        /// </summary>
        /// <param name="vm">FBParamsConfigVMBase</param>
        public virtual void InjectDependencies(FBParamsConfigVMBase vm)
        {
            // The view model is stored before DataContext is set, so overrides that run after the
            // base call can already read vm_.
            vm_ = vm;
            DataContext = vm_;
        }

        #endregion
        #region protected methods

        /// <summary>
        /// Update binding target to force the combo box to show first item
        /// </summary>
        /// <param name="comboBoxCtrl"></param>
        protected void UpdateBindingTarget(ComboBox comboBoxCtrl)
        {
            //update the binding target manually to force the combo box to show first item
            BindingExpression be = comboBoxCtrl.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            // A combo box with no ItemsSource binding is left untouched.
            if (be != null)
            {
                // Re-reads ItemsSource from the source so the combo box refreshes its displayed
                // item.
                be.UpdateTarget();
            }
        }

        /// <summary>
        /// Update binding target to force the combo box to show first item
        /// </summary>
        /// <param name="comboBoxCtrl"></param>
        protected void UpdateBindingTarget(NullableSelectorCtrl comboBoxCtrl)
        {
            //update the binding target manually to force the combo box to show first item
            BindingExpression be = comboBoxCtrl.GetBindingExpression(NullableSelectorCtrl.ItemsSourceProperty);
            // Same as the ComboBox overload, but for NullableSelectorCtrl's own ItemsSource
            // property.
            if (be != null)
            {
                be.UpdateTarget();
            }
        }

        #endregion

        /// <summary>
        /// Null until InjectDependencies is called.
        /// </summary>
        protected FBParamsConfigVMBase vm_ = null;
    }
}
