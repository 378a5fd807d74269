/*
 * A consumer reports the variable names it references and raises an event when those references
 * change.
 */
using System.Collections.Generic;

namespace SELDALOR.RunModeDownload.VariableMarker
{
    public delegate void VarRefChangedEventHandler(object sender, VarRefChangedEventArgs e);

    public interface IVariableConsumer
    {
        IEnumerable<string> GetReferencedVariableName();
        event VarRefChangedEventHandler VariableReferenceChanged;
    }
}
