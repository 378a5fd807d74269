namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;

    /// <summary>
    /// Defines the interface for editor controls used internally by the main parameter editor
    /// form.
    /// </summary>
    internal interface IDpiParameterEditor
    {
        /// <summary>
        /// A handler to be invoked by the form when the user changes the value.
        /// The form will use this handler to enable or disable actions such as reverting to
        /// factory defaults.
        /// </summary>
        event EventHandler<EventArgs> ValueChanged;

        /// <summary>
        /// Gets or sets help text to display
        /// </summary>
        string ParameterHelp { get; set; }

        /// <summary>
        /// Gets a value indicating whether the value is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Sets the ReadOnly status of an editor along with the reason that
        /// it cannot be changed by the user
        /// </summary>
        /// <param name="readOnly">Whether the editor is read-only or not</param>
        /// <param name="readOnlyCause">literal text of the read only cause (and why)</param>
        void SetReadOnly(bool readOnly, string readOnlyCause);

        /// <summary>
        /// Gets a value indicating whether the value is in effect read-only.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// Link to parameter information, including CIP path, datatype, etc.
        /// </summary>
        IDpiBasicParameterItem ParameterItem { get; set; }

        /// <summary>
        /// Writes the current value of this control.
        /// </summary>
        /// <returns></returns>
        ResultInfo WriteValue();
    }
    /// <summary>
    /// Defines the interface for linking adapter objects for editor controls used internally by
    /// the main parameter editor form.
    /// </summary>
    internal interface IDpiParameterLinkEditor : IDpiParameterEditor
    {
        /// <summary>
        /// Gets or sets link control value
        /// Value can be a valid CIP path (including a datalink path) or an invalid value
        /// to represent a no link.
        /// </summary>
        ushort Link { get; set; }
    }

    /// <summary>
    /// Defines the interface for value adopter objects for editor controls used internally by
    /// the main parameter editor form.
    /// </summary>
    internal interface IDpiParameterValueEditor : IDpiParameterEditor
    {
        /// <summary>
        /// Gets or sets control value as data.
        /// </summary>
        DpiParameterData InternalValue { get; set; }
    }

}
