/*
 * Provides a base view model for datalog and recipe pages. Initialize uses reflection to fill each
 * writable ICommand property with a command object whose type name equals the property name,
 * passing this view model to its constructor. The command methods are virtual no-ops for derived
 * pages to override, and CanExecute enables every command by default. The file also defines a
 * description attribute whose text is used as a resource key and is resolved once through a
 * resource class's ResourceManager and Culture.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>
    /// The constructors shown do not call Initialize, so a derived page must call it itself for its
    /// command properties to be filled.
    /// </summary>
    public class DatalogRecipeCommandViewModel : CCWViewModelBase, ICommandCollection
    {
        public DatalogRecipeCommandViewModel()
        {
        }
        public DatalogRecipeCommandViewModel(TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController) :
            base(deviceInfo, connectedController)
        {
        }
        /// <summary>
        /// Gives each command property of the page (AddDataSetCommand, ...) the command of the same name, bound to
        /// this page.
        /// </summary>
        protected void Initialize()
        {
            // GetProperties runs on the runtime type, so command properties declared by derived
            // pages are included.
            foreach (var property in GetType().GetProperties())
            {
                // The first lookup uses the namespace of the command base type. For example, a
                // property named AddDataSetCommand resolves to the type of that name in that
                // namespace, and read-only or non-ICommand properties give null.
                Type commandType = property.PropertyType == typeof(ICommand) && property.CanWrite
                    ? typeof(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Helpers.Commands.DatalogRecipeCommandViewModelCommandBase).Assembly.GetType(typeof(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Helpers.Commands.DatalogRecipeCommandViewModelCommandBase).Namespace + "." + property.Name)
                    : null;
                // The add-variable button's command (AddVariableCommand) stands in this class's namespace.
                if (commandType == null && property.PropertyType == typeof(ICommand) && property.CanWrite)
                {
                    // This is the fallback lookup, in this class's own namespace, when the first
                    // namespace has no type with that name.
                    commandType = typeof(DatalogRecipeCommandViewModel).Assembly.GetType(typeof(DatalogRecipeCommandViewModel).Namespace + "." + property.Name);
                }
                if (commandType != null)
                {
                    // The command type needs a public constructor that accepts this view model,
                    // otherwise Activator throws. A property with no matching type is left
                    // unchanged.
                    property.SetValue(this, Activator.CreateInstance(commandType, this));
                }
            }
        }

        /// <summary>
        /// Enables every command by default. Derived pages override this to disable specific
        /// commands.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual bool CanExecute(ICommand command)
        {
            return true;
        }
        /// <summary>
        /// Function to add one dataset
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void AddDataSet()
        {
        }
        /// <summary>
        /// Function to add one variable
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void AddVariable(string variableName, string acfType)
        {
        }
        /// <summary>
        /// Function to increment variable order
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void IncrementVariableOrder()
        {
        }
        /// <summary>
        /// Function to decrement variable order
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void DecrementVariableOrder()
        {
        }
        /// <summary>
        /// Function to delete a dataset
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void DeleteDataSet()
        {
        }
        /// <summary>
        /// Function to delete a variable
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void DeleteVariable()
        {
        }
        /// <summary>
        /// Function to import a recipe xml file
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void ImportRecipe()
        {
        }
        /// <summary>
        /// Function to export a recipe xml file
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void ExportRecipe()
        {
        }
        /// <summary>
        /// Function to import a datalog xml file
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void ImportDatalog()
        {
        }
        /// <summary>
        /// Function to export a datalog xml file
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:Seal methods that satisfy private interfaces",
Justification = "Legacy code. Too many dependencies on this to fix.")]
        public virtual void ExportDatalog()
        {
        }
    }
    /// <summary>
    /// The attribute can be placed on any target, more than once, and is not inherited by derived
    /// members.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizableDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// A type expected to expose static ResourceManager and Culture properties, as generated
        /// resource classes do.
        /// </summary>
        private readonly Type _resourcesType;
        /// <summary>
        /// Marks that the resource lookup has already been done, so later reads return the cached
        /// DescriptionValue.
        /// </summary>
        private bool _isLocalized;
        /// <summary>
        /// The description argument is the resource key, and it becomes the text only after the
        /// lookup.
        /// </summary>
        public LocalizableDescriptionAttribute(string description, Type resourcesType) : base(description)
        {
            this._resourcesType = resourcesType;
        }
        public override string Description
        {
            get
            {
                if (!_isLocalized)
                {
                    // Reads the static ResourceManager property through reflection, whether it is
                    // public or non-public. A value that is not a ResourceManager becomes null.
                    var resMgr = _resourcesType.InvokeMember("ResourceManager", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetProperty, null, null, new object[] { }) as System.Resources.ResourceManager;
                    // Reads the static Culture property the same way. When it is null, GetString
                    // falls back to the current UI culture.
                    var resCulture = _resourcesType.InvokeMember("Culture",
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetProperty,
                        null,
                        null,
                        new object[] { }) as System.Globalization.CultureInfo;
                    // The flag is set before the lookup, so a missing ResourceManager is not
                    // retried and the key remains the description.
                    _isLocalized = true;
                    if (resMgr != null)
                    {
                        // Replaces the key with the localized text. If the key has no entry,
                        // GetString returns null and that null is what later reads return.
                        DescriptionValue = resMgr.GetString(DescriptionValue, resCulture);
                    }
                }
                return DescriptionValue;
            }
        }
    }
}
