using System;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;

    /// <summary>
    /// Defines the interface to be used by all DPI parameter edit boxes
    /// Enables editing based on the options and settings in the parameter
    /// </summary>
    public interface IDpiParamEdit
    {
        /// <summary>
        /// Propery that lets another control set the parameter value to set
        /// or get the parameter value set by this control
        /// </summary>
        DpiParameterData Value { get; set; }

        /// <summary>
        /// A property (and interface consumer) to access the parameter (read-only info about it)
        /// </summary>
        IDpiBasicParameterItem Item { get; set; }

        /// <summary>
        /// Event notification to the consumer that there is a new value to take care of
        /// </summary>
        event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;

        /// <summary>
        /// Returns the error obect for the currently entered parameter value
        /// This error object is NOT updated until the value is read or written
        /// </summary>
        ResultInfo ErrorForCurrentValue { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the edit box is read-only
        /// </summary>
        bool IsReadOnly { set; get; }

        /// <summary>
        /// Property that lets an editor form get help context string based on the information
        /// provided in the parameter item
        /// </summary>
        string HelpContext { get; }
    }
}
