namespace TORLELIX.DeviceDetailsView
{
    #region NameSpaces
    using System.Linq;
    using System.Windows.Controls;
    using TORLELIX.ModelInterface.View;
    #endregion NameSpaces

    /// <summary>
    /// Interface Defination to each view creator classes
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Drastic Change")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchFileName", Justification = "Already reviewed by Microsoft")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Already reviewed by Microsoft")]
    interface IViewCreator
    {
        /// <summary>
        /// Gets the Usercontrol required for particular module
        /// </summary>
        /// <returns>Returns Usercontrol</returns>
        UserControl GetControl();

        /// <summary>
        /// Gets the ViewModel created that will call from devicemanager
        /// </summary>
        /// <returns>Returns IViewModel</returns>
        IViewModel GetViewModel();

        /// <summary>
        /// Clears the register events
        /// </summary>
        void Clear();
    }
}
