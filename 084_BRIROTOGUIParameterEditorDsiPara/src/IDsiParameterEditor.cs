/*
 * Declares what a DSI parameter editor exposes: the bound item, validity, help text, a read-only
 * switch with a reason, a write-back returning a ResultInfo, and a change event. The derived
 * value-editor interface adds access to the internal value.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    public interface IDsiParameterEditor
    {
        ResultInfo WriteValue();
        void SetReadOnly(bool valueReadOnly, string valueReadOnlyReason);
        string ParameterHelp { get; set; }

        bool Valid
        {
            get;
        }

        string HelpContext
        {
            get;
        }

        IDsiParameterItem Item
        {
            get;
            set;
        }

        event EventHandler<EventArgs> ValueChanged;        
    }

    /// <summary>
    /// Interface for classes containing a value editor and associated label.
    /// </summary>
    interface IDsiParameterValueEditor : IDsiParameterEditor
    {
        /// <summary>
        /// The interface has no access modifier, so it is internal, and this value accessor is
        /// reachable only inside this assembly.
        /// </summary>
        DsiInternalValue InternalValue
        {
            get;
            set;
        }
    }
}
